/*
 * Lays the trimming handle control over a TrimmingCanvas, sized to the canvas's Width and Height.
 * TrimmingCanvas builds it from its handle template and adds or removes it on the adorner layer;
 * the handle thumbs find the canvas they crop through GetAdornedElementFromTemplateChild.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace EasyLayoutPrint.Views.Adorners
{
    /// <summary>
    /// トリミング用ハンドルを表示するAdorner
    /// </summary>
    public class TrimmingAdorner : Adorner
    {
        private Control content;

        public TrimmingAdorner(UIElement adornedElement, Control trimmingHandle)
            : base(adornedElement)
        {
            this.content = trimmingHandle;
            this.AddVisualChild(trimmingHandle);
            this.AddLogicalChild(trimmingHandle);
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <summary>
        /// ハンドルのテンプレート内の要素から、トリミング対象の要素を取得する
        /// </summary>
        /// <param name="contained">テンプレート内の要素</param>
        /// <returns>トリミング対象の要素（見つからない場合はnull）</returns>
        public static UIElement GetAdornedElementFromTemplateChild(FrameworkElement contained)
        {
            var handle = contained.TemplatedParent as FrameworkElement;
            var ad = handle?.Parent as TrimmingAdorner;
            return ad?.AdornedElement;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The canvas is collapsed while no handle is pressed, so its DesiredSize is 0x0.
            var canvas = (FrameworkElement)this.AdornedElement;
            return new Size(canvas.Width, canvas.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            this.content.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return this.content;
        }
    }
}
