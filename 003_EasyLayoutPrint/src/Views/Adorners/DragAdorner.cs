/*
 * Draws a translucent ghost of an element that follows the pointer during a drag. The constructor
 * paints the element through a VisualBrush onto a rectangle of the ghost size and records where
 * the grab point falls inside the ghost. The caller turns a pointer position into the ghost's
 * top-left with CalcLeftOffset and CalcTopOffset, stores it with SetLeftOffset and SetTopOffset,
 * then calls UpdateAdornerLayout. GetDesiredTransform applies that offset as a translation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
namespace EasyLayoutPrint.Views.Adorners
{
    /// <summary>
    /// Dragドラッグ中に表示させる対象図形
    /// </summary>
    internal class DragAdorner : Adorner
    {
        /// <summary>
        /// The single visual child, which is the brush-filled rectangle set by the constructor that
        /// takes an element.
        /// </summary>
        private UIElement child;
        /// <summary>
        /// ゴースト表示上のドラッグ位置（X）
        /// </summary>
        private double xCenter;
        /// <summary>
        /// ゴースト表示上のドラッグ位置（Y）
        /// </summary>
        private double yCenter;
        /// <summary>
        /// The ghost's translation in layer coordinates, applied in GetDesiredTransform. Both stay
        /// zero until set.
        /// </summary>
        private double leftOffset;
        private double topOffset;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner"></param>
        public DragAdorner(UIElement owner) : base(owner)
        {

        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="adornerElement"></param>
        /// <param name="opacity"></param>
        /// <param name="ghostSize"></param>
        /// <param name="dragPos"></param>
        /// <param name="isViewRotate"></param>
        public DragAdorner(UIElement owner, FrameworkElement adornerElement, double opacity, Point dragPos, Size ghostSize, bool isViewRotate) : base(owner)
        {
            // A VisualBrush keeps painting the live element rather than a snapshot, so the ghost
            // shows the element's current look.
            VisualBrush brush = new VisualBrush(adornerElement);
            brush.Opacity = opacity;

            // Scales the grab point from element units to ghost units. Example: element 200 wide,
            // ghost 100 wide, grabbed at x=50, so xCenter = 50 × 0.5 = 25.
            xCenter = dragPos.X * (ghostSize.Width / adornerElement.Width);
            yCenter = dragPos.Y * (ghostSize.Height / adornerElement.Height);
            var rect = new Rectangle();
            // In a rotated view the axes swap: X comes from the grab Y and the ghost height, and
            // the sign of Y flips. Example: grab (10,40), ghost 100x60, element 200x120 gives
            // xCenter 40 × 60/200 = 12 and yCenter −(10 × 100/120) ≈ −8.33.
            if (isViewRotate)
            {
                // 回転ビュー表示時の位置、サイズ調整
                xCenter = dragPos.Y * (ghostSize.Height / adornerElement.Width);
                yCenter = dragPos.X * (ghostSize.Width / adornerElement.Height);
                yCenter *= -1.0;

                // The rectangle's width and height are swapped as well, so the ghost lies along
                // the rotated axes.
                rect.Height = ghostSize.Width;
                rect.Width = ghostSize.Height;
            }
            else
            {
                rect.Width = ghostSize.Width;
                rect.Height = ghostSize.Height;
            }
            rect.Fill = brush;

            child = rect;
            this.AddVisualChild(child);
        }

        /// <summary>
        /// X配置オフセット情報を取得する
        /// </summary>
        public double LeftOffset
        {
            get { return this.leftOffset; }
        }
        /// <summary>
        /// Y配置オフセット情報を取得する
        /// </summary>
        public double TopOffset
        {
            get { return this.topOffset; }
        }
        /// <summary>
        /// 追加ビジュアルの個数を取得する
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <summary>
        /// 指定座標に表示するためのY位置オフセットを計算する
        /// </summary>
        /// <param name="yPos"></param>
        /// <returns></returns>
        public double CalcTopOffset(double yPos)
        {
            // Subtracting the grab point keeps it under the pointer. Example: pointer y=300 with
            // yCenter 25 gives a top offset of 275.
            return yPos - yCenter;
        }
        /// <summary>
        /// 指定座標に表示するためのX位置オフセットを計算する
        /// </summary>
        /// <param name="xPos"></param>
        /// <returns></returns>
        public double CalcLeftOffset(double xPos)
        {
            return xPos - xCenter;
        }
        /// <summary>
        /// Y位置オフセット情報をセットする
        /// </summary>
        /// <param name="yOffset"></param>
        public void SetTopOffset(double yOffset)
        {
            this.topOffset = yOffset;
        }
        /// <summary>
        /// X位置オフセット情報をセットする
        /// </summary>
        /// <param name="xOffset"></param>
        public void SetLeftOffset(double xOffset)
        {
            this.leftOffset = xOffset;
        }

        /// <summary>
        /// 変形行列を取得する
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup group = new GeneralTransformGroup();
            group.Children.Add(base.GetDesiredTransform(transform));
            // Added after the base transform, so the offset is applied in adorner-layer
            // coordinates on top of the element's own position.
            group.Children.Add(new TranslateTransform(this.leftOffset, this.topOffset));

            return group;
        }
        /// <summary>
        /// 追加ビジュアルを取得する
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        protected override Visual GetVisualChild(int index)
        {
            return this.child;
        }
        /// <summary>
        /// アドーンする対象の範囲を測定する
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size finalSize)
        {
            // The ghost is measured and arranged at its own desired size at the origin; only the
            // transform moves it.
            child.Measure(finalSize);
            return child.DesiredSize;
        }
        /// <summary>
        /// アドーン対象を配置する
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            child.Arrange(new Rect(child.DesiredSize));
            return finalSize;
        }

        /// <summary>
        /// 表示の更新を行う
        /// </summary>
        public void UpdateAdornerLayout()
        {
            // Asks the layer to re-query the desired transforms, so the new offsets appear. Before
            // the adorner is in a layer, Parent is not an AdornerLayer and nothing happens.
            var parent = this.Parent as AdornerLayer;
            if(parent != null)
            {
                parent.Update(AdornedElement);
            }
        }
    }
}
