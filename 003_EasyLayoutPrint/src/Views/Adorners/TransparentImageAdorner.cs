/*
 * Overlays an element with a template-built control and cuts a see-through hole in it. Setting the
 * attached Template property creates the adorner, adds it now or on Loaded, and replaces any
 * earlier TransparentImageAdorner on the element. DoClip clips the content to the element's
 * rectangle minus the rectangle of a target element. The target then shows through the hole and,
 * because a clip also limits hit testing, still receives mouse input there.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
namespace EasyLayoutPrint.Views.Adorners
{
    /// <summary>
    ///  透過領域の装飾情報
    /// </summary>
    public class TransparentImageAdorner : Adorner
    {
        /// <summary>
        /// An attached property; each change builds a new adorner that displaces the previous one
        /// on the element.
        /// </summary>
        public static readonly DependencyProperty TemplateProperty = DependencyProperty.RegisterAttached(
            "Template",
            typeof(ControlTemplate),
            typeof(TransparentImageAdorner),
            new FrameworkPropertyMetadata(null, OnTemplateChanged));
        /// <summary>
        /// The template-built control that is clipped. It is the single visual and logical child.
        /// </summary>
        private FrameworkElement content;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="adornedElement"></param>
        /// <param name="handle"></param>
        public TransparentImageAdorner(UIElement adornedElement, Control handle)
            : base(adornedElement)
        {
            this.content = handle;
            this.AddVisualChild(handle);
            this.AddLogicalChild(handle);
            this.InvalidateVisual();
        }
        /// <summary>
        /// 子ビジュアル要素の個数を取得する
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <summary>
        /// ドラッグ対象の除外情報を反映する
        /// </summary>
        /// <param name="target"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void DoClip(FrameworkElement target, double? width = null, double? height = null)
        {
            // With no target or no adorned element, the current clip is left unchanged.
            if (target == null || AdornedElement == null)
            {
                return;
            }

            // The target's top-left in the adorned element's coordinates, so both rectangles share
            // one space.
            Point targetPos = target.TranslatePoint(new Point(), this.AdornedElement);
            Size targetSize = new Size(target.ActualWidth, target.ActualHeight);

            RectangleGeometry targetGeometry = new RectangleGeometry(new Rect(targetPos, targetSize));

            // Missing sizes default to the adorned element's desired size. Example: element
            // 400x300 with a 100x50 target at (20,10) clips to the 400x300 area minus the
            // rectangle (20,10,100,50).
            if (!width.HasValue)
            {
                width = this.AdornedElement.DesiredSize.Width;
            }
            if (!height.HasValue)
            {
                height = this.AdornedElement.DesiredSize.Height;
            }
            RectangleGeometry geometry = new RectangleGeometry(new Rect(0.0, 0.0, width.Value, height.Value));

            CombinedGeometry combinedGeometry = new CombinedGeometry();
            combinedGeometry.Geometry1 = geometry;
            combinedGeometry.Geometry2 = targetGeometry;
            // Exclude keeps Geometry1 minus Geometry2, so only the target's area becomes a hole.
            combinedGeometry.GeometryCombineMode = GeometryCombineMode.Exclude;

            // Replaces any earlier clip, so DoClip must be called again after the target moves or
            // resizes.
            this.content.Clip = combinedGeometry;
        }

        /// <summary>
        /// 子ビジュアルを作成する
        /// </summary>
        /// <param name="constraint"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // Sized to the element's desired size, so the overlay covers the whole element.
            return AdornedElement.DesiredSize;
        }
        /// <summary>
        /// 子ビジュアルを配置する
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Arranged at the element's origin, which is also where the clip geometry's rectangles
            // are measured from.
            this.content.Arrange(new Rect(this.AdornedElement.DesiredSize));
            return AdornedElement.DesiredSize;
        }
        /// <summary>
        /// 子ビジュアルを取得する
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        protected override Visual GetVisualChild(int index)
        {
            return this.content;
        }

        /// <summary>
        /// テンプレートを変更する
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement)
            {
                var me = (FrameworkElement)d;
                // The handle is built below from the new template and assigned to content.
                var adorner = new TransparentImageAdorner(me, null);

                // An element that is not yet initialized may have no adorner layer, so adding
                // waits for Loaded. Each later Loaded adds it again until a newer template has
                // replaced it; the handler then removes itself.
                if (me.IsInitialized)
                {
                    adorner.AddToAdornerLayer();
                }
                else
                {
                    RoutedEventHandler onLoaded = null;
                    onLoaded = (s, ea) =>
                    {
                        if (me.GetValue(TemplateProperty) != e.NewValue)
                        {
                            me.Loaded -= onLoaded;
                            return;
                        }
                        adorner.AddToAdornerLayer();
                    };
                    me.Loaded += onLoaded;
                }

                var newTemplate = e.NewValue as ControlTemplate;
                // A plain Control whose whole look comes from the attached template.
                Control newHandle = new Control() { Template = newTemplate };
                adorner.content = newHandle;
                adorner.AddVisualChild(newHandle);
                adorner.AddLogicalChild(newHandle);
                adorner.InvalidateVisual();
            }
        }

        /// <summary>
        /// 表示情報を登録する
        /// </summary>
        private void AddToAdornerLayer()
        {
            var layer = AdornerLayer.GetAdornerLayer(this.AdornedElement);

            // Top層にマーカーを表示しなければならないので、
            // XAMLレベルで最低1つのAdornerDecoratorが
            // 配置されている必要がある
            if (layer == null)
            {
                throw new System.InvalidOperationException("XAML tree must have at lest one AdornerDecorator.");
            }

            // Null when the element carries no adorners yet.
            var elements = layer.GetAdorners(this.AdornedElement);

            if (elements != null)
            {
                foreach (var elm in elements)
                {
                    if (elm is TransparentImageAdorner)
                    {
                        // Removing earlier instances, this one included if already present, keeps
                        // one overlay per element.
                        layer.Remove(elm);
                    }
                }
            }

            layer.Add(this);
        }
    }
}
