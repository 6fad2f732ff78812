/*
 * Places a numbered label over each page element. It first finds the element named
 * ObservabledElementName inside OwnerScrollViewer, then every element under it named
 * TargetUIElementName, and puts a white bold TextBlock at each one's top-left corner. Labels are
 * numbered 1, 2, 3 in the order the search returns them. Scrolling, property changes and
 * TargetUIElement_SizeChanged all request a redraw, and these requests are merged into one
 * dispatcher callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Elp.Defines;
using Elp.Pages;
using Elp.Util;
using EasyLayoutPrint.Utils;
using System.Windows.Threading;

namespace EasyLayoutPrint.Views.Controls.EditPage
{
    /// <summary>
    /// ページ番号設定用Gridクラス
    /// </summary>
    public class PageIndexGrid : Grid
    {
        /// <summary>
        /// Must be set before Loaded, because OnLoaded subscribes to its ScrollChanged directly.
        /// </summary>
        public static readonly DependencyProperty OwnerScrollViewerProperty =
            DependencyProperty.Register("OwnerScrollViewer", typeof(ScrollViewer), typeof(PageIndexGrid), new PropertyMetadata(null));
        public ScrollViewer OwnerScrollViewer
        {
            get { return (ScrollViewer)GetValue(OwnerScrollViewerProperty); }
            set { SetValue(OwnerScrollViewerProperty, value); }
        }

        /// <summary>
        /// Only assigning a new value triggers a redraw. Item changes inside the collection are not
        /// listened to here.
        /// </summary>
        public static readonly DependencyProperty ObservabledCollectionProperty =
            DependencyProperty.Register("ObservabledCollection", typeof(INotifyCollectionChanged), typeof(PageIndexGrid),
            new PropertyMetadata(null, DoObservabledCollectionChanged));
        public INotifyCollectionChanged ObservabledCollection
        {
            get { return (INotifyCollectionChanged)GetValue(ObservabledCollectionProperty); }
            set { SetValue(ObservabledCollectionProperty, value); }
        }

        public static readonly DependencyProperty ObservabledElementProperty =
            DependencyProperty.Register("ObservabledElement", typeof(UIElement), typeof(PageIndexGrid), new PropertyMetadata(null));
        public UIElement ObservabledElement
        {
            get { return (UIElement)GetValue(ObservabledElementProperty); }
            set { SetValue(ObservabledElementProperty, value); }
        }

        public static readonly DependencyProperty ObservabledElementNameProperty =
        DependencyProperty.Register("ObservabledElementName", typeof(string), typeof(PageIndexGrid), new PropertyMetadata(string.Empty));
        public string ObservabledElementName
        {
            get { return (string)GetValue(ObservabledElementNameProperty); }
            set { SetValue(ObservabledElementNameProperty, value); }
        }

        public static readonly DependencyProperty TargetUIElementNameProperty =
            DependencyProperty.Register("TargetUIElementName", typeof(string), typeof(PageIndexGrid), new PropertyMetadata(string.Empty));
        public string TargetUIElementName
        {
            get { return (string)GetValue(TargetUIElementNameProperty); }
            set { SetValue(TargetUIElementNameProperty, value); }
        }

        /// <summary>
        /// ViewScalingRate and PreviewOrder are not read here. Changes only request a redraw, since
        /// the labels are recomputed from wherever the page elements end up.
        /// </summary>
        public static readonly DependencyProperty ViewScalingRateProperty =
            DependencyProperty.Register("ViewScalingRate", typeof(double), typeof(PageIndexGrid), new PropertyMetadata(0.0, OnUpdatePropertyChanged));
        public double ViewScalingRate
        {
            get { return (double)GetValue(ViewScalingRateProperty); }
            set { SetValue(ViewScalingRateProperty, value); }
        }

        public static readonly DependencyProperty PreviewOrderProperty =
            DependencyProperty.Register("PreviewOrder", typeof(PreviewOrderType), typeof(PageIndexGrid),
            new PropertyMetadata(PreviewOrderType.LayOut, OnUpdatePropertyChanged));
        public PreviewOrderType PreviewOrder
        {
            get { return (PreviewOrderType)GetValue(PreviewOrderProperty); }
            set { SetValue(PreviewOrderProperty, value); }
        }

        public PageIndexGrid()
        {
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Each load makes the scroll subscription, and the following Unloaded removes it again.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Unloaded += OnUnloaded;
            OwnerScrollViewer.ScrollChanged += OwnerScrollViewer_ScrollChanged;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= OnUnloaded;
            OwnerScrollViewer.ScrollChanged -= OwnerScrollViewer_ScrollChanged;
        }

        /// <summary>
        /// Public so it can be attached to a page element's SizeChanged elsewhere; a size change
        /// moves the pages that follow.
        /// </summary>
        public void TargetUIElement_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DrawPageIndexAsync();
        }

        private void OwnerScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            DrawPageIndexAsync();
        }

        private static void DoObservabledCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PageIndexGrid)
            {
                ((PageIndexGrid)d).DrawPageIndexAsync();
            }
        }

        private static void OnUpdatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PageIndexGrid)
            {
                ((PageIndexGrid)d).DrawPageIndexAsync();
            }
        }

        /// <summary>
        /// isDrawPageIndex stays true while a redraw is queued, and requests arriving in that time
        /// are dropped. For example, ten ScrollChanged events raised before the dispatcher runs
        /// produce one redraw.
        /// </summary>
        bool isDrawPageIndex;
        private void DrawPageIndexAsync()
        {
            if (!isDrawPageIndex)
            {
                isDrawPageIndex = true;
                // Loaded priority runs after pending layout and render work, so TranslatePoint
                // sees the updated positions.
                Dispatcher.BeginInvoke(new Action(() => {
                    DrawPageIndex();
                    isDrawPageIndex = false;
                }), DispatcherPriority.Loaded);
            }
        }

        // ページ番号も描画する
        private void DrawPageIndex()
        {
            // 初期表示時の、値が不正なタイミングで呼ばれた時のガード処理（検索された要素自体は正しいけどページ番号がおかしくなる）
            if (Width == 0 || Height == 0) { return; }

            // If the container is not found, the old labels stay. Otherwise all labels are cleared
            // and rebuilt.
            var target = FindElement(OwnerScrollViewer, ObservabledElementName);

            if (target != null)
            {
                Children.Clear();
                var elements = FindElements(target, TargetUIElementName);
                if (elements != null)
                {
                    // Numbering restarts at 1 on every redraw and follows the list order returned
                    // by FindElements.
                    int pageIndex = 1;
                    foreach (var item in elements)
                    {
                        // The page's top-left corner in this grid's coordinates becomes the
                        // label's left and top margin. This relies on the label's Left/Top
                        // alignment.
                        var pos = item.TranslatePoint(new Point(0, 0), this);

                        TextBlock tb = CreatePageIndexControl(pageIndex.ToString(), pos.X, pos.Y);

                        Children.Add(tb);

                        pageIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Searches under parent with a filter of NameProperty equal to name, using WindowUtility.
        /// FindElements uses the same filter but returns the whole list.
        /// </summary>
        private static UIElement FindElement(Visual parent, string name)
        {
            var param = new Dictionary<DependencyProperty, object>
            {
                {FrameworkElement.NameProperty, name},
            };
            return WindowUtility.SearchViewEx<UIElement>(parent, param);
        }

        private static IList<UIElement> FindElements(Visual parent, string name)
        {
            var param = new Dictionary<DependencyProperty, object>
            {
                {FrameworkElement.NameProperty, name},
            };
            return WindowUtility.SearchViewsEx<UIElement>(parent, param);
        }

        private TextBlock CreatePageIndexControl(string text, double x, double y)
        {
            TextBlock tb = new TextBlock
            {
                Text = text,
                Foreground = Brushes.White,
                FontSize = 14,
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(x, y, 0, 0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
            };

            return tb;
        }

    }
}
