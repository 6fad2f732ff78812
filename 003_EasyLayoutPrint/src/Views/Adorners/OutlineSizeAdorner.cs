/*
 * Shows an OutlineSize control as an adorner and moves it by Left and Top. Each setter writes the
 * new value through to the control or field, then asks the adorner layer to refresh only when the
 * value changed. GetDesiredTransform adds the Left/Top translation after the base transform, so
 * the label can move with a drag without the adorned element being re-laid out.
 */
using EasyLayoutPrint.Views.Controls.EditPage;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace EasyLayoutPrint.Views.Adorners
{
    public class OutlineSizeAdorner : Adorner
    {
        /// <summary>
        /// The only visual child, supplied by the two-argument constructor. Size and unit values
        /// live on this control rather than in the adorner.
        /// </summary>
        private OutlineSize child;
        private double left;
        private double top;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner"></param>
        public OutlineSizeAdorner(UIElement owner) : base(owner)
        {

        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="outlineControl"></param>
        public OutlineSizeAdorner(UIElement owner, OutlineSize outlineControl)
            : base(owner)
        {
            this.child = outlineControl;
            this.AddVisualChild(this.child);
        }

        /// <summary>
        /// 外形情報を取得/設定する
        /// </summary>
        public Size OutlineSize
        {
            get { return child.OutlineSizeValue; }
            set 
            {
                // 差分チェックを行い更新が必要な場合は再描画
                var oldValue = child.OutlineSizeValue;
                var newValue = value;
                // The value is written before the comparison, so the control always holds the
                // latest value. Example: setting 100x50 again when it is already 100x50 triggers
                // no refresh.
                child.OutlineSizeValue = value;
                if (!oldValue.Equals(newValue))
                {
                    this.UpdateContent();
                }

            }
        }
        /// <summary>
        /// 表示要素の左端位置を取得/設定する
        /// </summary>
        public double Left
        {
            get { return left; }
            set
            {
                // 差分チェックを行い更新が必要な場合は再描画
                var oldValue = left;
                var newValue = value;
                left = value;
                // double.Equals treats NaN as equal to NaN, so setting NaN twice does not refresh,
                // unlike a comparison with ==.
                if (!oldValue.Equals(newValue))
                {
                    this.UpdateContent();
                }
            }
        }
        /// <summary>
        /// 表示要素の上端位置を取得/設定する
        /// </summary>
        public double Top
        {
            get { return top; }
            set
            {
                // 差分チェックを行い更新が必要な場合は再描画
                var oldValue = top;
                var newValue = value;
                top = value;
                if (!oldValue.Equals(newValue))
                {
                    this.UpdateContent();
                }
            }
        }
        /// <summary>
        /// 表示する単位系を取得/設定する
        /// </summary>
        public Elp.Util.SizeUnitTypes ViewSizeUnit
        {
            get { return child.ViewSizeUnit; }
            set
            {
                var oldValue = child.ViewSizeUnit;
                var newValue = value;
                child.ViewSizeUnit = value;
                // Enum values compare directly; only an actual unit change asks the layer to
                // refresh.
                if (oldValue != newValue)
                {
                    this.UpdateContent();
                }
            }
        }

        /// <summary>
        /// 表示要素のビジュアル数を取得する
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 1; }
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
            // ドラッグ時にオフセット分は移動してほしい。
            group.Children.Add(new TranslateTransform(this.left, this.top));

            return group;
        }
        /// <summary>
        /// 子ビジュアルを取得する
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        protected override Visual GetVisualChild(int index)
        {
            return this.child;
        }
        /// <summary>
        /// 表示更新情報を作成する
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size finalSize)
        {
            child.Measure(finalSize);
            return child.DesiredSize;
        }
        /// <summary>
        /// 表示情報を配置する
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Arranged at the origin at its desired size; the translation alone positions it.
            child.Arrange(new Rect(child.DesiredSize));
            return finalSize;
        }

        /// <summary>
        /// 装飾情報を更新する
        /// </summary>
        private void UpdateContent()
        {
            // Before the adorner is added to a layer there is nothing to refresh, so the change
            // stays stored only.
            if(this.Parent is AdornerLayer)
            {
                ((AdornerLayer)this.Parent).Update(AdornedElement);
            }
        }
    }
}
