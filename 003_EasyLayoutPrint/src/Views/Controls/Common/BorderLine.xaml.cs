/*
 * Computes stroke settings for a border line from its type, thickness and width. A change to
 * LineType, LineThickness, LineWidth or ViewScalingRate runs OnLinePropertyChanged, which sets
 * LineMargin to minus half the thickness and rebuilds DashArray. Dash gets a fixed pair of 10 and
 * 20, Center gets a pair derived from the width, and Solid or any other type gets an empty
 * collection. LineLeft, LineTop, LineAngle and LineMargin hold placement values only, and changing
 * them recalculates nothing.
 */
using System.Windows;
using System.Windows.Media;

using Elp.Defines;
using Elp.Util;

namespace EasyLayoutPrint.Views.Controls.Common
{
    /// <summary>
    /// 製本枠の破線（罫線）を編集ページ(カット紙印刷)、ビューおよび印刷時に描画するコントロール
    /// </summary>
    public partial class BorderLine
    {
        #region DependencyProperty

        /// <summary>
        /// 編集ページ(カット紙印刷)設定情報製本枠における破線書式設定属性のDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty LineTypeProperty =
            DependencyProperty.Register("LineType", typeof(BorderLineType), typeof(BorderLine)
                , new PropertyMetadata(BorderLineType.Solid,OnLinePropertyChanged));

        /// <summary>
        /// 製本枠の罫線における点線／破線の長さ・間隔の比率
        /// </summary>
        public static readonly DependencyProperty DashArrayProperty =
            DependencyProperty.Register("DashArray", typeof(DoubleCollection), typeof(BorderLine)
                , new PropertyMetadata(new DoubleCollection()));
        
        /// <summary>
        /// 編集ページ(カット紙印刷)設定情報製本枠における罫線太さ属性のDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty LineThicknessProperty =
            DependencyProperty.Register("LineThickness", typeof(double), typeof(BorderLine)
                , new PropertyMetadata(4.0d,OnLinePropertyChanged));

        /// <summary>
        /// 編集ページ、印刷範囲で表示される製本枠外におけるEditPageのViewの拡縮率のDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty ViewScalingRateProperty =
            DependencyProperty.Register("ViewScalingRate", typeof(double), typeof(BorderLine)
                , new PropertyMetadata(1.0d, OnLinePropertyChanged));

        /// <summary>
        /// 編集ページ(カット紙印刷)設定情報製本枠における罫線描画領域幅属性のDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register("LineWidth", typeof(double), typeof(BorderLine)
                , new PropertyMetadata(100.0d, OnLinePropertyChanged));

        /// <summary>
        /// 編集ページ(カット紙印刷)設定情報製本枠における罫線描画領域のContanerWindow左端からオフセット量属性のDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty LineLeftProperty =
            DependencyProperty.Register("LineLeft", typeof(double), typeof(BorderLine)
                , new PropertyMetadata(0.0d));

        /// <summary>
        /// 編集ページ(カット紙印刷)設定情報製本枠における罫線描画領域のContainerWindow上端からオフセット量属性のDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty LineTopProperty =
            DependencyProperty.Register("LineTop", typeof(double), typeof(BorderLine)
                , new PropertyMetadata(0.0d));

        /// <summary>
        /// 編集ページ(カット紙印刷)設定情報製本枠における罫線描画領域の回転角度(時計回り)属性のDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty LineAngleProperty =
            DependencyProperty.Register("LineAngle", typeof(double), typeof(BorderLine)
                , new PropertyMetadata(0.0d));

        /// <summary>
        /// 罫線描画位置プレースホルダのDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty LineMarginProperty =
            DependencyProperty.Register("LineMargin", typeof(double), typeof(BorderLine)
                , new PropertyMetadata(0.0d));
        #endregion

        #region 印刷特性
        // 鎖線設定の破線長算出に用いる分割数
        private static readonly int CenterAndBothEndsDashLength = 7;

        // 破線の長さに対する間隔の比率
        private static readonly int DashSpaceRatio = 2;
        /// <summary>
        /// Dash length for the Dash type; with DashSpaceRatio of 2 the gap after it is 20.
        /// </summary>
        private static readonly int DashLength = 10;
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BorderLine()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 編集ページ(カット紙印刷)設定情報製本枠における破線書式設定属性のプロパティ
        /// </summary>
        public BorderLineType LineType
        {
            get { return (BorderLineType)GetValue(LineTypeProperty); }
            set { SetValue(LineTypeProperty, value); }
        }

