/*
 * Scrolls the host ScrollViewer just enough that the combined bounds of the selected elements,
 * plus a margin, lie inside the viewport. UpdateAutoScroll runs from two paths. One is a change to
 * the current EditPage's SelectedListBoxItemCollection while EnableAutoScroll is true. The other
 * is the command this behavior publishes through UpdateAutoScrollCommand, which waits for the next
 * layout pass before measuring. Assigning EditPage moves the collection subscription from the old
 * page to the new one.
 */
using Elp.Util;
using EasyLayoutPrint.ViewModels;
using EasyLayoutPrint.Views.Controls.EditPage;
using EasyLayoutPrint.Views.Defines;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace EasyLayoutPrint.Views.Behaviors
{
    public class AutoScrollToSelectedElementsBehavior : Behavior<ScrollViewer>
    {
        /// <summary>
        /// Gates only the collection-change path; the command path scrolls whatever this value is.
        /// </summary>
        public static readonly DependencyProperty EnableAutoScrollProperty
            = DependencyProperty.Register(
                "EnableAutoScroll",
                typeof(bool),
                typeof(AutoScrollToSelectedElementsBehavior),
                new PropertyMetadata(false));
        /// <summary>
        /// 自動スクロールを有効であるか。
        /// </summary>
        /// <value>
        /// 有効であるならばtrue.
        /// 無効であるならばfalse.
        /// </value>
        public bool EnableAutoScroll
        {
            get { return (bool)GetValue(AutoScrollToSelectedElementsBehavior.EnableAutoScrollProperty); }
            set { SetValue(AutoScrollToSelectedElementsBehavior.EnableAutoScrollProperty, value); }
        }

        /// <summary>
        /// OnAttached fills this in, so a binding on it must pass the value back to its source
        /// before a view model can call it.
        /// </summary>
        public static readonly DependencyProperty UpdateAutoScrollCommandProperty
            = DependencyProperty.Register(
                "UpdateAutoScrollCommand",
                typeof(ICommand),
                typeof(AutoScrollToSelectedElementsBehavior));
        /// <summary>
        /// コマンド
        /// </summary>
        public ICommand UpdateAutoScrollCommand
        {
            get { return (ICommand)GetValue(AutoScrollToSelectedElementsBehavior.UpdateAutoScrollCommandProperty); }
            set { SetValue(AutoScrollToSelectedElementsBehavior.UpdateAutoScrollCommandProperty, value); }
        }



        /// <summary>
        /// The change callback keeps exactly one CollectionChanged subscription on the current
        /// page's selection collection.
        /// </summary>
        public static readonly DependencyProperty EditPageProperty
            = DependencyProperty.Register(
                "EditPage",
                typeof(EditPageBase),
                typeof(AutoScrollToSelectedElementsBehavior),
                new PropertyMetadata(null, OnEditPageChanged));
        /// <summary>
        /// 編集対象となっているページへの参照
        /// </summary>
        public EditPageBase EditPage
        {
            get { return (EditPageBase)GetValue(AutoScrollToSelectedElementsBehavior.EditPageProperty); }
            set { SetValue(AutoScrollToSelectedElementsBehavior.EditPageProperty, value); }
        }



        public static readonly DependencyProperty ViewScalingRateProperty
            = DependencyProperty.Register(
                "ViewScalingRate",
                typeof(double),
                typeof(AutoScrollToSelectedElementsBehavior),
                new PropertyMetadata(1d));

        public double ViewScalingRate
        {
            get { return (double)GetValue(ViewScalingRateProperty); }
            set { SetValue(ViewScalingRateProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Creates a new command on each attach, which replaces any value set earlier.
            this.UpdateAutoScrollCommand = new DelegateCommand(UpdateAutoScrollCommandExecute, null);

            if (this.EditPage != null)
            {
                this.EditPage.SelectedListBoxItemCollection.CollectionChanged -= this.OnSelectedElementsCollectionChanged;
                this.EditPage.SelectedListBoxItemCollection.CollectionChanged += this.OnSelectedElementsCollectionChanged;
            }
        }

        protected override void OnDetaching()
        {
            if (this.EditPage != null)
            {
                this.EditPage.SelectedListBoxItemCollection.CollectionChanged -= this.OnSelectedElementsCollectionChanged;
            }
            base.OnDetaching();
        }

        /// <summary>
        /// 編集ページの切り替えに対して編集ページをBindし直し
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnEditPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so the instance is recovered from d. Anything other than
            // this behavior is ignored.
            var behavior = d as AutoScrollToSelectedElementsBehavior;
            if (behavior == null)
            {
                return;
            }
            var newValue = e.NewValue as EditPageBase;
            var oldValue = e.OldValue as EditPageBase;
            if (newValue != null)
            {
                // The subscription to the new page is added first, so a change that arrives in
                // between is never missed.
                newValue.SelectedListBoxItemCollection.CollectionChanged += behavior.OnSelectedElementsCollectionChanged;
            }

            if (oldValue != null)
            {
                oldValue.SelectedListBoxItemCollection.CollectionChanged -= behavior.OnSelectedElementsCollectionChanged;
            }
        }

        /// <summary>
        /// 実行
        /// </summary>
        /// <param name="param"></param>
        private void UpdateAutoScrollCommandExecute(object param)
        {
            // Deferring to LayoutUpdated lets the elements' positions reflect the change that
            // prompted the command before they are measured.
            AssociatedObject.LayoutUpdated += this.OnAssociatedObjectLayoutUpdated;
        }

        private void OnAssociatedObjectLayoutUpdated(object sender, EventArgs e)
        {
            this.UpdateAutoScroll();

            // Unsubscribes after one run, so each Execute causes one scroll check rather than one
            // on every later layout pass.
            AssociatedObject.LayoutUpdated -= this.OnAssociatedObjectLayoutUpdated;
        }

        /// <summary>
        /// 編集ページコレクションの更新に対して自動スクロール中でれば更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSelectedElementsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Collection changes are handled at once, without waiting for layout.
            if (this.EnableAutoScroll)
            {
                this.UpdateAutoScroll();
            }
        }

        private void UpdateAutoScroll()
        {
            // Does nothing when nothing is selected.
            if (EditPage.SelectedListBoxItemCollection.Any())
            {
                var scrollviewer = AssociatedObject;
                // The viewport expressed in extent coordinates: offset as the top-left corner and
                // viewport size as the size.
                Rect scrollViewerArea = new Rect(
                    scrollviewer.HorizontalOffset,
                    scrollviewer.VerticalOffset,
                    scrollviewer.ViewportWidth,
                    scrollviewer.ViewportHeight);
                // A default Rect has zero size, and this stands for "not yet set" until the first
                // element with a non-zero size fills it.
                Rect elementsRect = new Rect();

                EditPage.SelectedListBoxItemCollection.ForEach(element =>
                {
                    Point leftTop = new Point();
                    // DesiredSize is the size the element requested at its last measure, used as
                    // its bottom-right corner.
                    Point bottomRight = new Point(element.DesiredSize.Width, element.DesiredSize.Height);
                    var partsAreaLeftTop = element.TranslatePoint(leftTop, scrollviewer);
                    var partsAreaBottomRight = element.TranslatePoint(bottomRight, scrollviewer);
                    // TranslatePoint gives coordinates relative to the visible viewport; adding
                    // the offsets turns them into extent coordinates to match scrollViewerArea.
                    partsAreaLeftTop.X += scrollviewer.HorizontalOffset;
                    partsAreaLeftTop.Y += scrollviewer.VerticalOffset;
                    partsAreaBottomRight.X += scrollviewer.HorizontalOffset;
                    partsAreaBottomRight.Y += scrollviewer.VerticalOffset;

                    // Example: the first element at (100,50)-(300,200) sets the rectangle
                    // directly. Later elements only adjust it through the tests below.
                    if (elementsRect.Size.Equals(new Size()))
                    {
                        elementsRect = new Rect(partsAreaLeftTop, partsAreaBottomRight);
                        return;
                    }

                    // Each later element can move the rectangle's X or Y, or reset its Width or
                    // Height measured from the rectangle's left or top, wherever it extends past
                    // the current rectangle.
                    if (elementsRect.TopLeft.X > partsAreaLeftTop.X)
                    {
                        elementsRect.X = partsAreaLeftTop.X;
                    }

                    if (elementsRect.TopLeft.Y > partsAreaLeftTop.Y)
                    {
                        elementsRect.Y = partsAreaLeftTop.Y;
                    }

                    if (elementsRect.BottomRight.X < partsAreaBottomRight.X)
                    {
                        elementsRect.Width = partsAreaBottomRight.X - elementsRect.X;
                    }

                    if (elementsRect.BottomRight.Y < partsAreaBottomRight.Y)
                    {
                        elementsRect.Height = partsAreaBottomRight.Y - elementsRect.Y;
                    }
                });
                // Grows the rectangle by SCROLLABLE_AREA_MAGIN on every side, so the scroll leaves
                // that much space around the selection.
                elementsRect.Inflate(new Size(PageLayoutDefine.SCROLLABLE_AREA_MAGIN, PageLayoutDefine.SCROLLABLE_AREA_MAGIN));

                // Scrolls when either vertical edge of the selection lies outside the viewport.
                if (scrollViewerArea.Top > elementsRect.Top
                    || scrollViewerArea.Top > elementsRect.Bottom
                    || scrollViewerArea.Bottom < elementsRect.Top
                    || scrollViewerArea.Bottom < elementsRect.Bottom)
                {
                    var stm = elementsRect.Top - scrollViewerArea.Top;
                    var sbm = elementsRect.Bottom - scrollViewerArea.Bottom;

                    // Takes the shorter of the two distances. Example: with the viewport at
                    // 100–700 and the selection at 650–800, stm is 550 and sbm is 100, so the view
                    // scrolls down 100 and the bottoms line up. With the selection at 20–80, stm
                    // is -80 and sbm is -620, so the view scrolls up 80.
                    var smallestMovingValue = Math.Abs(stm) < Math.Abs(sbm) ? stm : sbm;
                    scrollviewer.ScrollToVerticalOffset(scrollviewer.VerticalOffset + smallestMovingValue);
                }

                // The same test and minimal move as the vertical case, applied to the left and
                // right edges.
                if (scrollViewerArea.Left > elementsRect.Left
                    || scrollViewerArea.Left > elementsRect.Right
                    || scrollViewerArea.Right < elementsRect.Left
                    || scrollViewerArea.Right < elementsRect.Right)
                {
                    var slm = elementsRect.Left - scrollViewerArea.Left;
                    var srm = elementsRect.Right - scrollViewerArea.Right;

                    var smallestMovingValue = Math.Abs(slm) < Math.Abs(srm) ? slm : srm;
                    scrollviewer.ScrollToHorizontalOffset(scrollviewer.HorizontalOffset + smallestMovingValue);
                }
            }
        }
    }
}
