/*
 * Covers an element with a translucent rectangle drawn in the adorner layer of the adorned
 * element. UpdateMask builds a new rectangle with the masked visual's actual size and clip,
 * records that visual's top-left relative to the adorned element, and asks the layer to refresh.
 * GetDesiredTransform shifts the rectangle to that recorded point.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
namespace EasyLayoutPrint.Views.Adorners
{
    /// <summary>
    /// 子コンポーネントの領域をマスキングするAdorner情報
    /// </summary>
    public class MaskAdorner : Adorner
    {
        /// <summary>
        /// Top-left of the masked visual in the adorned element's coordinates, captured by
        /// UpdateOffset.
        /// </summary>
        private Point leftTop;

        /// <summary>
        /// Null until UpdateMask is called; each call replaces it with a new rectangle.
        /// </summary>
        private FrameworkElement maskElement;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner"></param>
        public MaskAdorner(UIElement owner) : base(owner)
        {

        }
        /// <summary>
        /// 子ビジュアルの個数を取得する
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <summary>
        /// マスク情報を作成する
        /// </summary>
        /// <param name="maskingVisual"></param>
        public void UpdateMask(FrameworkElement maskingVisual, double opacity = 0.5)
        {
            // The short overload uses a gray brush at 0.5 opacity by default.
            this.UpdateMask(maskingVisual, opacity, Brushes.Gray);
        }
        /// <summary>
        /// マスク情報を作成する
        /// </summary>
        /// <param name="maskingVisual"></param>
        public void UpdateMask(FrameworkElement maskingVisual, double opacity, Brush maskBrush)
        {
            // グレーの長方形でマスキング
            if (maskElement != null)
            {
                RemoveVisualChild(maskElement);
            }
            maskElement = new Rectangle()
            {
                Width = maskingVisual.ActualWidth,
                Height = maskingVisual.ActualHeight,
                Clip = maskingVisual.Clip,
                Fill = maskBrush,
                Opacity = opacity
            };
            AddVisualChild(maskElement);

            // The offset must be stored before the layout update, because the update reads it
            // through GetDesiredTransform.
            UpdateOffset(maskingVisual);
            this.UpdateAdornerLayout();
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

            // 対象がその後移動した時の位置を補足できなかった。
            //  ※新たにUpdatMaskを事項して補足してもらう必要がある。
            //    独自のビューに対するイベント要求がない場合は、できない
            group.Children.Add(new TranslateTransform(this.leftTop.X, this.leftTop.Y));

            return group;
        }
        /// <summary>
        /// 子ビジュアルを取得する
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        protected override Visual GetVisualChild(int index)
        {
            // The one child is the mask rectangle, whatever the index.
            return maskElement;
        }
        /// <summary>
        /// 測定値を作成する
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size finalSize)
        {
            // Measured at its own desired size, which is the masked visual's ActualWidth and
            // ActualHeight.
            maskElement.Measure(finalSize);
            return maskElement.DesiredSize;
        }
        /// <summary>
        /// Adommer情報を配置する
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            maskElement.Arrange(new Rect(maskElement.DesiredSize));
            return finalSize;
        }
        /// <summary>
        /// 表示更新を行うためのロジック
        /// </summary>
        protected void UpdateAdornerLayout()
        {
            // Does nothing until the adorner has been added to a layer.
            var parent = this.Parent as AdornerLayer;
            if(parent != null)
            {
                parent.Update(AdornedElement);
            }
        }

        /// <summary>
        /// マスク対象の情報からマスキングを行う標準となるPoint情報を更新する
        /// </summary>
        /// <param name="maskingVisual"></param>
        private void UpdateOffset(FrameworkElement maskingVisual)
        {
            // 開始位置情報
            var startPos = new Point(0.0d, 0.0);

            // マスク対象のビジュアルとマスキング対象のビジュアル起算の左上位置情報を求める
            var leftTop = maskingVisual.TranslatePoint(startPos, AdornedElement);
            // Example: a masked visual whose corner lies at (40,30) inside the adorned element
            // gives a translation of (40,30).
            this.leftTop = leftTop;
        }
    }
}
