/*
 * Covers the element it is attached to with a MaskAdorner once the element has loaded, and
 * redraws the mask with the current Opacity whenever UpdateMask is called, the element resizes or
 * its Clip is replaced (MaskGrid sets a new one when the elements it leaves uncovered move).
 */
using System;
using System.ComponentModel;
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

        private static readonly DependencyPropertyDescriptor ClipDescriptor =
            DependencyPropertyDescriptor.FromProperty(UIElement.ClipProperty, typeof(UIElement));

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
            ClipDescriptor.AddValueChanged(this.AssociatedObject, this.OnClipChanged);
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.Loaded -= this.OnLoaded;
            this.AssociatedObject.SizeChanged -= this.OnSizeChanged;
            ClipDescriptor.RemoveValueChanged(this.AssociatedObject, this.OnClipChanged);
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

        private void OnClipChanged(object sender, EventArgs e)
        {
            this.UpdateMask();
        }
    }
}
