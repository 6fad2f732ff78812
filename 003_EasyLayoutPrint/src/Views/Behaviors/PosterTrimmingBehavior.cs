/*
 * Keeps a poster's crop frame within what one roll of paper can print while the user drags resize
 * handles on the crop canvas. On mouse down it records the crop's starting display size and
 * top-left corner. It also works out the largest allowed height-to-width ratio from the roll's
 * maximum length and the total width. Each drag step resizes the canvas, clamps it to the minimum
 * trim length and to that ratio, and shows a warning tooltip when the ratio is exceeded. On mouse
 * up it closes the tooltip and, if the size changed, passes the new corners to
 * TrimmingDescription. Drag and resize steps depend on the state recorded at mouse down, so a drag
 * must begin with a press.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using Elp.Defines;
using Elp.Pages;
using Elp.Util;
using EasyLayoutPrint.ViewModels.Descriptions.EventArgs;
using EasyLayoutPrint.Views.Adorners;
using EasyLayoutPrint.Views.Controls.EditPage;
using EasyLayoutPrint.Properties;
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// ポスタープリントのトリミングビヘイビア
    /// </summary>
    public class PosterTrimmingBehavior : TrimmingBehavior
    {
        /// <summary>
        /// 総幅
        /// </summary>
        public static readonly DependencyProperty TotalWidthProperty =
            DependencyProperty.Register("TotalWidth", typeof(double), typeof(PosterTrimmingBehavior), new PropertyMetadata(0d));

        /// <summary>
        /// 総幅
        /// </summary>
        public double TotalWidth
        {
            get
            {
                // Read only when a press starts, so a change made in the middle of a drag does not
                // affect the current limit.
                return (double)GetValue(TotalWidthProperty);
            }
            set
            {
                SetValue(TotalWidthProperty, value);
            }
        }

        /// <summary>
        /// 縁なしか
        /// </summary>
        public static readonly DependencyProperty IsBorderlessProperty =
            DependencyProperty.Register("IsBorderless", typeof(bool), typeof(PosterTrimmingBehavior), new PropertyMetadata(false));

        /// <summary>
        /// 縁なしか
        /// </summary>
        public bool IsBorderless
        {
            get
            {
                return (bool)GetValue(IsBorderlessProperty);
            }
            set
            {
                SetValue(IsBorderlessProperty, value);
            }
        }

        /// <summary>
        /// 縁なし印刷の場合の余剰エリア
        /// </summary>
        public static readonly DependencyProperty BorderlessAreaProperty =
            DependencyProperty.Register("BorderlessArea", typeof(Size), typeof(PosterTrimmingBehavior), new PropertyMetadata(default(Size)));

        /// <summary>
        /// 縁なし印刷の場合の余剰エリア
        /// </summary>
        public Size BorderlessArea
        {
            get
            {
                // When borderless, the width is added twice to the total width and the height is
                // subtracted twice from the roll length, one margin for each side.
                return (Size)GetValue(BorderlessAreaProperty);
            }
            set
            {
                SetValue(BorderlessAreaProperty, value);
            }
        }

        /// <summary>
        /// 印刷装置の仕様で定義されているロール紙の最大長
        /// </summary>
        public static readonly DependencyProperty RollPaperMaxLengthProperty =
            DependencyProperty.Register("RollPaperMaxLength", typeof(double), typeof(PosterTrimmingBehavior), new PropertyMetadata(0d));

        /// <summary>
        /// 印刷装置の仕様で定義されているロール紙の最大長
        /// </summary>
        public double RollPaperMaxLength
        {
            get
            {
                return (double)GetValue(RollPaperMaxLengthProperty);
            }
            set
            {
                SetValue(RollPaperMaxLengthProperty, value);
            }
        }

        /// <summary>
        /// 旧サイズ情報
        /// </summary>
        private Size oldSize;

        /// <summary>
        /// 左上座標
        /// </summary>
        private Point oldTopLeftPoint;

        /// <summary>
        /// 幅当たりの最大高
        /// </summary>
        private double heightPerWidthLimit;

        /// <summary>
        /// トリミング開始イベント処理
        /// </summary>
        /// <param name="sender">イベント送信者</param>
        /// <param name="e">イベントデータ</param>
        protected override void AssociatedObject_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A drag is tracked only when a resize thumb of a trimming adorner over a
            // TrimmingCanvas bound to an ImageInfo is pressed; any other press leaves the
            // previously recorded state untouched.
            if (!(sender is Thumb))
            {
                return;
            }
            UIElement adorned = TrimmingAdorner.GetAdornedElementFromTemplateChild((Thumb)sender);
            if (!(adorned is TrimmingCanvas))
            {
                return;
            }
            TrimmingCanvas canvas = (TrimmingCanvas)adorned;
            if (!(canvas.DataContext is ImageInfo))
            {
                return;
            }
            ImageInfo data = (ImageInfo)canvas.DataContext;
            // The starting size comes from the image's trim rectangle scaled to display units, not
            // from the canvas; with a nonzero RotateAngle, width and height swap, e.g. a 300x200
            // trim at ScaleRate 0.5 gives 100x150.
            if (data.RotateAngle == 0)
            {
                this.oldSize = new Size(data.TrimRect.Width * data.ScaleRate, data.TrimRect.Height * data.ScaleRate);
            }
            else
            {
                this.oldSize = new Size(data.TrimRect.Height * data.ScaleRate, data.TrimRect.Width * data.ScaleRate);
            }
            // This corner, together with oldSize, anchors the opposite edges in
            // SetTrimmingCanvasProperties for the rest of the drag.
            this.oldTopLeftPoint = new Point(canvas.ScaleCanvasLeft, canvas.ScaleCanvasTop);
            // Borderless: the margin height is taken off both ends of the roll and the margin
            // width is added to both sides, e.g. roll 1000, margins 5x10 and TotalWidth 200 give
            // 980 / 210, about 4.67.
            if (IsBorderless)
            {
                double rollPaperEffectArea = RollPaperMaxLength - (BorderlessArea.Height * 2);
                double totalWidth = TotalWidth + (BorderlessArea.Width * 2);
                this.heightPerWidthLimit = rollPaperEffectArea / totalWidth;
            }
            else
            {
                // E.g. a roll of 1000 over TotalWidth 200 gives 5, so the crop may be at most five
                // times as tall as it is wide.
                this.heightPerWidthLimit = this.RollPaperMaxLength / this.TotalWidth;
            }
        }

        /// <summary>
        /// トリミング終了イベント処理
        /// </summary>
        /// <param name="sender">イベント送信者</param>
        /// <param name="e">イベントデータ</param>
        protected override void AssociatedObject_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The warning tooltip from the drag is closed and removed before any check, so it
            // disappears even when no trim is committed.
            Thumb resize = sender as Thumb;
            if (resize != null)
            {
                if (resize.ToolTip is ToolTip)
                {
                    ((ToolTip)resize.ToolTip).IsOpen = false;
                    resize.ToolTip = null;
                }
                UIElement adorned = TrimmingAdorner.GetAdornedElementFromTemplateChild(resize);
                if (adorned is TrimmingCanvas)
                {
                    TrimmingCanvas canvas = (TrimmingCanvas)adorned;
                    if (this.TrimmingDescription == null)
                    {
                        return;
                    }

                    if (canvas.DataContext is ImageInfo)
                    {
                        ImageInfo data = (ImageInfo)canvas.DataContext;
                        Point topLeftPoint = new Point(canvas.ScaleCanvasLeft, canvas.ScaleCanvasTop);
                        Point bottomRigthPoint = new Point(topLeftPoint.X + canvas.Width, topLeftPoint.Y + canvas.Height);
                        // If the canvas still matches the size recorded at press, as judged by
                        // SafeEquals with 0.00001, no trimming event is raised and the canvas is
                        // not reset.
                        if (oldSize.Width.SafeEquals(canvas.Width, 0.00001) && oldSize.Height.SafeEquals(canvas.Height, 0.00001))
                        {
                            return;
                        }

                        // Both corners are in the canvas's scaled coordinates: top-left from
                        // ScaleCanvasLeft and ScaleCanvasTop, bottom-right offset by the canvas
                        // width and height.
                        TrimmingEventArgs trimmingEventArgs = new TrimmingEventArgs(canvas, adorned, topLeftPoint, bottomRigthPoint);
                        // The canvas is reset from data only after this handler returns, so the
                        // width and height read below are the ImageInfo values as the handler
                        // leaves them.
                        this.TrimmingDescription?.OnTrimmingExcue(sender, trimmingEventArgs);

                        // 座標計算でゴミが出るため、何もしなくても計算が発生するこのタイミングで修正する
                        canvas.Width = data.Width;
                        canvas.Height = data.Height;
                    }
                }
            }
        }

        /// <summary>
        /// トリミングドラッグイベント処理
        /// </summary>
        /// <param name="sender">イベント送信者</param>
        /// <param name="e">イベントデータ</param>
        protected override void AssociatedObject_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (sender is Thumb)
            {
                Thumb resize = (Thumb)sender;
                UIElement adorned = TrimmingAdorner.GetAdornedElementFromTemplateChild(resize);
                if (adorned is TrimmingCanvas)
                {
                    TrimmingCanvas canvas = (TrimmingCanvas)adorned;
                    if (canvas.DataContext is ImageInfo)
                    {
                        ImageInfo data = (ImageInfo)canvas.DataContext;
                        // Both flags start true and are cleared for thumbs that do not move the
                        // left or top edge, telling SetTrimmingCanvasProperties which edges to
                        // recompute.
                        bool isChangedLeft = true;
                        bool isChangedTop = true;

                        double currentDispWidth;
                        // Left-side thumbs widen the frame as the pointer moves left, e.g. width
                        // 200 with HorizontalChange -10 gives 210 before rounding; right-side
                        // thumbs add the change; top and bottom thumbs keep the current width.
                        if (resize.Name.Equals("TrimmingThumb_LT") ||
                            resize.Name.Equals("TrimmingThumb_LB") ||
                            resize.Name.Equals("TrimmingThumb_Left"))
                        {
                            // 左移動はマイナス
                            currentDispWidth = this.RoundResizeHandlerMarginSize(canvas.Width - e.HorizontalChange);
                        }
                        else if (resize.Name.Equals("TrimmingThumb_RT") ||
                                 resize.Name.Equals("TrimmingThumb_RB") ||
                                 resize.Name.Equals("TrimmingThumb_Right"))
                        {
                            // 右移動はプラス
                            currentDispWidth = this.RoundResizeHandlerMarginSize(canvas.Width + e.HorizontalChange);
                            isChangedLeft = false;
                        }
                        else
                        {
                            currentDispWidth = this.RoundResizeHandlerMarginSize(canvas.Width);
                            isChangedLeft = false;
                        }

                        double currentDispHeight;
                        // Same scheme vertically: top thumbs subtract VerticalChange and keep
                        // isChangedTop, bottom thumbs add it, and side thumbs keep the height.
                        if (resize.Name.Equals("TrimmingThumb_LT") ||
                            resize.Name.Equals("TrimmingThumb_RT") ||
                            resize.Name.Equals("TrimmingThumb_Top"))
                        {
                            // 上移動はマイナス
                            currentDispHeight = this.RoundResizeHandlerMarginSize(canvas.Height - e.VerticalChange);
                        }
                        else if (resize.Name.Equals("TrimmingThumb_LB") ||
                                 resize.Name.Equals("TrimmingThumb_RB") ||
                                 resize.Name.Equals("TrimmingThumb_Bottom"))
                        {
                            currentDispHeight = this.RoundResizeHandlerMarginSize(canvas.Height + e.VerticalChange);
                            isChangedTop = false;
                        }
                        else
                        {
                            currentDispHeight = this.RoundResizeHandlerMarginSize(canvas.Height);
                            isChangedTop = false;
                        }

                        // Both dimensions pass through RoundAllowableSize before the minimum and
                        // ratio checks below.
                        currentDispWidth = this.RoundAllowableSize(currentDispWidth);
                        currentDispHeight = this.RoundAllowableSize(currentDispHeight);

                        // 最小サイズに限界を持っていく
                        if ((currentDispWidth / data.ScaleRate) < EditLimitationDefine.TRIMMING_LENGTH_MIN)
                        {
                            // The minimum is in image units, so it is scaled into display units,
                            // e.g. a minimum of 10 at ScaleRate 0.5 becomes 5.
                            currentDispWidth = (EditLimitationDefine.TRIMMING_LENGTH_MIN * data.ScaleRate);
                        }

                        // 最小サイズに限界を持っていく
                        if ((currentDispHeight / data.ScaleRate) < EditLimitationDefine.TRIMMING_LENGTH_MIN)
                        {
                            currentDispHeight = (EditLimitationDefine.TRIMMING_LENGTH_MIN * data.ScaleRate);
                        }

                        // Over the limit means height exceeds width times heightPerWidthLimit; the
                        // tooltip warns, and the size is then pulled back onto the limit ratio.
                        if (this.IsOverPrinterLimit(currentDispWidth, currentDispHeight))
                        {
                            if (resize.ToolTip == null)
                            {
                                resize.ToolTip = new ToolTip();
                            }

                            ((ToolTip)resize.ToolTip).Content = Resources.DLGRollPaperMaxLengthOver;
                            ((ToolTip)resize.ToolTip).IsOpen = true;

                            // Changes are measured against the canvas before this step: a
                            // width-only change widens to height / limit, a height-only change
                            // shrinks to width × limit, e.g. limit 5, width 40, height 250 gives
                            // height 200.
                            var changedWidth = currentDispWidth != canvas.Width;
                            var changedHeight = currentDispHeight != canvas.Height;
                            if (changedWidth && changedHeight)
                            {
                                // 幅も高さも変更している場合は高さ優先で計算する
                                currentDispHeight = RoundResizeHandlerMarginSize(canvas.Height);
                                // E.g. a current canvas height of 200 at limit 5 yields width 40.
                                currentDispWidth = currentDispHeight / this.heightPerWidthLimit;
                            }
                            else if (changedWidth)
                            {
                                currentDispWidth = currentDispHeight / this.heightPerWidthLimit;
                            }
                            else if (changedHeight)
                            {
                                currentDispHeight = currentDispWidth * this.heightPerWidthLimit;
                            }
                        }
                        else if (resize.ToolTip is ToolTip)
                        {
                            ((ToolTip)resize.ToolTip).IsOpen = false;
                        }

                        this.SetTrimmingCanvasProperties(canvas, currentDispWidth, currentDispHeight, isChangedLeft, isChangedTop);
                        // Marking the event handled keeps later DragDelta handlers from acting on
                        // this same step.
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// 選択部分のプロパティをセットする
        /// </summary>
        /// <param name="adored">装飾部分</param>
        /// <param name="width">表示幅</param>
        /// <param name="height">表示高さ</param>
        /// <param name="isChangeLeft">左辺を変更するか</param>
        /// <param name="isChangeTop">上辺を変更するか</param>
        protected override void SetTrimmingCanvasProperties(TrimmingCanvas adored, double width, double height, bool isChangeLeft, bool isChangeTop)
        {
            // The size is set first because the new left and top below are computed from
            // adored.Width and adored.Height.
            adored.Width = width;
            adored.Height = height;

            // Positions come from the press-time state, not the previous step, so the right edge
            // stays where it was at press: left 100, width 200 resized to 250 gives left 50, right
            // still 300.
            if (isChangeLeft)
            {
                // 変更前から変更後の差分を追加(削除)する
                adored.ScaleCanvasLeft = oldTopLeftPoint.X + oldSize.Width - adored.Width;
            }

            if (isChangeTop)
            {
                // Likewise, the bottom edge stays at its press-time position while a top thumb is
                // dragged.
                adored.ScaleCanvasTop = oldTopLeftPoint.Y + oldSize.Height - adored.Height;
            }
        }

        /// <summary>
        /// 印刷リミットを超えているか
        /// </summary>
        /// <param name="width">表示幅</param>
        /// <param name="height">表示高さ</param>
        /// <returns>超えている場合true</returns>
        private bool IsOverPrinterLimit(double width, double height)
        {
            // Only a strictly greater height counts as over, e.g. limit 5 and width 40 allow
            // height 200 but not 201.
            return (width * heightPerWidthLimit) < height;
        }
    }
}
