/*
 * Lays a resize-handle control over an element, sized to the element's desired size. It is used in
 * two ways: build the adorner with a handle and call AddToLayer, or set the attached Template
 * property in XAML. The attached property's callback wraps a Control with that template and adds
 * the adorner now or on Loaded. Adding first removes any other ResizeAdorner on the same element,
 * so each element has at most one. Template parts use GetAdornedElementFromTemplateChild to find
 * the element they resize.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
namespace EasyLayoutPrint.Views.Adorners
{
    /// <summary>
    /// サイズ調整対象の四角形や丸形の情報を装飾情報として管理する
    /// </summary>
    public class ResizeAdorner : Adorner
    {
        /// <summary>
        /// An attached property, so it can be set on any element. Every change builds a new
        /// adorner, which replaces the previous one in the layer.
        /// </summary>
        public static readonly DependencyProperty TemplateProperty = DependencyProperty.RegisterAttached(
            "Template",
            typeof(ControlTemplate),
            typeof(ResizeAdorner),
            new FrameworkPropertyMetadata(null, OnTemplateChanged));
        /// <summary>
        /// The handle control, which is the single visual and logical child.
        /// </summary>
        private FrameworkElement content;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="adornedElement"></param>
        /// <param name="resizeHandle"></param>
        public ResizeAdorner(UIElement adornedElement, Control resizeHandle)
            :base(adornedElement)
        {
            this.content = resizeHandle;
            // Registering the handle as both visual and logical child lets it render and be
            // hit-tested. It also lets it find resources and its template through the adorner.
            this.AddVisualChild(resizeHandle);
            this.AddLogicalChild(resizeHandle);
            this.InvalidateVisual();
        }
        /// <summary>
        /// 子ビジュアル情報を取得する
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <summary>
        /// 対象の要素を取得する
        /// </summary>
        /// <param name="contained"></param>
        /// <returns></returns>
        public static UIElement GetAdornedElementFromTemplateChild(FrameworkElement contained)
        {
            UIElement element = null;
            // Walks from a part inside the handle template to the Control it templates, then to
            // that control's logical parent. Only a control of exactly type Control whose parent
            // is a ResizeAdorner matches; everything else returns null.
            if (contained.TemplatedParent is FrameworkElement)
            {
                var fe = (FrameworkElement)contained.TemplatedParent;
                if (fe != null && fe.GetType() == typeof(Control))
                {
                    var ad = fe.Parent as ResizeAdorner;
                    if (ad != null)
                    {
                        element = ad.AdornedElement;
                    }
                }
            }

            return element;
        }
        /// <summary>
        /// 任意オブジェクトの表示テンプレートを取得する
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static ControlTemplate GetTemplate(DependencyObject obj)
        {
            return (ControlTemplate)obj.GetValue(ResizeAdorner.TemplateProperty);
        }
        /// <summary>
        /// 任意オブジェクトの表示テンプレートを設定する
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetTemplate(DependencyObject obj, ControlTemplate value)
        {
            obj.SetValue(ResizeAdorner.TemplateProperty, value);
        }

        /// <summary>
        /// 表示情報を登録する
        /// </summary>
        public void AddToLayer()
        {
            this.AddToAdornerLayer();
        }
        /// <summary>
        /// 子ビジュアルを追加する
        /// </summary>
        /// <param name="me"></param>
        /// <param name="ctrl"></param>
        public void Add(ResizeAdorner me, Visual ctrl)
        {
            // Attaches ctrl as a child of the passed adorner me, not of this instance.
            me.AddVisualChild(ctrl);
            me.AddLogicalChild(ctrl);
        }

        /// <summary>
        /// 子ビジュアルを作成する
        /// </summary>
        /// <param name="constraint"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // The adorner's size always follows the element's desired size, whatever the
            // constraint.
            return AdornedElement.DesiredSize;
        }
        /// <summary>
        /// 子ビジュアルを配置する
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The handle is placed at the element's origin and covers its full desired size.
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
            if(d is FrameworkElement)
            {
                var me = (FrameworkElement)d;
                // The handle is built further down from the new template and assigned to content.
                ResizeAdorner ra = new ResizeAdorner(me, null);

                // An element that is not yet initialized may have no adorner layer, so adding
                // waits for its Loaded event. Each later Loaded adds it again until a newer
                // template has replaced it; the handler then removes itself.
                if (me.IsInitialized)
                {
                    ra.AddToAdornerLayer();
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
                        ra.AddToAdornerLayer();
                    };
                    me.Loaded += onLoaded;
                }

                var newTemplate = e.NewValue as ControlTemplate;
                // A plain Control carrying the template. Its exact type is what
                // GetAdornedElementFromTemplateChild checks.
                Control newHandle = new Control() { Template = newTemplate };
                ra.content = newHandle;
                ra.AddVisualChild(newHandle);
                ra.AddLogicalChild(newHandle);
                ra.InvalidateVisual();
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
                throw new InvalidOperationException("XAML tree must have at lest one AdornerDecorator.");
            }

            // GetAdorners returns null when the element has no adorners yet.
            var elements = layer.GetAdorners(this.AdornedElement);

            if (elements != null)
            {
                foreach (var elm in elements)
                {
                    if(elm is ResizeAdorner) 
                    {
                        // Also removes this same instance if it is already present, so calling
                        // AddToLayer twice leaves a single copy.
                        layer.Remove(elm);
                    }
                }
            }

            layer.Add(this);
        }
    }
}
