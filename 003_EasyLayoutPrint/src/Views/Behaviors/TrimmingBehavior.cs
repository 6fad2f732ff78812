/*
 * Lets the user resize the crop frame of a placed photo by dragging handle thumbs on an adorner
 * over a TrimmingCanvas. On press, the canvas size is stored in oldSize and the canvas is shown.
 * Each DragDelta works out the new width and height from the handle's name, clamps them to MinSize
 * and MaxSize, and moves the canvas offset when a left or top edge is dragged. On release, the
 * moved rectangle goes to the TrimmingDescription, and the canvas is reset to the whole image. If
 * mouse capture is lost while the button is still down, the crop is cancelled and oldSize is
 * restored. Handles are told apart only by their Name strings.
 */
using EasyLayoutPrint.Views.Controls.EditPage;
using EasyLayoutPrint.ViewModels.Descriptions;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Controls;
using EasyLayoutPrint.ViewModels.Descriptions.EventArgs;
using Elp.Util;
using Elp.Pages;
using EasyLayoutPrint.Views.Adorners;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// トリミングカーソルで囲われるサイズの調節を行うBehavior
    /// </summary>
    public class TrimmingBehavior : Behavior<Thumb>
    {
        /// <summary>
        /// マウス押下時のトリミングキャンバスのサイズ
        /// </summary>
        private Size oldSize;

        /// <summary>
        /// マウスカーソルが押下されているかどうか
        /// </summary>
        public bool isMouseLeftButtonPushing = false;

        /// <summary>
        /// トリミング要素バインド用依存プロパティ
        /// </summary>
        public static readonly DependencyProperty TrimmingDescriptionProperty
            = DependencyProperty.Register("TrimmingDescription", typeof(TrimmingDescription), typeof(TrimmingBehavior),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// トリミング要素バインドプロパティ
        /// </summary>
        public TrimmingDescription TrimmingDescription
        {
            get { return (TrimmingDescription)GetValue(TrimmingDescriptionProperty); }
            set { SetValue(TrimmingDescriptionProperty, value); }
        }

        /// <summary>
        /// ビューが回転中かどうか
        /// </summary>
        public static readonly DependencyProperty IsViewRotateProperty
            = DependencyProperty.Register("IsViewRotate", typeof(bool), typeof(TrimmingBehavior), new PropertyMetadata(false));

        /// <summary>
        /// ビューが回転中かどうか
        /// </summary>
        public bool IsViewRotate
        {
            get { return (bool)GetValue(IsViewRotateProperty); }
            set { SetValue(IsViewRotateProperty, value); }
        }

        /// <summary>
        /// トリミング要素トリミング可能な最大のサイズ
        /// </summary>
        public static readonly DependencyProperty MaxSizeProperty =
            DependencyProperty.Register("MaxSize", typeof(double), typeof(TrimmingBehavior), new PropertyMetadata(0D));

        /// <summary>
        /// トリミング要素トリミング可能な最大のサイズ
        /// </summary>
        public double MaxSize
        {
            // A value of 0 or less turns off the upper limit in RoundAllowableSize.
            get { return (double)GetValue(MaxSizeProperty); }
            set { SetValue(MaxSizeProperty, value); }
        }

        /// <summary>
        /// トリミング要素トリミング可能な最小のサイズ
        /// </summary>
        public static readonly DependencyProperty MinSizeProperty =
            DependencyProperty.Register("MinSize", typeof(double), typeof(TrimmingBehavior), new PropertyMetadata(0D));

        /// <summary>
        /// トリミング要素トリミング可能な最小のサイズ
        /// </summary>
        public double MinSize
        {
            // A value of 0 or less turns off the lower limit in RoundAllowableSize.
            get { return (double)GetValue(MinSizeProperty); }
            set { SetValue(MinSizeProperty, value); }
        }

        /// <summary>
        /// 初期化時に呼ばれる
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            // Order matters here: the press handler stores oldSize before the pushing handler sets
            // the flag. On release, the commit handler runs before the flag is cleared and the
            // canvas is hidden.
            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_MouseButtonPushingUpdate;
            AssociatedObject.PreviewMouseLeftButtonUp += AssociatedObject_PreviewMouseLeftButtonUp;
            AssociatedObject.PreviewMouseLeftButtonUp += AssociatedObject_MouseButtonPushingUpdate;
            AssociatedObject.DragDelta += AssociatedObject_DragDelta;
            AssociatedObject.MouseEnter += AssociatedObject_MouseEnter;
            AssociatedObject.MouseLeave += AssociatedObject_MouseLeave;
            AssociatedObject.LostMouseCapture += AssociatedObject_LostMouseCapture;
        }

        /// <summary>
        /// 解除時に呼ばれる
        /// </summary>
        protected override void OnDetaching()
        {
            // Removes exactly the handlers added in OnAttached, so a detached thumb no longer
            // changes the canvas or the cursor.
            AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_MouseButtonPushingUpdate;
            AssociatedObject.PreviewMouseLeftButtonUp -= AssociatedObject_PreviewMouseLeftButtonUp;
            AssociatedObject.PreviewMouseLeftButtonUp -= AssociatedObject_MouseButtonPushingUpdate;
            AssociatedObject.DragDelta -= AssociatedObject_DragDelta;
            AssociatedObject.MouseEnter -= AssociatedObject_MouseEnter;
            AssociatedObject.MouseLeave -= AssociatedObject_MouseLeave;
            AssociatedObject.LostMouseCapture -= AssociatedObject_LostMouseCapture;
            base.OnDetaching();
        }

        /// <summary>
        /// マウスダウンされた
        /// </summary>
        /// <param name="sender">受信</param>
        /// <param name="e">マウスイベント</param>
        protected virtual void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Thumb)
            {
                Thumb thumb = (Thumb)sender;
                // The thumb sits in an adorner template, and this resolves it back to the element
                // that is being cropped. Any other adorned element is ignored.
                UIElement adorned = TrimmingAdorner.GetAdornedElementFromTemplateChild(thumb);

                if (adorned is TrimmingCanvas)
                {
                    TrimmingCanvas trimming = (TrimmingCanvas)adorned;
                    object dataContext = trimming.DataContext;
                    // oldSize is the reference for every later offset and for cancel. It is only
                    // updated when the canvas shows an ImageInfo.
                    if (dataContext is ImageInfo)
                    {

                        // トリミングキャンバスのサイズを保持しておく
                        this.oldSize = new Size(trimming.Width, trimming.Height);
                    }
                }
            }
        }

        /// <summary>
        /// マウスが放された
        /// </summary>
        /// <param name="sender">受信</param>
        /// <param name="e">マウスイベント</param>
        protected virtual void AssociatedObject_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Thumb t = sender as Thumb;
            if (t != null)
            {
                UIElement adorned = TrimmingAdorner.GetAdornedElementFromTemplateChild(t);
                if (adorned is TrimmingCanvas)
                {
                    var tri = (TrimmingCanvas)adorned;
                    var trimmingDescription = TrimmingDescription;
                    // The moving flag is cleared before any early return, so it never stays on
                    // after a release.
                    tri.IsMovingTrimmingCursol = false;
                    if (trimmingDescription == null)
                    {
                        return;
                    }

                    object dataContext = tri.DataContext;
                    // Without an ImageInfo there is no page position to turn the canvas offset
                    // into, so nothing is committed.
                    if (dataContext is ImageInfo == false)
                    {
                        return;
                    }

                    var imageInfo = (ImageInfo)dataContext;

                    // Rectの位置情報を取得
                    var imageLeftTop = new Point(imageInfo.Left + tri.ScaleCanvasLeft, imageInfo.Top + tri.ScaleCanvasTop);
                    // The rectangle is in page coordinates. For example, image Left 100 and
                    // ScaleCanvasLeft 30 give X 130, and a canvas Width of 170 puts the right edge
                    // at 300.
                    var imageRightBottom = new Point(imageLeftTop.X + tri.Width, imageLeftTop.Y + tri.Height);

                    // トリミングをキャンセルした際に距離がちょうどマウスアップされたサイズと同じだったら処理を行わない
                    if (oldSize.Width.SafeEquals(tri.Width, 1e-05) &&
                        oldSize.Height.SafeEquals(tri.Height, 1e-05))
                    {
                        // A release that leaves the size unchanged is treated as no crop, compared
                        // with a 1e-05 tolerance argument. A plain click on a handle therefore
                        // never sends a trimming request, and the canvas keeps its current offset
                        // and size.
                        return;
                    }

                    EasyLayoutPrint.ViewModels.Descriptions.EventArgs.TrimmingEventArgs args
                            = new EasyLayoutPrint.ViewModels.Descriptions.EventArgs.TrimmingEventArgs(tri, adorned, imageLeftTop, imageRightBottom);
                    trimmingDescription?.OnTrimmingExcue(sender, args);
                    // After a commit, the frame goes back to covering the whole image at zero
                    // offset, using the gap-inclusive height, ready for the next drag.
                    tri.ScaleCanvasTop = 0;
                    tri.ScaleCanvasLeft = 0;
                    tri.SetCurrentValue(FrameworkElement.WidthProperty, imageInfo.Width);
                    tri.SetCurrentValue(FrameworkElement.HeightProperty, imageInfo.HeightWithGaps);
                }
            }
        }

        /// <summary>
        /// Turns one drag step into a new canvas size. Left and top handles shrink as they move
        /// right or down, and right and bottom handles grow. The opposite edge stays fixed because
        /// the canvas offset moves by the same amount as the size changes.
        /// </summary>
        protected virtual void AssociatedObject_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (sender is Thumb)
            {
                Thumb thumb = (Thumb)sender;
                UIElement adorned = TrimmingAdorner.GetAdornedElementFromTemplateChild(thumb);

                if (adorned is TrimmingCanvas)
                {
                    TrimmingCanvas trimming = (TrimmingCanvas)adorned;
                    object dataContext = trimming.DataContext;
                    // Set on every drag step and cleared on release.
                    trimming.IsMovingTrimmingCursol = true;

                    if (dataContext is ImageInfo)
                    {
                        ImageInfo parentImageModel = (ImageInfo)dataContext;
                        // isSubWidth and isSubHeight mean the left or top edge moves, so
                        // SetTrimmingCanvasProperties must move the offset as well as the size.
                        bool isSubWidth = true;
                        bool isSubHeight = true;
                        double width;
                        if (thumb.Name.Equals("TrimmingThumb_LT")
                            || thumb.Name.Equals("TrimmingThumb_LB")
                            || thumb.Name.Equals("TrimmingThumb_Left"))
                        {
                            // A left handle dragged right by 30 on a 200-wide canvas gives 170.
                            // The 0.5 floor keeps the width positive even after an overshoot.
                            width = RoundResizeHandlerMarginSize(trimming.Width - e.HorizontalChange);
                        }
                        else if (thumb.Name.Equals("TrimmingThumb_RT")
                            || thumb.Name.Equals("TrimmingThumb_RB")
                            || thumb.Name.Equals("TrimmingThumb_Right"))
                        {
                            width = RoundResizeHandlerMarginSize(trimming.Width + e.HorizontalChange);
                            isSubWidth = false;
                        }
                        else
                        {
                            // Top and bottom handles keep the current width and leave the left
                            // offset alone.
                            width = RoundResizeHandlerMarginSize(trimming.Width);
                            isSubWidth = false;
                        }


                        double height;
                        // Like the width, the vertical size starts from the current frame, since the
                        // thumb follows it and each change counts from where the thumb now sits. The
                        // canvas height also contains the gap space added below, so that is taken off.
                        double gapHeight = parentImageModel.GapCount * (parentImageModel.GapLength * parentImageModel.ScaleRate);
                        double frameHeight = trimming.Height - gapHeight;
                        if (thumb.Name.Equals("TrimmingThumb_LT")
                            || thumb.Name.Equals("TrimmingThumb_RT")
                            || thumb.Name.Equals("TrimmingThumb_Top"))
                        {
                            height = RoundResizeHandlerMarginSize(frameHeight - e.VerticalChange);
                        }
                        else if (thumb.Name.Equals("TrimmingThumb_LB")
                            || thumb.Name.Equals("TrimmingThumb_RB")
                            || thumb.Name.Equals("TrimmingThumb_Bottom"))
                        {
                            height = RoundResizeHandlerMarginSize(frameHeight + e.VerticalChange);
                            isSubHeight = false;
                        }
                        else
                        {
                            // Left and right handles keep the model height and leave the top
                            // offset alone.
                            height = RoundResizeHandlerMarginSize(parentImageModel.Height);
                            isSubHeight = false;
                        }

                        // クリップの左上の位置情報を取得
                        Point clpLeftTop = parentImageModel.Clip[Elp.Defines.PointDefine.LEFT_TOP_INDEX];

                        // クリップの右下の位置情報を取得
                        Point clpRightBottom = parentImageModel.Clip[Elp.Defines.PointDefine.RIGHT_BOTTOM_INDEX];

                        // Limits are applied after the 0.5 floor. With MinSize 20, a width of 0.5
                        // becomes 20.
                        width = RoundAllowableSize(width);
                        height = RoundAllowableSize(height);
                        // Gap space is added after clamping, so the final canvas height can go
                        // above MaxSize. For example, GapCount 2, GapLength 5 and ScaleRate 0.5
                        // add 5 to the height.
                        if (parentImageModel.GapCount > 0)
                        {
                            height += gapHeight;
                        }

                        SetTrimmingCanvasProperties(trimming, width, height, isSubWidth, isSubHeight);
                        // Marking the step handled stops the drag step from also reaching other
                        // DragDelta handlers along the route.
                        e.Handled = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// マウスカーソルアイコン変更
        /// </summary>
        /// <param name="sender">シンダー</param>
        /// <param name="e">マウスイベント引数</param>
        protected void AssociatedObject_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Thumb)
            {
                Thumb thumb = (Thumb)sender;
                UIElement adorned = TrimmingAdorner.GetAdornedElementFromTemplateChild(thumb);

                // The cursor is only overridden over thumbs that crop an ImageInfo.
                if (adorned is TrimmingCanvas && ((TrimmingCanvas)adorned).DataContext is ImageInfo)
                {
                    if (thumb.Name.Equals("TrimmingThumb_LT"))
                    {
                        // When the view is rotated, every handle swaps its diagonal or axis cursor
                        // to match the turned image.
                        if (IsViewRotate)
                        {
                            Mouse.OverrideCursor = Cursors.SizeNESW;
                        }
                        else
                        {
                            Mouse.OverrideCursor = Cursors.SizeNWSE;
                        }
                    }
                    else if (thumb.Name.Equals("TrimmingThumb_LB"))
                    {
                        if (IsViewRotate)
                        {
                            Mouse.OverrideCursor = Cursors.SizeNWSE;
                        }
                        else
                        {
                            Mouse.OverrideCursor = Cursors.SizeNESW;
                        }
                    }
                    else if (thumb.Name.Equals("TrimmingThumb_RT"))
                    {
                        if (IsViewRotate)
                        {
                            Mouse.OverrideCursor = Cursors.SizeNWSE;
                        }
                        else
                        {
                            Mouse.OverrideCursor = Cursors.SizeNESW;
                        }
                    }
                    else if (thumb.Name.Equals("TrimmingThumb_RB"))
                    {
                        if (IsViewRotate)
                        {
                            Mouse.OverrideCursor = Cursors.SizeNESW;
                        }
                        else
                        {
                            Mouse.OverrideCursor = Cursors.SizeNWSE;
                        }
                    }
                    else if (thumb.Name.Equals("TrimmingThumb_Top"))
                    {
                        if (IsViewRotate)
                        {
                            Mouse.OverrideCursor = Cursors.SizeWE;
                        }
                        else
                        {
                            Mouse.OverrideCursor = Cursors.SizeNS;
                        }
                    }
                    else if (thumb.Name.Equals("TrimmingThumb_Left"))
                    {
                        if (IsViewRotate)
                        {
                            Mouse.OverrideCursor = Cursors.SizeNS;
                        }
                        else
                        {
                            Mouse.OverrideCursor = Cursors.SizeWE;
                        }
                    }
                    else if (thumb.Name.Equals("TrimmingThumb_Right"))
                    {
                        if (IsViewRotate)
                        {
                            Mouse.OverrideCursor = Cursors.SizeNS;
                        }
                        else
                        {
                            Mouse.OverrideCursor = Cursors.SizeWE;
                        }
                    }
                    else if (thumb.Name.Equals("TrimmingThumb_Bottom"))
                    {
                        if (IsViewRotate)
                        {
                            Mouse.OverrideCursor = Cursors.SizeWE;
                        }
                        else
                        {
                            Mouse.OverrideCursor = Cursors.SizeNS;
                        }
                    }
                    else
                    {
                        // A thumb with an unknown name clears any override, so a stale resize
                        // cursor is not kept.
                        Mouse.OverrideCursor = null;
                    }
                }
            }

        }

        /// <summary>
        /// Cancels an unfinished crop when capture is lost while the button is still down. On a
        /// normal release, the preview handlers have already cleared the pushing flag, so this
        /// returns at once.
        /// </summary>
        protected void AssociatedObject_LostMouseCapture(object sender, MouseEventArgs e)
        {
            if (isMouseLeftButtonPushing == false)
            {
                return;
            }

            if (TrimmingDescription == null)
            {
                return;
            }

            var t = sender as Thumb;
            if (t == null)
            {
                return;
            }

            var tri = TrimmingAdorner.GetAdornedElementFromTemplateChild(t) as TrimmingCanvas;
            if (tri == null)
            {
                return;
            }

            // Cancel has no rectangle, so empty points are passed and the canvas serves as both
            // source and adorned element.
            EasyLayoutPrint.ViewModels.Descriptions.EventArgs.TrimmingEventArgs args
                            = new EasyLayoutPrint.ViewModels.Descriptions.EventArgs.TrimmingEventArgs(tri, tri, new Point(), new Point());
            TrimmingDescription?.TrimmingCancel(sender, args);

            // Restoring oldSize with both offset flags set gives offsets of oldSize minus oldSize,
            // which is 0 on each axis.
            SetTrimmingCanvasProperties(tri, oldSize.Width, oldSize.Height, true, true);
            isMouseLeftButtonPushing = false;
            // Clearing the flag and hiding the canvas here matches what a release would have done,
            // so a later release does not cancel again.
            tri.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// マウスの押下状態を更新
        /// </summary>
        /// <param name="sender">シンダー</param>
        /// <param name="e">マウスイベント引数</param>
        protected void AssociatedObject_MouseButtonPushingUpdate(object sender, MouseButtonEventArgs e)
        {
            // Shared by the press and release events: a pressed state shows the canvas and marks
            // the drag as active, and anything else hides it.
            Visibility buttonState;
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.isMouseLeftButtonPushing = true;
                buttonState = Visibility.Visible;
            }
            else
            {
                this.isMouseLeftButtonPushing = false;
                buttonState = Visibility.Hidden;
            }

            var thumb = sender as Thumb;
            if (thumb == null)
            {
                return;
            }
            var tri = TrimmingAdorner.GetAdornedElementFromTemplateChild(thumb) as TrimmingCanvas;
            if (tri == null)
            {
                return;
            }

            // The flag is already updated even when the sender cannot be resolved to a canvas.
            tri.Visibility = buttonState;
        }

        /// <summary>
        /// マウスカーソルアイコン変更を解除
        /// </summary>
        /// <param name="sender">シンダー</param>
        /// <param name="e">マウスイベント引数</param>
        protected void AssociatedObject_MouseLeave(object sender, MouseEventArgs e)
        {
            // Clears the override that MouseEnter set, so the resize cursor does not stay outside
            // the handle.
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// 指定された数値の切り捨てを行い、サイズ調整用マージンの数値を返す
        /// </summary>
        /// <param name="orgSize">望みのサイズ</param>
        /// <returns>サイズ調整用マージンに設定する数値</returns>
        protected double RoundResizeHandlerMarginSize(double orgSize)
        {
            // Sizes at or below zero become 0.5. For example, -10 becomes 0.5.
            return System.Math.Max(0.5, orgSize);
        }

        /// <summary>
        /// 指定された数値が設定された条件以下の数値ならば条件値を返す
        /// </summary>
        /// <param name="orgSize">望みのサイズ</param>
        /// <returns>調整後のサイズ</returns>
        protected virtual double RoundAllowableSize(double orgSize)
        {
            // Each limit only applies when it is positive. With MinSize 20 and MaxSize 300, 10
            // becomes 20, 350 becomes 300, and 150 is left unchanged.
            double adjustSize = orgSize;

            // 最小値が設定されている場合
            if (MinSize > 0)
            {
                adjustSize = System.Math.Max(adjustSize, MinSize);
            }

            // 最大値が設定されている場合
            if (MaxSize > 0)
            {
                adjustSize = System.Math.Min(adjustSize, MaxSize);
            }

            return adjustSize;
        }
        /// <summary>
        /// Size is always applied, but an offset only changes for the edge that moves. This keeps
        /// the opposite edge where it was at press time.
        /// </summary>
        protected virtual void SetTrimmingCanvasProperties(TrimmingCanvas adored, double width, double height, bool isChangeLeft, bool isChangeTop)
        {
            adored.SetCurrentValue(FrameworkElement.WidthProperty, width);
            adored.SetCurrentValue(FrameworkElement.HeightProperty, height);

            if (isChangeLeft)
            {
                // The offset is how far the left edge has moved in from the width at press time.
                // For example, oldSize.Width 200 and a new width of 170 give 30.
                adored.ScaleCanvasLeft = oldSize.Width - adored.Width;
            }

            if (isChangeTop)
            {
                // Same rule for the top edge. Here oldSize.Height includes any gap space it had at
                // press time.
                adored.ScaleCanvasTop = oldSize.Height - adored.Height;
            }
        }
    }
}
