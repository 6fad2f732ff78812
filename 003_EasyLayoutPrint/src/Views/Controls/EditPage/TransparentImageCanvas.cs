/*
 * Keeps a transparent photo overlay canvas sized to its target frame and shows a handle adorner
 * while the watched list item is selected. Changes to target size, target position, crop mode and
 * crop drag all lead into DoClip. DoClip updates Width and Height, then queues one clip on the
 * adorner at Loaded dispatcher priority, choosing the normal or crop clip target when the queued
 * action runs. Selection adds the adorner and makes the canvas visible; unselection removes it and
 * collapses the canvas, which stops DoClip from doing anything. The adorner is built once, in the
 * first Loaded that finds the handle template, the decorating visual and the list item all set.
 */
using Elp.Util;
using EasyLayoutPrint.Views.Adorners;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace EasyLayoutPrint.Views.Controls.EditPage
{
    /// <summary>
    /// 透明画像Canvasコントロールです。
    /// </summary>
    public class TransparentImageCanvas : Canvas
    {
        #region 動かすもの

        /// <summary>
        /// 装飾を付与するコントロールのWidthプロパティ
        /// </summary>
        public static readonly DependencyProperty TargetWidthProperty =
            DependencyProperty.Register(
                nameof(TargetWidth),
                typeof(double),
                typeof(TransparentImageCanvas),
                new PropertyMetadata(default(double), OnTargetWidthChanged));
        /// <summary>
        /// A change calls DoClip with only the width, passing null for the height so the height is
        /// left as it is.
        /// </summary>
        public double TargetWidth
        {
            get { return (double)GetValue(TargetWidthProperty); }
            set { SetValue(TargetWidthProperty, value); }
        }

        /// <summary>
        /// 装飾を付与するコントロールのHeightプロパティ
        /// </summary>
        public static readonly DependencyProperty TargetHeightProperty =
            DependencyProperty.Register(
                nameof(TargetHeight),
                typeof(double),
                typeof(TransparentImageCanvas),
                new PropertyMetadata(default(double), OnTargetHeightChanged));
        /// <summary>
        /// A change calls DoClip with only the height, passing null for the width so the width is
        /// left as it is.
        /// </summary>
        public double TargetHeight
        {
            get { return (double)GetValue(TargetHeightProperty); }
            set { SetValue(TargetHeightProperty, value); }
        }

        /// <summary>
        /// 装飾を付与するコントロールのMarginプロパティ
        /// </summary>
        public static readonly DependencyProperty TargetLeftProperty =
            DependencyProperty.Register(
                nameof(TargetLeft),
                typeof(double),
                typeof(TransparentImageCanvas),
                new PropertyMetadata(default(double), OnTargetPointsChanged));
        /// <summary>
        /// Left and Top share one callback that forces a clip with both target sizes, because a
        /// pure move leaves Width and Height unchanged and would otherwise not count as an update.
        /// </summary>
        public double TargetLeft
        {
            get { return (double)GetValue(TargetLeftProperty); }
            set { SetValue(TargetLeftProperty, value); }
        }

        /// <summary>
        /// 装飾を付与するコントロールのMarginプロパティ
        /// </summary>
        public static readonly DependencyProperty TargetTopProperty =
            DependencyProperty.Register(
                nameof(TargetTop),
                typeof(double),
                typeof(TransparentImageCanvas),
                new PropertyMetadata(default(double), OnTargetPointsChanged));
        public double TargetTop
        {
            get { return (double)GetValue(TargetTopProperty); }
            set { SetValue(TargetTopProperty, value); }
        }

        #endregion

        /// <summary>
        /// 画像操作用のハンドルのテンプレート
        /// </summary>
        public static readonly DependencyProperty ImageHandleTemplateProperty =
            DependencyProperty.Register(
                nameof(ImageHandleTemplate),
                typeof(ControlTemplate),
                typeof(TransparentImageCanvas),
                new PropertyMetadata(null));
        /// <summary>
        /// Read only in OnLoaded; a later change does not rebuild the handle control already given
        /// to the adorner.
        /// </summary>
        public ControlTemplate ImageHandleTemplate
        {
            get { return (ControlTemplate)GetValue(ImageHandleTemplateProperty); }
            set { SetValue(ImageHandleTemplateProperty, value); }
        }

        /// <summary>
        /// 観察するListBoxItemコントロール
        /// </summary>
        public static readonly DependencyProperty ObservedListBoxItemProperty =
            DependencyProperty.Register(
                nameof(ObservedListBoxItem),
                typeof(ListBoxItem),
                typeof(TransparentImageCanvas),
                new PropertyMetadata(null));
        /// <summary>
        /// Its Selected and Unselected events drive AddAdorner and RemoveAdorner; it must be set
        /// before Loaded, since that is the only place the events are subscribed.
        /// </summary>
        public ListBoxItem ObservedListBoxItem
        {
            get { return (ListBoxItem)GetValue(ObservedListBoxItemProperty); }
            set { SetValue(ObservedListBoxItemProperty, value); }
        }

        /// <summary>
        /// アドーナーを付与するFrameworkElement
        /// </summary>
        public static readonly DependencyProperty DecoratingVisualProperty =
            DependencyProperty.Register(
                nameof(DecoratingVisual),
                typeof(FrameworkElement),
                typeof(TransparentImageCanvas),
                new PropertyMetadata(null));
        /// <summary>
        /// The element whose AdornerLayer receives the handle adorner; AddAdorner and RemoveAdorner
        /// do nothing while it is null.
        /// </summary>
        public FrameworkElement DecoratingVisual
        {
            get { return (FrameworkElement)GetValue(DecoratingVisualProperty); }
            set { SetValue(DecoratingVisualProperty, value); }
        }

        /// <summary>
        /// クリッピングの対象
        /// </summary>
        public static readonly DependencyProperty ClippingTargetProperty =
            DependencyProperty.Register(
                nameof(ClippingTarget),
                typeof(FrameworkElement),
                typeof(TransparentImageCanvas),
                new PropertyMetadata(null));
        /// <summary>
        /// Passed to the adorner's clip whenever crop mode is off, and always used by the immediate
        /// clip in AddAdorner.
        /// </summary>
        public FrameworkElement ClippingTarget
        {
            get
            {
                return (FrameworkElement)GetValue(ClippingTargetProperty);
            }
            set
            {
                SetValue(ClippingTargetProperty, value);
            }
        }

        /// <summary>
        /// リサイズ時のクリッピングの対象
        /// </summary>
        public static readonly DependencyProperty ClippingTargetForTrimmingProperty =
            DependencyProperty.Register(
                nameof(ClippingTargetForTrimming),
                typeof(FrameworkElement),
                typeof(TransparentImageCanvas),
                new PropertyMetadata(null));
        /// <summary>
        /// Used instead of ClippingTarget by the deferred clip when crop mode is on at the moment
        /// the queued action runs.
        /// </summary>
        public FrameworkElement ClippingTargetForTrimming
        {
            get
            {
                return (FrameworkElement)GetValue(ClippingTargetForTrimmingProperty);
            }
            set
            {
                SetValue(ClippingTargetForTrimmingProperty, value);
            }
        }

        /// <summary>
        /// リサイズ処理中であるかどうか
        /// </summary>
        public static readonly DependencyProperty IsResizeProcessingProperty =
            DependencyProperty.Register(
                nameof(IsResizeProcessing),
                typeof(bool),
                typeof(TransparentImageCanvas),
                new PropertyMetadata(false));
        public bool IsResizeProcessing
        {
            get
            {
                return (bool)GetValue(IsResizeProcessingProperty);
            }
            set
            {
                SetValue(IsResizeProcessingProperty, value);
            }
        }

        /// <summary>
        /// トリミングモードの判定
        /// </summary>
        public static readonly DependencyProperty IsTrimmingModeProperty =
            DependencyProperty.Register(
                nameof(IsTrimmingMode),
                typeof(bool),
                typeof(TransparentImageCanvas),
                new PropertyMetadata(false, OnIsTrimmingModeChanged));
        public bool IsTrimmingMode
        {
            get
            {
                return (bool)GetValue(IsTrimmingModeProperty);
            }
            set
            {
                SetValue(IsTrimmingModeProperty, value);
            }
        }

        /// <summary>
        /// トリミングカーソルが動いているかどうか
        /// </summary>
        public static readonly DependencyProperty IsMovingTrimmingCursolProperty =
            DependencyProperty.Register(
                nameof(IsMovingTrimmingCursol),
                typeof(bool),
                typeof(TransparentImageCanvas),
                new PropertyMetadata(false, OnIsMovingTrimmingCursolChanged));
        /// <summary>
        /// Only the change back to false, when the crop drag ends, triggers a forced clip.
        /// </summary>
        public bool IsMovingTrimmingCursol
        {
            get
            {
                return (bool)GetValue(IsMovingTrimmingCursolProperty);
            }
            set
            {
                SetValue(IsMovingTrimmingCursolProperty, value);
            }
        }

        /// <summary>
        /// Null until OnLoaded succeeds and again after OnUnloaded; every adorner call checks for
        /// null.
        /// </summary>
        private TransparentImageAdorner imageAdorner = null;

        /// <summary>
        /// Crop mode as last recorded by DoClip or UpdateStatus, so a mode switch since then counts
        /// as a reason to re-clip.
        /// </summary>
        private bool isTrimming = false;

        /// <summary>
        /// True from queuing a clip until it has run, so requests arriving in between still resize
        /// the canvas but queue no second clip.
        /// </summary>
        private bool isClipExecuting = false;
        
        public TransparentImageCanvas()
        {
            // Setup is deferred to Loaded, where OnLoaded reads the template, decorating visual
            // and list item.
            this.Loaded += this.OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // If any of the three is missing, this handler stays subscribed, so a later Loaded
            // retries the setup.
            if (this.ImageHandleTemplate == null || this.DecoratingVisual == null || this.ObservedListBoxItem == null)
            {
                return;
            }

            Control imageHandle = new Control { Template = this.ImageHandleTemplate };
            // The adorner gets the canvas's current DataContext as a local value; a later
            // DataContext change on the canvas is not copied to it.
            this.imageAdorner = new TransparentImageAdorner(this, imageHandle) { DataContext = this.DataContext };

            this.ObservedListBoxItem.Selected += this.OnSelectedObservedListBoxItem;
            this.ObservedListBoxItem.Unselected += this.OnUnselectedObservedListBoxItem;

            // An item selected before load raises no Selected event, so the adorner is attached
            // here instead.
            if (this.ObservedListBoxItem.IsSelected)
            {
                this.AddAdorner();
            }

            // Unhooking makes the setup run once per load, so the selection handlers are not
            // subscribed twice.
            this.Loaded -= this.OnLoaded;
            this.Unloaded += this.OnUnloaded;
        }

        /// <summary>
        /// Brings the canvas size in line with the given targets, where null means leave that side
        /// alone. If anything changed or isForceUpdate is set, it queues a clip on the adorner.
        /// Outside crop mode the size follows the target both ways. In crop mode a side is replaced
        /// only when SafeMoreThan holds for the target against the current size. Example outside
        /// crop mode: Width 200 and target 180 give Width 180 and a queued clip. In crop mode the
        /// same call keeps 200 and queues nothing unless forced.
        /// </summary>
        private void DoClip(double? targetWidth, double? targetHeight, bool isForceUpdate = false)
        {
            // A collapsed canvas, meaning the item is not selected, is neither resized nor
            // clipped; AddAdorner resyncs the size on the next selection.
            if (this.Visibility != Visibility.Visible)
            {
                return;
            }

            bool isNeedUpdate = false;

            if (!this.IsTrimmingMode)
            {
                if (targetWidth.HasValue && !this.Width.SafeEquals(targetWidth.Value))
                {
                    this.Width = targetWidth.Value;
                    isNeedUpdate = true;
                }

                if (targetHeight.HasValue && !this.Height.SafeEquals(targetHeight.Value))
                {
                    this.Height = targetHeight.Value;
                    isNeedUpdate = true;
                }
            }
            else
            {
                if (targetWidth.HasValue && targetWidth.Value.SafeMoreThan(this.Width))
                {
                    this.Width = targetWidth.Value;
                    isNeedUpdate = true;
                }

                if (targetHeight.HasValue && targetHeight.Value.SafeMoreThan(this.Height))
                {
                    this.Height = targetHeight.Value;
                    isNeedUpdate = true;
                }
            }

            // A mode switch alone is enough to re-clip, since the clip target differs between the
            // two modes.
            if (this.IsTrimmingMode != this.isTrimming)
            {
                this.isTrimming = this.IsTrimmingMode;
                isNeedUpdate = true;
            }

            // 強制更新の指定があるときは、常に更新
            if (isForceUpdate)
            {
                isNeedUpdate = true;
            }

            // Size changes above stay applied even when this returns because a clip is already
            // queued; that pending clip runs later and sees the new size.
            if (!isNeedUpdate || this.isClipExecuting)
            {
                return;
            }

            this.isClipExecuting = true;

            // 描画イベントの呼出
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Loaded priority runs this after the pending layout and render work, so the
                // adorner clips against the new Width and Height. The mode is read again here, so
                // the target matches the mode when this runs rather than when it was queued.
                if (this != null && !this.IsTrimmingMode)
                {
                    this?.imageAdorner?.DoClip(this?.ClippingTarget);
                }
                else
                {
                    this?.imageAdorner?.DoClip(this?.ClippingTargetForTrimming);
                }

                // Cleared inside the queued action, so the next size or mode change can queue a
                // fresh clip.
                this.isClipExecuting = false;

            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        /// <summary>
        /// Performs the same size sync as DoClip outside crop mode, plus the same mode bookkeeping,
        /// but it ignores visibility and queues no clip. Recording isTrimming here means the
        /// following DoClip does not treat this mode switch as a change.
        /// </summary>
        private void UpdateStatus(double? targetWidth, double? targetHeight)
        {
            if (targetWidth.HasValue && !this.Width.SafeEquals(targetWidth.Value))
            {
                this.Width = targetWidth.Value;
            }

            if (targetHeight.HasValue && !this.Height.SafeEquals(targetHeight.Value))
            {
                this.Height = targetHeight.Value;
            }

            if (this.IsTrimmingMode != this.isTrimming)
            {
                this.isTrimming = this.IsTrimmingMode;
            }
        }

        private static void OnTargetWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is TransparentImageCanvas))
            {
                return;
            }

            var canvas = (TransparentImageCanvas)obj;
            // ターゲットの指定サイズに更新する
            canvas.DoClip(canvas.TargetWidth, null);
        }

        private static void OnTargetHeightChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is TransparentImageCanvas))
            {
                return;
            }

            var canvas = (TransparentImageCanvas)obj;
            // ターゲットの指定サイズに更新する
            canvas.DoClip(null, canvas.TargetHeight);
        }

        private static void OnIsMovingTrimmingCursolChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is TransparentImageCanvas))
            {
                return;
            }

            var canvas = (TransparentImageCanvas)obj;

            // Starting a crop drag does nothing; only releasing it re-clips, with both target
            // sizes and forced.
            if (canvas.IsMovingTrimmingCursol)
            {
                return;
            }

            // トリミングカーソルを離したときのクリッピング処理変更
            canvas.DoClip(canvas.TargetWidth, canvas.TargetHeight, true);
        }

        private static void OnIsTrimmingModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is TransparentImageCanvas))
            {
                return;
            }

            var canvas = (TransparentImageCanvas)obj;

            // Entering crop mode is left to the next DoClip, which detects it through isTrimming;
            // only leaving it resizes the canvas to the targets at once.
            if (canvas.IsTrimmingMode)
            {
                return;
            }

            // トリミングモードが解除されたときのクリッピング処理変更
            canvas.UpdateStatus(canvas.TargetWidth, canvas.TargetHeight);
        }

        private static void OnTargetPointsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is TransparentImageCanvas))
            {
                return;
            }

            var canvas = (TransparentImageCanvas)obj;
            // ターゲットの指定サイズに更新する
            canvas.DoClip(canvas.TargetWidth, canvas.TargetHeight, true);
        }

        /// <summary>
        /// Clears the adorner reference and unhooks the selection events; Loaded is hooked again,
        /// so a second load rebuilds the adorner.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.imageAdorner = null;

            this.Unloaded -= this.OnUnloaded;
            this.Loaded += this.OnLoaded;

            this.ObservedListBoxItem.Selected -= this.OnSelectedObservedListBoxItem;
            this.ObservedListBoxItem.Unselected -= this.OnUnselectedObservedListBoxItem;
        }

        private void OnSelectedObservedListBoxItem(object sender, RoutedEventArgs e)
        {
            this.AddAdorner();
        }

        private void OnUnselectedObservedListBoxItem(object sender, RoutedEventArgs e)
        {
            this.RemoveAdorner();
        }

        private void AddAdorner()
        {
            // Before OnLoaded has built the adorner, selection changes are ignored.
            if (this.imageAdorner == null || this.DecoratingVisual == null)
            {
                return;
            }

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this.DecoratingVisual);
            layer.Add(this.imageAdorner);

            // Made visible before the size sync so that later DoClip calls are no longer skipped.
            this.Visibility = Visibility.Visible;

            // Only a side that actually changes is passed on, and an unchanged side stays null.
            // Example: Width 150 with TargetWidth 150, and Height 90 with TargetHeight 120, give
            // Height 120 and the call DoClip(ClippingTarget, null, 120). This clip runs at once
            // rather than through the dispatcher.
            double? targetWidth = null;
            double? targetHeight = null;
            // A NaN target is skipped and leaves that side as it is.
            if (!double.IsNaN(this.TargetWidth) && !this.Width.SafeEquals(this.TargetWidth))
            {
                this.Width = this.TargetWidth;
                targetWidth = this.TargetWidth;
            }

            if (!double.IsNaN(this.TargetHeight) && !this.Height.SafeEquals(this.TargetHeight))
            {
                this.Height = this.TargetHeight;
                targetHeight = this.TargetHeight;
            }

            // 挿入時のターゲット更新
            this.imageAdorner.DoClip(this.ClippingTarget, targetWidth, targetHeight);
        }

        private void RemoveAdorner()
        {
            if (this.DecoratingVisual == null || this.imageAdorner == null)
            {
                return;
            }

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this.DecoratingVisual);
            layer.Remove(this.imageAdorner);

            // Collapsing makes DoClip return early until AddAdorner shows the canvas again.
            this.Visibility = Visibility.Collapsed;
        }
    }
}