        /// <summary>
        /// 製本枠の罫線における点線／破線の長さ・間隔の比率
        /// </summary>
        public DoubleCollection DashArray
        {
            get { return (DoubleCollection)GetValue(DashArrayProperty); }
            // The setter is private, so only OnLinePropertyChanged replaces the collection, while
            // other code can only read it.
            private set { SetValue(DashArrayProperty, value); }
        }
        
        /// <summary>
        /// 編集ページ(カット紙印刷)設定情報製本枠における罫線太さ属性のプロパティ
        /// </summary>
        public double LineThickness
        {
            get { return (double)GetValue(LineThicknessProperty); }
            set { SetValue(LineThicknessProperty, value); }
        }

        /// <summary>
        /// 編集ページ、印刷範囲で表示される製本枠外におけるEditPageのViewの拡縮率のプロパティ
        /// </summary>
        public double ViewScalingRate
        {
            get { return (double)GetValue(ViewScalingRateProperty); }
            set { SetValue(ViewScalingRateProperty, value); }
        }

        /// <summary>
        /// 編集ページ(カット紙印刷)設定情報製本枠における罫線描画位置プレースホルダのプロパティ
        /// </summary>
        public double LineMargin
        {
            get { return (double)GetValue(LineMarginProperty); }
            set { SetValue(LineMarginProperty, value); }
        }

        /// <summary>
        /// 編集ページ(カット紙印刷)設定情報製本枠における罫線描画領域幅属性のプロパティ
        /// </summary>
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// 編集ページ(カット紙印刷)設定情報製本枠における罫線描画領域のContainerWindow上端からオフセット量属性のプロパティ
        /// </summary>
        public double LineTop
        {
            get { return (double)GetValue(LineTopProperty); }
            set { SetValue(LineTopProperty, value); }
        }

        /// <summary>
        /// 編集ページ(カット紙印刷)設定情報製本枠における罫線描画領域のContanerWindow左端からオフセット量属性のプロパティ
        /// </summary>
        public double LineLeft
        {
            get { return (double)GetValue(LineLeftProperty); }
            set { SetValue(LineLeftProperty, value); }
        }
        //製本枠の罫線描画領域の回転角度(時計回り)属性のプロパティ
        public double LineAngle
        {
            get { return (double)GetValue(LineAngleProperty); }
            set { SetValue(LineAngleProperty, value); }
        }

        /// <summary>
        /// 編集ページ(カット紙印刷)設定情報製本枠の罫線描画領域に関わる属性変化時に改めて破線描画用のプロパティを設定するコールバック
        /// </summary>
        /// <param name="d">変更されたコントロール</param>
        /// <param name="e">変更内容</param>
        static void OnLinePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only for this type, so this guard returns only when the
            // callback is invoked some other way.
            if (!(d is BorderLine))
            {
                return;
            }

            var borderLine = (BorderLine)d;

            //製本枠の罫線描画領域に関わる属性
            var lineWidth = borderLine.LineWidth;
            var lineType = borderLine.LineType;
            var lineThickness = borderLine.LineThickness;
            
            // LineMargin is updated on every triggering change, even when the width check below
            // then stops the dash rebuild. For example, a thickness of 4 gives a half of 2, which
            // is passed through ToRoundUp(0) and negated.
            var lineMargin = lineThickness / 2.0;
            borderLine.LineMargin = -lineMargin.ToRoundUp(0);

            // With a width of zero or less the method returns before DashArray is replaced, so the
            // previous dash pattern stays. Otherwise a new collection is assigned, which changes
            // the property value itself before the entries are added to it.
            if (lineWidth <= 0) return;

            //BorderLineTypeに合わせ、描画領域の書式属性を初期化
            borderLine.DashArray = new DoubleCollection();

            // Solid, and any type without a case, matches nothing here and leaves the new
            // DashArray empty.
            switch (lineType)
            {
                // The Dash type ignores both width and thickness and always adds 10 followed by
                // 20.
                case BorderLineType.Dash:
                    //点線設定
                    borderLine.DashArray.Add(DashLength);
                    borderLine.DashArray.Add(DashLength * DashSpaceRatio);

                    break;
                // The dash is one seventh of the width divided by the thickness. For a width of
                // 140 and a thickness of 4 that is 140 / 7 = 20 and 20 / 4 = 5, giving the pair 5
                // and 10. Doubling the thickness to 8 halves the pair to 2.5 and 5.
                case BorderLineType.Center:
                    //鎖線

                    //破線の長さは罫線描画領域幅と罫線太さから算出する
                    var dashLength = lineWidth/ CenterAndBothEndsDashLength / lineThickness;
                    // The gap is twice the dash, just as it is for the Dash type.
                    borderLine.DashArray.Add(dashLength);
                    borderLine.DashArray.Add(dashLength * DashSpaceRatio);

                    break;
            }
        }
    }
}
