/*
 * Covers the element it is attached to with a MaskAdorner once the element has loaded, and
 * redraws the mask with the current Opacity whenever UpdateMask is called or the element resizes.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Interactivity;
using EasyLayoutPrint.Views.Adorners;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// マスクのBehavior
    /// </summary>
    public class MaskBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// マスクの不透明度プロパティ
        /// </summary>
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register(
            nameof(Opacity),
            typeof(double),
            typeof(MaskBehavior),
            new PropertyMetadata(1.0));

        private MaskAdorner maskAdorner;

        /// <summary>
        /// マスクの不透明度
        /// </summary>
        public double Opacity
        {
            get { return (double)GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Loaded += this.OnLoaded;
            this.AssociatedObject.SizeChanged += this.OnSizeChanged;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.Loaded -= this.OnLoaded;
            this.AssociatedObject.SizeChanged -= this.OnSizeChanged;
            base.OnDetaching();
        }

        /// <summary>
        /// マスクを現在の不透明度で描画し直す
        /// </summary>
        protected void UpdateMask()
        {
            this.maskAdorner?.UpdateMask(this.AssociatedObject, this.Opacity);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.maskAdorner == null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this.AssociatedObject);
                if (layer == null) return;
                this.maskAdorner = new MaskAdorner(this.AssociatedObject);
                this.UpdateMask();
                layer.Add(this.maskAdorner);
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateMask();
        }
    }
}
