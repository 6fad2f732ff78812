/*
 * Opens and closes the element's ToolTip from mouse movement over a separate Parent element,
 * instead of the usual hover delay. Parent must be set before attaching, since OnAttached and
 * OnDetaching subscribe and unsubscribe on it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace EasyLayoutPrint.Views.Behaviors
{
    public class ShowToolTipBehavior : Behavior<UIElement>
    {
        public static readonly DependencyProperty ParentProperty = 
                                 DependencyProperty.Register("Parent", typeof(UIElement), typeof(ShowToolTipBehavior), new PropertyMetadata(null));

        public UIElement Parent
        {
            get { return (UIElement)GetValue(ParentProperty); }
            set { SetValue(ParentProperty, value); }
        }

        protected override void OnAttached()
        {
            this.Parent.MouseMove += this.OnMouseMove;
        }
        protected override void OnDetaching()
        {
            this.Parent.MouseMove -= this.OnMouseMove;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {

            var element = this.AssociatedObject as FrameworkElement;

            // Hidden or non-FrameworkElement targets are ignored, so their tooltip state never
            // changes.
            if (element == null || !element.IsVisible)
            {
                return;
            }

            // Only a ToolTip object set as the ToolTip property is handled; plain text there gives
            // null and nothing happens.
            var toolTip = element.ToolTip as ToolTip;

            if (toolTip != null)
            {
                Point position = e.GetPosition(element);
                // The position is relative to the element, so the bounds start at 0,0; a 100x20
                // element contains (50,10) but not (50,25).
                Rect bounds = new Rect(0, 0, element.ActualWidth, element.ActualHeight);

                if (bounds.Contains(position))
                {
                    if (!toolTip.IsOpen)
                    {
                        toolTip.IsOpen = true;
                    }
                }
                else
                {
                    if (toolTip.IsOpen)
                    {
                        toolTip.IsOpen = false;
                    }
                }
            }
        }
    }
}
