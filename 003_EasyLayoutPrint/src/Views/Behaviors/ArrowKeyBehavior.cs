/*
 * Moves the selected photos with the arrow keys and scrolls the preview ScrollViewer so the moving
 * group stays in view. On each arrow KeyDown, KeyDownCommand runs once per press.
 * ArrowKeyDownObjMoveCommand then runs with the key, followed by one vertical or horizontal scroll
 * step. KeyUp clears the state and runs KeyUpCommand. A scroll step finds the selected item
 * furthest in the direction of travel, looks up its canvas in ItemsCanvasDic, and scrolls once
 * that canvas comes within one step of the viewport edge. After that first scroll, repeats of the
 * same held key scroll on every event without measuring again, until KeyUp. When IsViewRotate is
 * set, screen directions map onto the other model axis.
 */
using Elp.Common;
using Elp.Pages;
using Elp.Util;
using EasyLayoutPrint.ViewModels;
using EasyLayoutPrint.Views.Defines;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// 矢印キー押下中に対象オブジェクトを追従させるためのビヘイビア
    /// </summary>
    public class ArrowKeyBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Lookup from an item's ImageInfo to the canvas drawn for it; GetLeadItemsCanvas matches
        /// keys with Equals, and an item with no entry produces no scroll.
        /// </summary>
        public static readonly DependencyProperty ItemsCanvasDicProperty
            = DependencyProperty.Register(
                "ItemsCanvasDic",
                typeof(ObservableDictionary<object, FrameworkElement>),
                typeof(ArrowKeyBehavior));
        /// <summary>
        /// ListBoxのアイテムのDataContext(ImageInfoクラス)とアイテムのCanvasのディクショナリ型属性
        /// </summary>
        public ObservableDictionary<object, FrameworkElement> ItemsCanvasDic
        {
            get { return (ObservableDictionary<object, FrameworkElement>)GetValue(ItemsCanvasDicProperty); }
            set { SetValue(ItemsCanvasDicProperty, value); }
        }


        public static readonly DependencyProperty SelectedItemsCollectionProperty
            = DependencyProperty.Register(
                "SelectedItemsCollection",
                typeof(ObservableCollection<ImageInfo>),
                typeof(ArrowKeyBehavior));
        /// <summary>
        /// 選択されているアイテムのコレクション
        /// </summary>
        public ObservableCollection<ImageInfo> SelectedItemsCollection
        {
            get { return (ObservableCollection<ImageInfo>)GetValue(SelectedItemsCollectionProperty); }
            set { SetValue(SelectedItemsCollectionProperty, value); }
        }


        public static readonly DependencyProperty ScrollViewerProperty
            = DependencyProperty.Register(
                "ScrollViewer",
                typeof(ScrollViewer),
                typeof(ArrowKeyBehavior));
        /// <summary>
        /// 印刷プレビュー全体を含むスクロールビューワー
        /// </summary>
        public ScrollViewer ScrollViewer
        {
            get { return (ScrollViewer)GetValue(ScrollViewerProperty); }
            set { SetValue(ScrollViewerProperty, value); }
        }


        public static readonly DependencyProperty ArrowKeyDownObjMoveCommandProperty
            = DependencyProperty.Register(
                "ArrowKeyDownObjMoveCommand",
                typeof(ICommand),
                typeof(ArrowKeyBehavior));
        /// <summary>
        /// 矢印キー入力中の対象オブジェクト移動をアンドゥ・リドゥに追加するコマンド
        /// </summary>
        public ICommand ArrowKeyDownObjMoveCommand
        {
            get { return (ICommand)GetValue(ArrowKeyDownObjMoveCommandProperty); }
            set { SetValue(ArrowKeyDownObjMoveCommandProperty, value); }
        }


        public static readonly DependencyProperty KeyUpCommandProperty
            = DependencyProperty.Register(
                "KeyUpCommand",
                typeof(ICommand),
                typeof(ArrowKeyBehavior));
        /// <summary>
        /// キー押下終了イベントに反応するコマンド
        /// </summary>
        public ICommand KeyUpCommand
        {
            get { return (ICommand)GetValue(KeyUpCommandProperty); }
            set { SetValue(KeyUpCommandProperty, value); }
        }


        public static readonly DependencyProperty KeyDownCommandProperty
            = DependencyProperty.Register(
                "KeyDownCommand",
                typeof(ICommand),
                typeof(ArrowKeyBehavior));
        /// <summary>
        /// キー押下開始イベントに反応するコマンド
        /// </summary>
        public ICommand KeyDownCommand
        {
            get { return (ICommand)GetValue(KeyDownCommandProperty); }
            set { SetValue(KeyDownCommandProperty, value); }
        }


        /// <summary>
        /// Size of the content in the units the items are moved in; CalcScrollAmount divides the
        /// ScrollViewer extent by its width or height to convert one move into pixels.
        /// </summary>
        public static readonly DependencyProperty ScrollViewerContentSizeProperty
            = DependencyProperty.Register(
                "ScrollViewerContentSize",
                typeof(Size),
                typeof(ArrowKeyBehavior),
                new PropertyMetadata(new Size()));
        /// <summary>
        /// スクロールビューワーのスクロール対象の領域サイズ
        /// </summary>
        public Size ScrollViewerContentSize
        {
            get { return (Size)GetValue(ScrollViewerContentSizeProperty); }
            set { SetValue(ScrollViewerContentSizeProperty, value); }
        }


        /// <summary>
        /// Defaults to 0, which makes CalcScrollAmount return 0 for any non-zero content size, so
        /// the view does not scroll until this is bound.
        /// </summary>
        public static readonly DependencyProperty ViewScalingRateProperty
            = DependencyProperty.Register(
                "ViewScalingRate",
                typeof(double),
                typeof(ArrowKeyBehavior),
                new PropertyMetadata(0d));
        /// <summary>
        /// 印刷プレビューの拡大率
        /// </summary>
        public double ViewScalingRate
        {
            get { return (double)GetValue(ViewScalingRateProperty); }
            set { SetValue(ViewScalingRateProperty, value); }
        }


        /// <summary>
        /// When true, vertical keys are measured against the content width and horizontal keys
        /// against the content height, and the lead item is taken from the rotated side.
        /// </summary>
        public static readonly DependencyProperty IsViewRotateProperty
            = DependencyProperty.Register(
                "IsViewRotate",
                typeof(bool),
                typeof(ArrowKeyBehavior),
                new PropertyMetadata(false));
        /// <summary>
        /// 印刷プレビューの回転状態
        /// </summary>
        public bool IsViewRotate
        {
            get { return (bool)GetValue(IsViewRotateProperty); }
            set { SetValue(IsViewRotateProperty, value); }
        }


        /// <summary>
        /// Multiplies the per-key scroll distance so the view scrolls as far as the items move on
        /// each press.
        /// </summary>
        public static readonly DependencyProperty MovingValueProperty
            = DependencyProperty.Register(
                "MovingValue",
                typeof(double),
                typeof(ArrowKeyBehavior),
                new PropertyMetadata(1d));
        /// <summary>
        /// キー入力による移動量
        /// </summary>
        public double MovingValue
        {
            get { return (double)GetValue(MovingValueProperty); }
            set { SetValue(MovingValueProperty, value); }
        }

        /// <summary>
        /// Origin of the ScrollViewer's own coordinate space, used as the top and left bound in the
        /// edge tests.
        /// </summary>
        private static readonly double ScrollViewerLeftTop = 0d;

        /// <summary>
        /// Static, so the hold state is shared by every instance of this behavior. It is set after
        /// the first edge-triggered scroll and cleared only on KeyUp.
        /// </summary>
        private static bool isHold = false;
        private static Key holdKey = Key.None;
        /// <summary>
        /// Set after an arrow KeyDown and cleared on an arrow KeyUp, so other keys such as a held
        /// modifier leave it alone. Auto-repeated KeyDown events therefore skip KeyDownCommand.
        /// </summary>
        private bool isKeyDown = false;

        protected override void OnAttached()
        {
            base.OnAttached();
            // Preview events arrive before child controls see the key, so marking them handled
            // keeps arrows from also scrolling or moving focus.
            AssociatedObject.PreviewKeyDown += AssociatedObject_KeyDown;
            AssociatedObject.PreviewKeyUp += AssociatedObject_KeyUp;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewKeyDown -= AssociatedObject_KeyDown;
            AssociatedObject.PreviewKeyUp -= AssociatedObject_KeyUp;

            base.OnDetaching();
        }

        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            // Runs KeyDownCommand only on the first KeyDown of a press, not on auto-repeats.
            if (!isKeyDown)
            {
                if (e.Key.Equals(Key.Up)
                    || e.Key.Equals(Key.Right)
                    || e.Key.Equals(Key.Left)
                    || e.Key.Equals(Key.Down))
                {
                    KeyDownCommand.Execute(null);
                    isKeyDown = true;
                }
            }

            // Null for any key other than the four arrows, which skips both the move and the
            // scroll below.
            var leadObjectDelegate = GetLeadObjectDelegate(e.Key);

            // Up and Down choose the vertical scroll and every other key the horizontal one, so
            // scrollAction is never null and only the lead delegate gates the branch.
            var scrollAction = IsVerticalScroll(e.Key)
                ? (Action<Key, Func<ObservableCollection<ImageInfo>, ImageInfo>>)DoVerticalScroll
                : (Action<Key, Func<ObservableCollection<ImageInfo>, ImageInfo>>)DoHorizontalScroll;

            if (leadObjectDelegate != null && scrollAction != null)
            {
                // The move is executed before scrolling, so the canvas bounds measured by the
                // scroll step already reflect this key press.
                ArrowKeyDownObjMoveCommand.Execute(e.Key);

                scrollAction(e.Key, leadObjectDelegate);

                // Stops the bubbling KeyDown from reaching the ScrollViewer, which would otherwise
                // scroll a second time.
                e.Handled = true;
            }
        }

        private void AssociatedObject_KeyUp(object sender, KeyEventArgs e)
        {
            // Releasing any key ends the hold, so the next press measures the lead item again
            // before scrolling.
            isHold = false;
            holdKey = Key.None;

            if (e.Key.Equals(Key.Up)
                || e.Key.Equals(Key.Right)
                || e.Key.Equals(Key.Left)
                || e.Key.Equals(Key.Down))
            {
                isKeyDown = false;
                KeyUpCommand.Execute(null);
            }

        }

        /// <summary>
        /// Scrolls the vertical offset by one step when the lead item reaches an edge, or on every
        /// call while the same key is held.
        /// </summary>
        private void DoVerticalScroll(Key targetKey, Func<ObservableCollection<ImageInfo>, ImageInfo> getLeadImageInfo)
        {
            var isEnableScrollBar = !IsViewRotate;
            var isScrollUp = targetKey.Equals(Key.Up);
            var scrollUpOrDown = isScrollUp ? -1 : 1;
            // The horizontal scroll bar covers the bottom of the viewport, so its size is taken
            // off the lower bound.
            var innerMargin = this.GetInnerMargin(ScrollViewer.ComputedHorizontalScrollBarVisibility, isEnableScrollBar);


            // In the rotated view, vertical screen movement runs along the content width.
            var widthOrHeight = IsViewRotate ? new Func<Size, double>(s => s.Width) : new Func<Size, double>(s => s.Height);
            // The value is negative for Up and positive for Down, so adding it to the offset
            // scrolls in the direction of the key.
            var scrollAmount = CalcScrollAmount(ScrollViewer.ExtentHeight, widthOrHeight) * scrollUpOrDown;

            // While held, the view keeps pace with the items without checking their position,
            // which avoids falling behind as the items move one step per repeat.
            if (isHold && holdKey == targetKey)
            {
                ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset + scrollAmount);
                return;
            }

            var leadItemsCanvas = GetLeadItemsCanvas(getLeadImageInfo);
            // A null canvas occurs when nothing is selected: Where over an empty collection yields
            // null, and the dictionary lookup then returns a default entry with a null Value.
            if (leadItemsCanvas == null) return;

            var manipulatedObjArea = GetObjectAreaOnScrollViewer(leadItemsCanvas);

            var topOrBottom = isScrollUp ? manipulatedObjArea.Top : manipulatedObjArea.Bottom;
            // Example for Down with ActualHeight 600, innerMargin 17 and scrollAmount 2: the view
            // scrolls once the item's bottom passes 581, or when its bottom is above -2. For Up,
            // scrollAmount is -2, so the first test fires once the item's top is less than 2.
            if (topOrBottom < ScrollViewerLeftTop - scrollAmount
               || (ScrollViewer.ActualHeight - innerMargin - scrollAmount) < topOrBottom)
            {
                ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset + scrollAmount);
                // Locks the following repeats of this key into the fast path above.
                isHold = true;
                holdKey = targetKey;
            }
        }

        /// <summary>
        /// Mirror of DoVerticalScroll: the vertical scroll bar narrows the right bound, and the
        /// rotated view uses the content height.
        /// </summary>
        private void DoHorizontalScroll(Key targetKey, Func<ObservableCollection<ImageInfo>, ImageInfo> getLeadImageInfo)
        {
            var isEnableScrollBar = IsViewRotate;
            var isScrollLeft = targetKey.Equals(Key.Left);
            var scrollLeftOrRight = isScrollLeft ? -1 : 1;
            var innerMargin = this.GetInnerMargin(ScrollViewer.ComputedVerticalScrollBarVisibility, isEnableScrollBar);

            var widthOrHeight = IsViewRotate ? new Func<Size, double>(s => s.Height) : new Func<Size, double>(s => s.Width);
            var scrollAmount = CalcScrollAmount(ScrollViewer.ExtentWidth, widthOrHeight) * scrollLeftOrRight;

            if (isHold && holdKey == targetKey)
            {
                ScrollViewer.ScrollToHorizontalOffset(ScrollViewer.HorizontalOffset + scrollAmount);
                return;
            }

            var leadItemsCanvas = GetLeadItemsCanvas(getLeadImageInfo);
            if (leadItemsCanvas == null) return;

            var manipulatedObjArea = GetObjectAreaOnScrollViewer(leadItemsCanvas);

            var leftOrRight = isScrollLeft ? manipulatedObjArea.Left : manipulatedObjArea.Right;
            if (leftOrRight < ScrollViewerLeftTop - scrollAmount
               || ScrollViewer.ActualWidth - innerMargin - scrollAmount < leftOrRight)
            {
                ScrollViewer.ScrollToHorizontalOffset(ScrollViewer.HorizontalOffset + scrollAmount);
                isHold = true;
                holdKey = targetKey;
            }
        }

        /// <summary>
        /// The result is MovingValue × (extent ÷ content dimension × ViewScalingRate). Example:
        /// MovingValue 1, extent 2000, content height 1000 and rate 1.5 give 3 pixels. When
        /// SafeEquals reports the dimension as zero within 0.00001, the division is skipped and the
        /// result is 1.
        /// </summary>
        private double CalcScrollAmount(double scrollavleVal, Func<Size, double> getWidthOrHeight)
        {
            var amount = 1d;
            var wdorht = getWidthOrHeight(ScrollViewerContentSize);
            if (!wdorht.SafeEquals(0, 0.00001d))
            {
                amount = MovingValue * (scrollavleVal / wdorht * ViewScalingRate);
            }

            return amount;
        }

        /// <summary>
        /// Picks the selected item that leads in the direction of travel. With the view rotated, Up
        /// leads with the rightmost item, Down with the leftmost, Left with the topmost and Right
        /// with the bottommost.
        /// </summary>
        private Func<ObservableCollection<ImageInfo>, ImageInfo> GetLeadObjectDelegate(Key pressedKey)
        {
            Func<ObservableCollection<ImageInfo>, ImageInfo> getLeadObjectDelegate = null;

            switch (pressedKey)
            {
                case Key.Up:
                    getLeadObjectDelegate = IsViewRotate ? (Func<ObservableCollection<ImageInfo>, ImageInfo>)GetMostRight : (Func<ObservableCollection<ImageInfo>, ImageInfo>)GetMostTop;
                    break;
                case Key.Down:
                    getLeadObjectDelegate = IsViewRotate ? (Func<ObservableCollection<ImageInfo>, ImageInfo>)GetMostLeft : (Func<ObservableCollection<ImageInfo>, ImageInfo>)GetMostBottom;
                    break;
                case Key.Left:
                    getLeadObjectDelegate = IsViewRotate ? (Func<ObservableCollection<ImageInfo>, ImageInfo>)GetMostTop : (Func<ObservableCollection<ImageInfo>, ImageInfo>)GetMostLeft;
                    break;
                case Key.Right:
                    getLeadObjectDelegate = IsViewRotate ? (Func<ObservableCollection<ImageInfo>, ImageInfo>)GetMostBottom : (Func<ObservableCollection<ImageInfo>, ImageInfo>)GetMostRight;
                    break;
            }

            return getLeadObjectDelegate;
        }

        /// <summary>
        /// Returns the first item whose edge equals the extreme over SelectedItemsCollection, so
        /// ties go to collection order and an empty collection gives null.
        /// </summary>
        private ImageInfo GetMostLeft(ObservableCollection<ImageInfo> collection)
        {
            return collection.Where(ii => ii.Left == SelectedItemsCollection.Min(image => image.Left)).FirstOrDefault();
        }

        private ImageInfo GetMostTop(ObservableCollection<ImageInfo> collection)
        {
            return collection.Where(ii => ii.Top == SelectedItemsCollection.Min(image => image.Top)).FirstOrDefault();
        }

        private ImageInfo GetMostRight(ObservableCollection<ImageInfo> collection)
        {
            // The right edge is Left + Width. For example, items at Left 10 with Width 50 and at
            // Left 40 with Width 10 give edges of 60 and 50, so the first item is returned.
            return collection.Where(ii => ii.Left + ii.Width == SelectedItemsCollection.Max(image => image.Left + image.Width)).FirstOrDefault();
        }

        private ImageInfo GetMostBottom(ObservableCollection<ImageInfo> collection)
        {
            return collection.Where(ii => ii.Top + ii.Height == SelectedItemsCollection.Max(image => image.Top + image.Height)).FirstOrDefault();
        }

        private FrameworkElement GetLeadItemsCanvas(Func<ObservableCollection<ImageInfo>, ImageInfo> getLeadImageInfo)
        {
            var target = getLeadImageInfo(SelectedItemsCollection);
            // FirstOrDefault on the pairs gives a default KeyValuePair when there is no match, so
            // the result is null rather than an exception.
            return ItemsCanvasDic.Where(dic => dic.Key.Equals(target)).FirstOrDefault().Value;
        }

        /// <summary>
        /// Returns the canvas's axis-aligned bounds in ScrollViewer coordinates, including any
        /// rotation or scaling applied between them. TransformToAncestor throws if the ScrollViewer
        /// is not an ancestor of the canvas.
        /// </summary>
        private Rect GetObjectAreaOnScrollViewer(FrameworkElement canvas)
        {
            var rectBasis = new Rect(new Point(0, 0), new Point(canvas.ActualWidth, canvas.ActualHeight));
            return canvas.TransformToAncestor(ScrollViewer).TransformBounds(rectBasis);
        }

        /// <summary>
        /// Returns the reserved size for a scroll bar: SCROLL_BAR_SIZE when it is visible and
        /// INVISIBLE_SCROLL_BAR_SIZE when it is not.
        /// </summary>
        private double GetScrollBarWidth(Visibility visibility)
        {
            return visibility == Visibility.Visible
                 ? PageLayoutDefine.SCROLL_BAR_SIZE
                 : PageLayoutDefine.INVISIBLE_SCROLL_BAR_SIZE;
        }

        /// <summary>
        /// The margin depends only on the scroll bar's visibility.
        /// </summary>
        private double GetInnerMargin(Visibility visibility, bool isEnableScrollBar)
        {
            return GetScrollBarWidth(visibility);
        }

        private bool IsVerticalScroll(Key pressedKey)
        {
            return pressedKey == Key.Up || pressedKey == Key.Down;
        }
    }
}
