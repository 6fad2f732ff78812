/*
 * Keeps this grid's Clip equal to its own bounds minus the on-screen rectangle of every element in
 * TargetDic, so whatever the grid draws covers everything except those elements. The clip is
 * rebuilt at once when the attached ScrollViewer scrolls or when TargetDic gains or loses entries.
 * When a page reports a Points change, or when the zoom or a margin-area size changes, the rebuild
 * waits for the ScrollViewer's next layout pass, so positions are read after layout has moved the
 * elements. Subscriptions made in the property callbacks are removed again on Unloaded and made
 * again on Loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Elp.Common;
using Elp.Pages;

namespace EasyLayoutPrint.Views.Controls.EditPage
{
    public class MaskGrid : Grid
    {
        /// <summary>
        /// Setting this subscribes the grid to the viewer's ScrollChanged. The same viewer's
        /// LayoutUpdated event is used to defer rebuilds.
        /// </summary>
        public static readonly DependencyProperty ScrollViewerProperty =
            DependencyProperty.Register("ScrollViewer", typeof(ScrollViewer), typeof(MaskGrid),
                new PropertyMetadata(null, OnScrollViewerAttached));

        public ScrollViewer ScrollViewer
        {
            get { return (ScrollViewer) GetValue(ScrollViewerProperty); }
            set { SetValue(ScrollViewerProperty, value); }
        }

        /// <summary>
        /// Keys are treated as PhysicalPage objects whose PropertyChanged is watched. Values are
        /// the elements whose rectangles are cut out of the clip.
        /// </summary>
        public static readonly DependencyProperty TargetDicProperty =
            DependencyProperty.Register("TargetDic", typeof(ObservableDictionary<object, FrameworkElement>),
                typeof(MaskGrid), new PropertyMetadata(null, OnTargetDicPropertyChanged));

        public ObservableDictionary<object, FrameworkElement> TargetDic
        {
            get { return (ObservableDictionary<object, FrameworkElement>) GetValue(TargetDicProperty); }
            set { SetValue(TargetDicProperty, value); }
        }

        /// <summary>
        /// The value is not read by this grid. Any change only schedules a rebuild after the next
        /// layout pass.
        /// </summary>
        public static readonly DependencyProperty ViewScalingRateProperty = DependencyProperty.Register(
            "ViewScalingRate", typeof(double), typeof(MaskGrid),
            new PropertyMetadata(1.0, OnViewScalingRatePropertyChanged));
        public double ViewScalingRate
        {
            get { return (double)GetValue(ViewScalingRateProperty); }
            set { SetValue(ViewScalingRateProperty, value); }
        }

        /// <summary>
        /// The four margin-area sizes share one callback. Like ViewScalingRate, their values are
        /// not read here and only trigger a deferred rebuild.
        /// </summary>
        public static readonly DependencyProperty LeftGridAreaWidthProperty = DependencyProperty.Register("LeftGridAreaWidth",
            typeof(double), typeof(MaskGrid), new PropertyMetadata(0.0, OnGridAreaSizePropertyChanged));

        public double LeftGridAreaWidth
        {
            get { return (double)GetValue(LeftGridAreaWidthProperty); }
            set { SetValue(LeftGridAreaWidthProperty, value); }
        }

        public static readonly DependencyProperty RightGridAreaWidthProperty = DependencyProperty.Register("RightGridAreaWidth",
    typeof(double), typeof(MaskGrid), new PropertyMetadata(0.0, OnGridAreaSizePropertyChanged));

        public double RightGridAreaWidth
        {
            get { return (double)GetValue(RightGridAreaWidthProperty); }
            set { SetValue(RightGridAreaWidthProperty, value); }
        }

        public static readonly DependencyProperty TopGridAreaHeightProperty = DependencyProperty.Register("TopGridAreaHeight",
            typeof(double), typeof(MaskGrid), new PropertyMetadata(0.0, OnGridAreaSizePropertyChanged));

        public double TopGridAreaHeight
        {
            get { return (double)GetValue(TopGridAreaHeightProperty); }
            set { SetValue(TopGridAreaHeightProperty, value); }
        }

        public static readonly DependencyProperty BottomGridAreaHeightProperty = DependencyProperty.Register("BottomGridAreaHeight",
            typeof(double), typeof(MaskGrid), new PropertyMetadata(0.0, OnGridAreaSizePropertyChanged));

        public double BottomGridAreaHeight
        {
            get { return (double)GetValue(BottomGridAreaHeightProperty); }
            set { SetValue(BottomGridAreaHeightProperty, value); }
        }
        //------------------------------------
        // Constructor
        //------------------------------------
        public MaskGrid()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Makes again the subscriptions that OnUnloaded removed, when the grid is shown again, and
        /// rebuilds the clip for what changed meanwhile.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (TargetDic != null)
            {
                TargetDic.CollectionChanged -= OnTargetDicCollectionChanged;
                TargetDic.CollectionChanged += OnTargetDicCollectionChanged;
            }
            if (ScrollViewer != null)
            {
                ScrollViewer.ScrollChanged -= OnScrollChanged;
                ScrollViewer.ScrollChanged += OnScrollChanged;
            }
            UpdateClipArea();
        }

        /// <summary>
        /// Detaches the handlers added by the property callbacks, so the ScrollViewer and
        /// dictionary stop calling into this grid after it leaves the tree.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (TargetDic != null)
            {
                TargetDic.CollectionChanged -= OnTargetDicCollectionChanged;
            }
            if (ScrollViewer != null)
            {
                ScrollViewer.ScrollChanged -= OnScrollChanged;
            }
        }

        /// <summary>
        /// Runs whenever ScrollViewer is assigned. Every scroll then rebuilds the clip immediately,
        /// because scrolling moves the pages relative to this grid.
        /// </summary>
        private static void OnScrollViewerAttached(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MaskGrid)
            {
                var maskGrid = (MaskGrid)d;
                maskGrid.ScrollViewer.ScrollChanged += maskGrid.OnScrollChanged;
            }
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateClipArea();
        }

        /// <summary>
        /// Each assignment of TargetDic moves the subscriptions from the old dictionary and its
        /// pages to the new ones, as if the old entries had been removed and the new ones added.
        /// </summary>
        private static void OnTargetDicPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MaskGrid)
            {
                var maskGrid = (MaskGrid)d;
                if (e.OldValue is ObservableDictionary<object, FrameworkElement> oldDic)
                {
                    oldDic.CollectionChanged -= maskGrid.OnTargetDicCollectionChanged;
                    maskGrid.OnTargetDicCollectionChanged(oldDic, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldDic.ToList()));
                }
                if (maskGrid.TargetDic != null)
                {
                    maskGrid.TargetDic.CollectionChanged += maskGrid.OnTargetDicCollectionChanged;
                    maskGrid.OnTargetDicCollectionChanged(maskGrid.TargetDic, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, maskGrid.TargetDic.ToList()));
                }
            }
        }

        /// <summary>
        /// Keeps the per-page PropertyChanged subscriptions in step with the dictionary contents:
        /// removed entries are unsubscribed and added ones subscribed, then the clip is rebuilt.
        /// OfType skips any item that is not a KeyValuePair&lt;object, FrameworkElement&gt;.
        /// </summary>
        private void OnTargetDicCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                var oldItemKvpArr = e.OldItems.OfType<KeyValuePair<object, FrameworkElement>>();
                if (oldItemKvpArr != null)
                {
                    foreach (var item in oldItemKvpArr)
                    {
                        (item.Key as PhysicalPage).PropertyChanged -= OnTargetDicItemPropertyChanged;
                    }
                }
            }

            if (e.NewItems != null)
            {
                var newItemKvpArr = e.NewItems.OfType<KeyValuePair<object, FrameworkElement>>();
                if (newItemKvpArr != null)
                {
                    foreach (var item in newItemKvpArr)
                    {
                        (item.Key as PhysicalPage).PropertyChanged += OnTargetDicItemPropertyChanged;
                    }
                }
            }
            UpdateClipArea();
        }

        /// <summary>
        /// Only a "Points" change on a PhysicalPage matters. Its rebuild is deferred to the
        /// ScrollViewer's next LayoutUpdated, so the rectangles are measured after layout applies
        /// the change.
        /// </summary>
        private void OnTargetDicItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is PhysicalPage && e.PropertyName.Equals("Points"))
            {
                // Removing before adding keeps at most one pending subscription, however many
                // changes arrive before the next layout pass. Removing a handler that is not
                // attached does nothing.
                ScrollViewer.LayoutUpdated -= OnLayoutUpdated;
                ScrollViewer.LayoutUpdated += OnLayoutUpdated;
            }
        }

        private static void OnViewScalingRatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MaskGrid && ((MaskGrid)d).ScrollViewer != null)
            {
                var maskGrid = (MaskGrid)d;
                maskGrid.ScrollViewer.LayoutUpdated -= maskGrid.OnLayoutUpdated;
                maskGrid.ScrollViewer.LayoutUpdated += maskGrid.OnLayoutUpdated;
            }
        }

        private static void OnGridAreaSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MaskGrid && ((MaskGrid)d).ScrollViewer != null)
            {
                var maskGrid = (MaskGrid)d;
                maskGrid.ScrollViewer.LayoutUpdated -= maskGrid.OnLayoutUpdated;
                maskGrid.ScrollViewer.LayoutUpdated += maskGrid.OnLayoutUpdated;
            }
        }

        /// <summary>
        /// One-shot handler: it detaches itself first, so each request causes a single rebuild
        /// rather than one on every later layout pass.
        /// </summary>
        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            ScrollViewer.LayoutUpdated -= OnLayoutUpdated;
            UpdateClipArea();
        }

        /// <summary>
        /// Starts from the grid's full bounds and, for each element, wraps the previous geometry in
        /// an Exclude combine with that element's rectangle. For example, a 1000x800 grid with
        /// pages at (100,50)-(400,450) and (500,50)-(800,450) ends up as the whole area with those
        /// two holes. With a null or empty dictionary the current Clip is left as it is.
        /// </summary>
        private void UpdateClipArea()
        {
            if (TargetDic == null || !TargetDic.Any()) { return; }

            // A Union with Geometry.Empty just wraps the bounds rectangle as a CombinedGeometry,
            // so the loop variable always has that type.
            RectangleGeometry parentRect = new RectangleGeometry() { Rect = new Rect(0, 0, ActualWidth, ActualHeight) };
            CombinedGeometry clipArea = new CombinedGeometry(GeometryCombineMode.Union, parentRect, Geometry.Empty);
            foreach (KeyValuePair<object, FrameworkElement> item in TargetDic)
            {
                // Both corners are mapped into this grid's coordinates. The far corner uses the
                // element's Width and Height properties, so each hole matches the size set on the
                // element, including any transform between it and this grid.
                Point start = item.Value.TranslatePoint(new Point(0, 0), this);
                Point end = item.Value.TranslatePoint(new Point(item.Value.Width, item.Value.Height), this);
                RectangleGeometry tgtRect = new RectangleGeometry() { Rect = new Rect(start, end) };
                clipArea = new CombinedGeometry(GeometryCombineMode.Exclude, clipArea, tgtRect);
            }
            Clip = clipArea;
        }
    }
}
