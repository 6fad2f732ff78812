/*
 * Draws one rectangle over an adorned element: an outline when the item is selected in stroke
 * mode, or a faded copy of a source element painted through a VisualBrush when it is not.
 * UpdateOverlay builds the rectangle and calls UpdateOffset, which maps the source's top-left into
 * adorned-element coordinates and stores it through SetOffset. The offsets are applied by
 * GetDesiredTransform rather than in arrange, and UpdateAdornerLayout asks the hosting layer to
 * refresh. Measure, arrange and GetVisualChild all read the rectangle that UpdateOverlay stores,
 * so UpdateOverlay must run first.
 */
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Shapes;

namespace EasyLayoutPrint.Views.Adorners
{
    class VisualOverlayAdorner : Adorner
    {
        /// <summary>
        /// オーバーレイ要素
        /// </summary>
        private UIElement overlay;
        /// <summary>
        /// オーバーレイを描画モード(ストローク)にするかどうか
        /// </summary>
        private bool isStrokeDisplayMode;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner">装飾対象の要素</param>
        public VisualOverlayAdorner(UIElement owner) : base(owner)
	    {
            // 既存の再現のため決め打ち
            this.StrokeBrush = new SolidColorBrush(Colors.Blue);
	    }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner">装飾対象の要素</param>
        /// <param name="isStrokeDisplayMode">選択時オーバーレイ表示モード(ストローク方式かどうか)</param>
        /// <param name="strokeBrush">オーバーレイ塗りブラシ</param>
        /// <param name="strokeThickness">オーバーレイ線の太さ</param>
        public VisualOverlayAdorner(UIElement owner, bool isStrokeDisplayMode, Brush strokeBrush, double strokeThickness) : this(owner)
        {
            // With the one-argument constructor this flag stays false and StrokeThickness stays 0,
            // so only this constructor can turn the outline on.
            this.isStrokeDisplayMode = isStrokeDisplayMode;
            // ストローク時のプロパティ設定
            if (strokeBrush != null)
            {
                // A null brush keeps the blue default set by the chained constructor.
                this.StrokeBrush = strokeBrush;
            }
            this.StrokeThickness = strokeThickness;
            
        }

        /// <summary>
        /// オーバーレイ要素の左オフセット
        /// </summary>
		public double LeftOffset { get; private set; }
        /// <summary>
        /// オーバーレイ要素の上オフセット
        /// </summary>
        public double TopOffset { get; private set; }

        /// <summary>
        /// オーバーレイストロークのブラシ
        /// </summary>
		public Brush StrokeBrush { get; set; }
        /// <summary>
        /// オーバーレイストロークの太さ
        /// </summary>
        public double StrokeThickness { get; set; }

        /// <summary>
        /// 編集装飾するビジュアルの数を取得
        /// </summary>
		protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// オーバーレイを更新
        /// </summary>
        /// <param name="overlaySrcVisual">ビジュアルオーバーレイ元</param>
        /// <param name="opacity">オーバーレイの不透明度</param>
        /// <param name="isSelected">選択されているかどうか</param>
        public void UpdateOverlay(FrameworkElement overlaySrcVisual, double opacity, bool isSelected)
        {
            // The rectangle copies the source's size at call time, so after the source resizes
            // this method has to run again.
            var rect = new Rectangle()
            {
                Width = overlaySrcVisual.ActualWidth,
                Height = overlaySrcVisual.ActualHeight
            };
            // Three cases: selected in stroke mode gets an outline only, unselected gets a fill
            // only, and selected without stroke mode gets neither, so nothing is drawn.
            if (isSelected && this.isStrokeDisplayMode)
            {
                rect.Stroke = this.StrokeBrush;
                rect.StrokeThickness = this.StrokeThickness;
            }
            else if (!isSelected)
            {
                // The VisualBrush paints a live picture of the source; for example, opacity 0.5
                // draws it at half strength.
                VisualBrush overlayBrush = new VisualBrush(overlaySrcVisual)
                {
                    Opacity = opacity
                };
                rect.Fill = overlayBrush;
            }
            if (this.overlay != null)
            {
                this.RemoveVisualChild(this.overlay);
            }
            this.overlay = rect;
            this.AddVisualChild(rect);
            this.UpdateOffset(overlaySrcVisual);
        }

        /// <summary>
        /// オフセットを更新
        /// </summary>
        /// <param name="overlaySrcVisual">ビジュアルオーバーレイ元</param>
        public void UpdateOffset(FrameworkElement overlaySrcVisual)
        {
            Point overlaySrcLt = new Point(0.0, 0.0);
            // The source's (0,0) is mapped into the adorned element's coordinates; a source placed
            // 20 right and 30 down inside it yields (20,30).
            var offset = overlaySrcVisual.TranslatePoint(overlaySrcLt, this.AdornedElement);
            this.SetOffset(offset);
        }

        /// <summary>
        /// オーバーレイ要素ののオフセットを設定
        /// </summary>
        /// <param name="offset">オフセット</param>
        public void SetOffset(Point offset)
        {
            this.LeftOffset = offset.X;
            this.TopOffset = offset.Y;
            // Offsets reach the screen only through GetDesiredTransform, so the layer must refresh
            // or the overlay stays where it was.
            this.UpdateAdornerLayout();
        }

        /// <summary>
        /// 親要素からの行列変換を返す
        /// </summary>
        /// <param name="transform">親要素から自身への行列変換</param>
        /// <returns>自身から親要素への行列変換</returns>
		public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            // Group children apply in order, so a point is first placed by the base transform and
            // then shifted by LeftOffset and TopOffset.
            return new GeneralTransformGroup() {
                Children = { base.GetDesiredTransform(transform), new TranslateTransform(this.LeftOffset, this.TopOffset) }
            };
        }

        /// <summary>
        /// オーバーレイ要素を取得
        /// </summary>
        /// <param name="index">子要素のインデックス</param>
        /// <returns>オーバーレイ要素</returns>
        /// <remarks>オーバーレイ要素は1個しかないのでインデックスは無視する</remarks>
		protected override Visual GetVisualChild(int index)
        {
            return this.overlay;
        }

        /// <summary>
        /// 要素に必要なサイズを返す
        /// </summary>
        /// <param name="finalSize">利用可能なサイズ</param>
        /// <returns>要素に必要なサイズを格納したSizeオブジェクト</returns>
        protected override Size MeasureOverride(Size finalSize)
        {
            //基本overlayに表示要素が１つなのでそのまま
            this.overlay.Measure(finalSize);
            return this.overlay.DesiredSize;
        }

        /// <summary>
        /// 子要素の位置を指定された領域に対して指定する
        /// </summary>
        /// <param name="finalSize">子の Arrange 時に使用するために親が算出した最終的な位置のサイズ</param>
        /// <returns>実際に使用されるサイズ</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            //基本overlayに表示要素が１つなのでそのままDesiredSize
            this.overlay.Arrange(new Rect(this.overlay.DesiredSize));
            // Arrange above puts the rectangle at (0,0) at its desired size; its position over the
            // source comes from the transform.
            return finalSize;
        }

        /// <summary>
        /// 装飾要素を更新
        /// </summary>
        protected void UpdateAdornerLayout()
        {
            // Parent is an AdornerLayer only after the adorner has been added to one; until then
            // the refresh is skipped.
            AdornerLayer parent = this.Parent as AdornerLayer;
            if (parent != null)
            {
                parent.Update(this.AdornedElement);
            }
        }
    }
}
