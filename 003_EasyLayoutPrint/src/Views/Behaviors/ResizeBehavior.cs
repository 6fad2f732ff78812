/*
 * Lets the user scale the selected photos by dragging a corner thumb of the resize handles that
 * ResizeCanvas shows over each selected photo. On drag start every registered ResizeContext
 * records its photo's frame and its size relative to the dragged photo. Each DragDelta scales all
 * frames by one factor, taken from the dragged frame and keeping the aspect ratio, and moves a
 * frame's left or top edge when the thumb sits on that side. On release the old and new frames
 * go to ResizeDescription, and the frames return to their bound size and position.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using EasyLayoutPrint.ViewModels.Descriptions;
using EasyLayoutPrint.ViewModels.Descriptions.EventArgs;
using EasyLayoutPrint.Views.Adorners;
using EasyLayoutPrint.Views.Controls.EditPage;
using Elp.Pages;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// リサイズカーソルで選択中の写真の拡縮を行うBehavior
    /// </summary>
    public class ResizeBehavior : Behavior<Thumb>
    {
        /// <summary>
        /// リサイズ要素バインド用依存プロパティ
        /// </summary>
        public static readonly DependencyProperty ResizeDescriptionProperty
            = DependencyProperty.Register("ResizeDescription", typeof(ResizeDescription), typeof(ResizeBehavior),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// リサイズ要素バインドプロパティ
        /// </summary>
        public ResizeDescription ResizeDescription
        {
            get { return (ResizeDescription)GetValue(ResizeDescriptionProperty); }
            set { SetValue(ResizeDescriptionProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DragStarted += AssociatedObject_DragStarted;
            AssociatedObject.DragDelta += AssociatedObject_DragDelta;
            AssociatedObject.DragCompleted += AssociatedObject_DragCompleted;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.DragStarted -= AssociatedObject_DragStarted;
            AssociatedObject.DragDelta -= AssociatedObject_DragDelta;
            AssociatedObject.DragCompleted -= AssociatedObject_DragCompleted;
            base.OnDetaching();
        }

        private void AssociatedObject_DragStarted(object sender, DragStartedEventArgs e)
        {
            ResizeCanvas dragged = ResizeAdorner.GetAdornedElementFromTemplateChild((Thumb)sender) as ResizeCanvas;
            if (dragged == null) return;

            string name = ((Thumb)sender).Name;
            foreach (var mc in dragged.GetMulticastContexts())
            {
                ResizeCanvas target = mc.TargetElement;
                ResizeContext rc = mc.ContextData;
                rc.OrgPoint = new Point(target.ScaleCanvasLeft, target.ScaleCanvasTop);
                rc.OrgSize = new Size(target.ActualWidth, target.ActualHeight);
                rc.StartSize = new Size(dragged.ActualWidth, dragged.ActualHeight);
                // 同じ用紙の他写真までの倍率
                rc.ScaleRoundCoeff = rc.StartSize.Width > 0 ? rc.OrgSize.Width / rc.StartSize.Width : 1.0;
                rc.IsChangeLeft = name.EndsWith("LT") || name.EndsWith("LB");
                rc.IsChangeTop = name.EndsWith("LT") || name.EndsWith("RT");
            }
            dragged.IsMovingResizeCursol = true;
        }

        private void AssociatedObject_DragDelta(object sender, DragDeltaEventArgs e)
        {
            ResizeCanvas dragged = ResizeAdorner.GetAdornedElementFromTemplateChild((Thumb)sender) as ResizeCanvas;
            if (dragged == null) return;

            var contexts = dragged.GetMulticastContexts();
            var own = contexts.Find(mc => mc.TargetElement == dragged);
            if (own == null || own.ContextData.StartSize.Width <= 0 || own.ContextData.StartSize.Height <= 0) return;
            ResizeContext ownContext = own.ContextData;

            // The dragged frame follows the pointer; the larger of the two ratios scales every
            // selected photo, so each keeps its aspect ratio.
            double width = dragged.ActualWidth + (ownContext.IsChangeLeft ? -e.HorizontalChange : e.HorizontalChange);
            double height = dragged.ActualHeight + (ownContext.IsChangeTop ? -e.VerticalChange : e.VerticalChange);
            double scale = Math.Max(width / ownContext.StartSize.Width, height / ownContext.StartSize.Height);
            if (scale <= 0) return;

            foreach (var mc in contexts)
            {
                ResizeCanvas target = mc.TargetElement;
                ResizeContext rc = mc.ContextData;
                double newWidth = rc.OrgSize.Width * scale;
                double newHeight = rc.OrgSize.Height * scale;
                target.SetCurrentValue(FrameworkElement.WidthProperty, newWidth);
                target.SetCurrentValue(FrameworkElement.HeightProperty, newHeight);
                if (rc.IsChangeLeft) target.ScaleCanvasLeft = rc.OrgPoint.X + rc.OrgSize.Width - newWidth;
                if (rc.IsChangeTop) target.ScaleCanvasTop = rc.OrgPoint.Y + rc.OrgSize.Height - newHeight;
            }
        }

        private void AssociatedObject_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            ResizeCanvas dragged = ResizeAdorner.GetAdornedElementFromTemplateChild((Thumb)sender) as ResizeCanvas;
            if (dragged == null) return;
            dragged.IsMovingResizeCursol = false;

            var args = new ResizeEventArgs();
            var contexts = dragged.GetMulticastContexts();
            foreach (var mc in contexts)
            {
                ResizeCanvas target = mc.TargetElement;
                ResizeContext rc = mc.ContextData;
                if (!(target.DataContext is ImageInfo imageInfo)) continue;

                var oldPos = new Point(imageInfo.Left, imageInfo.Top);
                // ScaleCommand adds the new position to the old Left/Top, so it is the frame's offset.
                var newPos = new Point(target.ScaleCanvasLeft - rc.OrgPoint.X, target.ScaleCanvasTop - rc.OrgPoint.Y);
                args.ElementList.Add(new ResizeEventArgsElement(target, oldPos, newPos, rc.OrgSize,
                    new Size(target.Width, target.Height), rc.ImageContainer, rc.ImageCtrl, false));
            }

            // The frames go back to their bound size and place; the model change moves the photos.
            foreach (var mc in contexts)
            {
                ResizeCanvas target = mc.TargetElement;
                target.ScaleCanvasLeft = mc.ContextData.OrgPoint.X;
                target.ScaleCanvasTop = mc.ContextData.OrgPoint.Y;
                target.GetBindingExpression(FrameworkElement.WidthProperty)?.UpdateTarget();
                target.GetBindingExpression(FrameworkElement.HeightProperty)?.UpdateTarget();
            }

            if (args.ElementList.Count > 0)
            {
                this.ResizeDescription?.OnResizing(sender, args);
            }
        }
    }
}
