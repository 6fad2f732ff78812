/*
 * Shows a labelled numeric value as unit-formatted text, next to a button whose command is
 * supplied from outside. CountValue, MinCountValue and MaxCountValue bind two-way by default. A
 * change to any of them, or to SizeUnitType, calls UpdateCountValueText, which clamps the value
 * into range and writes the formatted result to CountValueText. The clamping affects only the
 * shown text, and CountValue keeps whatever was set. The constructor runs the same update once so
 * the text reflects the default values before any property has changed.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace EasyLayoutPrint.Views.Controls.Common
{
    /// <summary>
    /// ラベル付きの値変更ボタン用コントロール
    /// </summary>
    public partial class ChangeButtonWithLabelControl
    {
        #region Dependencyプロパティ
        /// <summary>
        /// コントロール名称ラベル文字列のDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty ItemNameLabelTextProperty = 
            DependencyProperty.Register("ItemNameLabelText", typeof (string),typeof(ChangeButtonWithLabelControl),new PropertyMetadata(string.Empty));

        /// <summary>
        /// コントロール値設定可能となる最小値のDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty MinCountValueProperty = 
            DependencyProperty.Register("MinCountValue", typeof (double),typeof(ChangeButtonWithLabelControl),
            new FrameworkPropertyMetadata(0.0d,FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,OnCountValueChanged));

        /// <summary>
        /// コントロール値のDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty CountValueProperty =
            DependencyProperty.Register("CountValue", typeof (double), typeof(ChangeButtonWithLabelControl),
            new FrameworkPropertyMetadata(0.0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,OnCountValueChanged));

        /// <summary>
        /// コントロール値設定可能となる最大値のDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty MaxCountValueProperty =
            DependencyProperty.Register("MaxCountValue", typeof(double), typeof(ChangeButtonWithLabelControl),
            new FrameworkPropertyMetadata(0.0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCountValueChanged));

        /// <summary>
        /// コントロール値描画可能幅のDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty ContentWidthProperty =
            DependencyProperty.Register("ContentWidth", typeof(double), typeof(ChangeButtonWithLabelControl), new PropertyMetadata(60.0d));

        /// <summary>
        /// コントロール値描画可能高さのDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty ContentHeightProperty =
            DependencyProperty.Register("ContentHeight", typeof(double), typeof(ChangeButtonWithLabelControl), new PropertyMetadata(30.0d));

        /// <summary>
        /// コントロール値の単位のDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty SizeUnitTypeProperty =
            DependencyProperty.Register("SizeUnitType", typeof(Elp.Util.SizeUnitTypes), typeof(ChangeButtonWithLabelControl), new PropertyMetadata(Elp.Util.SizeUnitTypes.MilliMeter, OnSizeUnitTypeChanged));

        /// <summary>
        /// コントロール値の単位ラベル文字列のDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty UnitLabelTextProperty =
            DependencyProperty.Register("UnitLabelText", typeof(string), typeof(ChangeButtonWithLabelControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// コントロール値の単位ラベル文字列描画可能幅のDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty UnitLabelWidthProperty =
            DependencyProperty.Register("UnitLabelWidth", typeof(double), typeof(ChangeButtonWithLabelControl), new PropertyMetadata(60.0d));

        /// <summary>
        /// 設定値表示ラベル・単位ラベルのフォントサイズのDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty LabelTextFontSizeProperty =
            DependencyProperty.Register("LabelTextFontSize", typeof(int), typeof(ChangeButtonWithLabelControl), new PropertyMetadata(15));

        /// <summary>
        /// 単位ラベルの横方向文字配置設定のDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty UnitHorizontalContentAlignmentProperty =
            DependencyProperty.Register("UnitHorizontalContentAlignment", typeof(string), typeof(ChangeButtonWithLabelControl), new PropertyMetadata("Right"));

        /// <summary>
        /// コントロールのツールチップ文字列のDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty LabelToolTipProperty =
            DependencyProperty.Register("LabelToolTip", typeof(string), typeof(ChangeButtonWithLabelControl), new PropertyMetadata(null));

        /// <summary>
        /// コールバック渡し用ボタンのコマンドのDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty ButtonClickProperty =
            DependencyProperty.Register("ButtonClick", typeof(ICommand), typeof(ChangeButtonWithLabelControl), new PropertyMetadata(null));

        /// <summary>
        /// コントロール値の文字列表示のDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty CountValueTextProperty =
            DependencyProperty.Register("CountValueText", typeof (string), typeof (ChangeButtonWithLabelControl),
            new FrameworkPropertyMetadata("0"));

        /// <summary>
        /// ボタン表示文字列のDependencyプロパティ
        /// </summary>
        public static readonly DependencyProperty ButtonContentTextProperty =
            DependencyProperty.Register("ButtonContentText", typeof (string), typeof (ChangeButtonWithLabelControl),
            new FrameworkPropertyMetadata(string.Empty));
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ChangeButtonWithLabelControl()
        {
            InitializeComponent();
            // Property-changed callbacks run only when a value changes, so without this call
            // CountValueText would keep its metadata default "0" instead of the value formatted
            // for the default unit.
            UpdateCountValueText();
        }


        #region 依存プロパティ相当のプロパティ
        /// <summary>
        /// コントロール値ラベル文字列
        /// </summary>
        public string ItemNameLabelText
        {
            // Plain display text with no callback, so changing it does not touch CountValueText.
            get { return (string)GetValue(ItemNameLabelTextProperty); }
            set { SetValue(ItemNameLabelTextProperty, value); }
        }

        /// <summary>
        /// コントロール値設定可能となる最小値
        /// </summary>
        public double MinCountValue
        {
            // Lower bound used only when building the text, where a CountValue below it is shown
            // as this value.
            get { return (double)GetValue(MinCountValueProperty); }
            set { SetValue(MinCountValueProperty, value); }
        }

        /// <summary>
        /// コントロール値設定可能となる値
        /// </summary>
        public double CountValue
        {
            // The stored value is never clamped here. For example, CountValue 12 with a maximum of
            // 10 stays 12 while the text shows 10.
            get { return (double)GetValue(CountValueProperty); }
            set { SetValue(CountValueProperty, value); }
        }

        /// <summary>
        /// コントロール値設定可能となる最大値
        /// </summary>
        public double MaxCountValue
        {
            // The default of 0 means no upper bound, because the maximum is applied only when it
            // is non-zero. An actual upper limit of 0 therefore cannot be set.
            get { return (double)GetValue(MaxCountValueProperty); }
            set { SetValue(MaxCountValueProperty, value); }
        }

        /// <summary>
        /// コントロール値描画可能幅
        /// </summary>
        public double ContentWidth
        {
            // Width available for the value text, 60 by default. No callback is attached, so
            // changing it does not re-run the text update.
            get { return (double)GetValue(ContentWidthProperty); }
            set { SetValue(ContentWidthProperty, value); }
        }

        /// <summary>
        /// コントロール値描画可能高さ
        /// </summary>
        public double ContentHeight
        {
            get { return (double)GetValue(ContentHeightProperty); }
            set { SetValue(ContentHeightProperty, value); }
        }

        /// <summary>
        /// コントロール値の単位
        /// </summary>
        public Elp.Util.SizeUnitTypes SizeUnitType
        {
            // Defaults to MilliMeter. A change calls OnSizeUnitTypeChanged, which reformats the
            // same clamped number in the new unit.
            get { return (Elp.Util.SizeUnitTypes)GetValue(SizeUnitTypeProperty); }
            set { SetValue(SizeUnitTypeProperty, value); }
        }

        /// <summary>
        /// コントロール値の単位ラベル文字列
        /// </summary>
        public string UnitLabelText
        {
            // Not derived from SizeUnitType, so the caller has to keep this label matching the
            // unit.
            get { return (string)GetValue(UnitLabelTextProperty); }
            set { SetValue(UnitLabelTextProperty, value); }
        }

        /// <summary>
        /// コントロール値の単位ラベル文字列描画可能幅
        /// </summary>
        public double UnitLabelWidth
        {
            get { return (double)GetValue(UnitLabelWidthProperty); }
            set { SetValue(UnitLabelWidthProperty, value); }
        }

        /// <summary>
        /// 設定値表示ラベル・単位ラベルのフォントサイズ
        /// </summary>
        public int LabelTextFontSize
        {
            // An int, unlike the double-typed sizes, and 15 by default.
            get { return (int)GetValue(LabelTextFontSizeProperty); }
            set { SetValue(LabelTextFontSizeProperty, value); }
        }

        /// <summary>
        /// 単位ラベルの横方向文字配置設定
        /// </summary>
        public string UnitHorizontalContentAlignment
        {
            // Held as a string, "Right" by default, rather than as a HorizontalAlignment value.
            get { return (string)GetValue(UnitHorizontalContentAlignmentProperty); }
            set { SetValue(UnitHorizontalContentAlignmentProperty, value); }
        }

        /// <summary>
        /// コントロールのツールチップ文字列
        /// </summary>
        public string LabelToolTip
        {
            // Null by default, which means no tooltip text.
            get { return (string)GetValue(LabelToolTipProperty); }
            set { SetValue(LabelToolTipProperty, value); }
        }

        /// <summary>
        /// コールバック渡し用ボタンのコマンド
        /// </summary>
        public ICommand ButtonClick
        {
            // Null by default. The control holds the command so the button can use it, and no code
            // here executes it.
            get { return (ICommand)GetValue(ButtonClickProperty); }
            set { SetValue(ButtonClickProperty, value); }
        }

        /// <summary>
        /// コントロール値の表示文字列
        /// </summary>
        public string CountValueText
        {
            // The setter is public, but the next change to the value, the bounds or the unit
            // overwrites anything written here.
            get { return (string)GetValue(CountValueTextProperty); }
            set { SetValue(CountValueTextProperty, value); }
        }

        /// <summary>
        /// ボタン表示文字列
        /// </summary>
        public string ButtonContentText
        {
            get { return (string)GetValue(ButtonContentTextProperty); }
            set { SetValue(ButtonContentTextProperty, value); }
        }
        #endregion

        #region 依存プロパティ値変更時のコールバック
        /// <summary>
        /// コントロール値設定可能となる最小値・コントロール値設定可能となる値・コントロール値操作可能となる最大値変更時のコールバック
        /// </summary>
        /// <param name="d">DependencyObject</param>
        /// <param name="e">変更後の値</param>
        private static void OnCountValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // One callback serves all three value properties, since each of them affects the
            // clamped result.
            var senderControl = d as ChangeButtonWithLabelControl;
            senderControl?.UpdateCountValueText();
        }

        /// <summary>
        /// コントロール値の単位変更時のコールバック
        /// </summary>
        /// <param name="d">DependencyObject</param>
        /// <param name="e">変更後の値</param>
        private static void OnSizeUnitTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var senderControl = d as ChangeButtonWithLabelControl;
            // The value itself is unchanged; only its formatting depends on the unit.
            senderControl?.UpdateCountValueText();
        }
        #endregion

        /// <summary>
        /// コントロール値の文字列更新処理
        /// </summary>
        private void UpdateCountValueText()
        {
            //コントロール値計算
            var nowCount = CountValue;
            // The minimum is applied first. A CountValue of -3 with a minimum of 0 becomes 0.
            nowCount = Math.Max(nowCount, MinCountValue);
            // When both bounds are set, the maximum is applied last and wins. For minimum 5,
            // maximum 3 and value 4, Max(4, 5) gives 5 and then Min(5, 3) gives 3.
            if (MaxCountValue != default(double))
            {
                // For example, a value of 12 with a maximum of 10 gives 10, while with a maximum
                // of 0 the value stays 12.
                nowCount = Math.Min(nowCount, MaxCountValue);
            }
            //コントロール値規定単位で表示文字列を設定
            CountValueText = 
                Utils.SizeTextCreateUtil.ConvertViewStringFormatUnit(
                    nowCount, SizeUnitType);
        }

    }
}
