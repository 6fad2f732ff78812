/*
 * Shows a VisualOverlayAdorner in the adorner layer of DecoratingVisual for an item on the page
 * canvas. Wiring happens on Loaded and unwiring on Unloaded: the adorner is created once, then
 * EventObserveCanvas size changes and the ListBoxItem's Selected and Unselected events are
 * observed. Selecting adds the overlay with the selected flag set. Unselecting removes it. A
 * canvas size change or a stroke change rebuilds it with the current flag. isVisible records
 * whether the adorner is in the layer, so that every Add is matched by one Remove.
 */
using EasyLayoutPrint.Views.Adorners;
using System.Windows.Interactivity;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace EasyLayoutPrint.Views.Behaviors
{
    public class VisualOverlayBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Its adorner layer hosts the overlay; RegisterHandler does nothing while this is null.
        /// </summary>
        public static readonly DependencyProperty DecoratingVisualProperty = DependencyProperty.Register(
            "DecoratingVisual",
            typeof(FrameworkElement),
            typeof(VisualOverlayBehavior),
            new PropertyMetadata());

        /// <summary>
        /// Passed to the adorner's constructor, and its SizeChanged triggers a rebuild. Like
        /// DecoratingVisual, it must be set for wiring to happen.
        /// </summary>
        public static readonly DependencyProperty EventObserveCanvasProperty = DependencyProperty.Register(
            "EventObserveCanvas",
            typeof(Canvas),
            typeof(VisualOverlayBehavior),
            new PropertyMetadata());

        /// <summary>
        /// Optional. Without it nothing tracks selection, and the overlay only appears when the
        /// canvas size changes.
        /// </summary>
        public static readonly DependencyProperty CanvasListBoxItemProperty = DependencyProperty.Register(
            "CanvasListBoxItem",
            typeof(ListBoxItem),
            typeof(VisualOverlayBehavior),
            new PropertyMetadata());

        /// <summary>
        /// Brush and thickness share one change callback. Changes reach an existing adorner only in
        /// stroke display mode; otherwise they take effect when the adorner is next created.
        /// </summary>
        public static readonly DependencyProperty DisplayStrokeBrushProperty = DependencyProperty.Register(
            "DisplayStrokeBrush",
            typeof(Brush),
            typeof(VisualOverlayBehavior),
            new PropertyMetadata(new SolidColorBrush(Colors.Transparent), OnStrokePropertyChanged));

        /// <summary>
        /// Has no change callback. Its value is read when the adorner is constructed and each time
        /// a stroke property changes.
        /// </summary>
        public static readonly DependencyProperty IsStrokeDisplayModeProperty = DependencyProperty.Register(
            "IsStrokeDisplayMode",
            typeof(bool),
            typeof(VisualOverlayBehavior),
            new PropertyMetadata(false));

        public static readonly DependencyProperty DisplayStrokeThicknessProperty = DependencyProperty.Register(
            "DisplayStrokeThickness",
            typeof(double),
            typeof(VisualOverlayBehavior),
            new PropertyMetadata(0.0, OnStrokePropertyChanged));

        /// <summary>
        /// Created lazily in RegisterHandler and set to null in UnregisterHandler, so the next
        /// Loaded builds a fresh one from the current stroke settings.
        /// </summary>
        private VisualOverlayAdorner overlayGhost;

        /// <summary>
        /// True exactly while overlayGhost has been added to the layer through AddOverlay and not
        /// yet removed through RemoveOverlay.
        /// </summary>
        private bool isVisible = false;
        private bool isSelected = false;

        /// <summary>
        /// 装飾する対象の要素
        /// </summary>
        public FrameworkElement DecoratingVisual
        {
            get { return (FrameworkElement)GetValue(DecoratingVisualProperty); }
            set { SetValue(DecoratingVisualProperty, value); }
        }
        /// <summary>
        /// 座標や更新条件を観測対象となるCanvasコンポーネント
        /// </summary>
        public Canvas EventObserveCanvas
        {
            get { return (Canvas)GetValue(EventObserveCanvasProperty); }
            set { SetValue(EventObserveCanvasProperty, value); }
        }
        /// <summary>
        /// オーバーレイを管理するListBoxItem
        /// </summary>
        public ListBoxItem CanvasListBoxItem
        {
            get { return (ListBoxItem)GetValue(CanvasListBoxItemProperty); }
            set { SetValue(CanvasListBoxItemProperty, value); }
        }
        /// <summary>
        /// 装飾する外枠のブラシ
        /// </summary>
        public Brush DisplayStrokeBrush
        {
            get { return (Brush)GetValue(DisplayStrokeBrushProperty); }
            set { SetValue(DisplayStrokeBrushProperty, value); }
        }
        /// <summary>
        /// 外枠を表示するかどうか
        /// </summary>
        public bool IsStrokeDisplayMode
        {
            get { return (bool)GetValue(IsStrokeDisplayModeProperty); }
            set { SetValue(IsStrokeDisplayModeProperty, value); }
        }
        /// <summary>
        /// 装飾する外枠の太さ
        /// </summary>
        public double DisplayStrokeThickness
        {
            get { return (double)GetValue(DisplayStrokeThicknessProperty); }
            set { SetValue(DisplayStrokeThicknessProperty, value); }
        }

        /// <summary>
        /// アタッチ時に呼ばれる関数
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            // Loaded and Unloaded can each fire several times as the element enters and leaves the
            // tree, so wiring is paired with them rather than done once here.
            AssociatedObject.Loaded += OnLoaded;
            AssociatedObject.Unloaded += OnUnloaded;
        }
        /// <summary>
        /// デタッチ時に呼ばれる関数
        /// </summary>
        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= OnLoaded;
            AssociatedObject.Unloaded -= OnUnloaded;

            base.OnDetaching();
        }

        /// <summary>
        /// コンポーネントがロードされた時に呼ばれる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnLoaded(object sender, RoutedEventArgs e)
        {
            RegisterHandler();
        }
        /// <summary>
        /// コンポーネントがアンロードされた時に呼ばれる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnUnloaded(object sender, RoutedEventArgs e)
        {
            UnregisterHandler();
        }
        /// <summary>
        /// イベントを登録する
        /// </summary>
        protected void RegisterHandler()
        {
            // Both are needed: one supplies the adorner layer, the other the adorner's constructor
            // argument and the size events.
            if (DecoratingVisual == null || EventObserveCanvas == null)
            {
                return;
            }

            if (overlayGhost == null)
            {
                overlayGhost = new VisualOverlayAdorner(EventObserveCanvas, IsStrokeDisplayMode, DisplayStrokeBrush, DisplayStrokeThickness);
            }
            EventObserveCanvas.SizeChanged += OnSizeChanged;

            if (CanvasListBoxItem != null)
            {
                CanvasListBoxItem.Selected += OnSelectedChanged;
                CanvasListBoxItem.Unselected += UnSelectedChanged;

                // An item that is already selected when it loads raises no Selected event, so its
                // overlay is shown here.
                if (CanvasListBoxItem.IsSelected)
                {
                    AddOverlaySelectedItem();
                }
            }
        }
        /// <summary>
        /// イベントを登録解除する
        /// </summary>
        protected void UnregisterHandler()
        {
            if (DecoratingVisual == null)
            {
                return;
            }

            if (overlayGhost != null)
            {
                // Taking the adorner out of the layer before releasing it keeps a stale overlay
                // from remaining on screen after unload.
                var layer = AdornerLayer.GetAdornerLayer(DecoratingVisual);
                if (isVisible && layer != null)
                {
                    layer.Remove(overlayGhost);
                }
                this.isVisible = false;
                overlayGhost = null;
            }
            if (EventObserveCanvas != null)
            {
                EventObserveCanvas.SizeChanged -= OnSizeChanged;
            }

            if (CanvasListBoxItem != null)
            {
                CanvasListBoxItem.Selected -= OnSelectedChanged;
                CanvasListBoxItem.Unselected -= UnSelectedChanged;
            }
        }
        private static void OnStrokePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is VisualOverlayBehavior))
            {
                return;
            }

            var cview = (VisualOverlayBehavior)d;
            // Without stroke display mode, or before the adorner exists, the new values are only
            // stored in the properties.
            if (cview.IsStrokeDisplayMode && cview.overlayGhost != null)
            {
                cview.overlayGhost.StrokeBrush = cview.DisplayStrokeBrush;
                cview.overlayGhost.StrokeThickness = cview.DisplayStrokeThickness;
                // Removing and re-adding makes the layer lay out and draw the adorner again with
                // the new brush and thickness.
                cview.RemoveOverlay();
                cview.AddOverlay();
            }
        }
        /// <summary>
        /// 座標を提供する上位ビューのサイズが変わった時に呼ばれる関数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Re-adding calls UpdateOverlay with the associated element again, so the overlay
            // follows the resized layout.
            RemoveOverlay();
            AddOverlay();
        }
        /// <summary>
        /// アイテムが選択された時に呼ばれる関数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSelectedChanged(object sender, RoutedEventArgs e)
        {
            AddOverlaySelectedItem();
        }
        private void AddOverlaySelectedItem()
        {
            this.isSelected = true;
            AddOverlay();
        }
        private void UnSelectedChanged(object sender, RoutedEventArgs e)
        {
            this.isSelected = false;
            RemoveOverlay();
        }
        /// <summary>
        /// オーバーレイを非表示にする
        /// </summary>
        private void RemoveOverlay()
        {
            // Removing an adorner that is absent or not yet created is skipped, which keeps
            // isVisible consistent.
            if (overlayGhost == null || !isVisible)
            {
                return;
            }

            AdornerLayer.GetAdornerLayer(DecoratingVisual).Remove(overlayGhost);
            this.isVisible = false;
        }
        /// <summary>
        /// オーバーレイを表示する
        /// </summary>
        private void AddOverlay()
        {
            if (overlayGhost == null)
            {
                return;
            }

            // Adding an adorner that is already in the layer would give the visual a second
            // parent, so it is removed first.
            if (isVisible)
            {
                RemoveOverlay();
            }

            // The overlay content is rebuilt from the associated element before every add, and
            // carries the current selection flag.
            overlayGhost.UpdateOverlay(AssociatedObject, 0.5d, isSelected);
            AdornerLayer.GetAdornerLayer(DecoratingVisual).Add(overlayGhost);

            this.isVisible = true;
        }
    }
}
