/*
 * Wraps a NumericUpDown with an item-name label and a unit label, and exposes each setting as a
 * dependency property so a view can bind the count, its limits, sizes, font size, tooltip and
 * enable flags from outside. The count and its minimum and maximum are registered to bind two-way
 * by default, so a binding on them writes back to its source unless it names another mode. All
 * other properties are one-way inputs with fixed defaults. The constructor publishes the inner
 * spinner through the NumericUpDown property, so callers can reach the nested control once
 * construction has finished.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace EasyLayoutPrint.Views.Controls.Common
{
    public partial class CountUpDownWithLabelControl : UserControl
    {
        /// <summary>
        /// Item name shown beside the spinner; it defaults to an empty string, so an unset label
        /// shows no text rather than null.
        /// </summary>
        public static readonly DependencyProperty ItemNameLabelTextProperty =
             DependencyProperty.Register("ItemNameLabelText", typeof(string), typeof(CountUpDownWithLabelControl),
                                         new PropertyMetadata(string.Empty));

        /// <summary>
        /// Lower limit for the count. Like CountValue and MaxCountValue it is registered with
        /// BindsTwoWayByDefault, so a plain binding in markup writes changes back to the view model
        /// without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty MinCountValueProperty =
                DependencyProperty.Register("MinCountValue", typeof(double), typeof(CountUpDownWithLabelControl),
                    new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// The value being counted; it is stored as a double, so whole and fractional sizes share
        /// one property.
        /// </summary>
        public static readonly DependencyProperty CountValueProperty =
                DependencyProperty.Register("CountValue", typeof(double), typeof(CountUpDownWithLabelControl),
                    new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Upper limit for the count. It defaults to 0.0, the same as the minimum, so a host that
        /// sets neither limit leaves a range of zero width.
        /// </summary>
        public static readonly DependencyProperty MaxCountValueProperty =
                DependencyProperty.Register("MaxCountValue", typeof(double), typeof(CountUpDownWithLabelControl),
                    new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Spinner size in device-independent pixels. The defaults are 60 wide and 30 high (next
        /// property).
        /// </summary>
        public static readonly DependencyProperty NumericUpDownWidthProperty =
             DependencyProperty.Register("NumericUpDownWidth", typeof(double), typeof(CountUpDownWithLabelControl),
                                         new PropertyMetadata(60.0));

        public static readonly DependencyProperty NumericUpDownHeightProperty =
             DependencyProperty.Register("NumericUpDownHeight", typeof(double), typeof(CountUpDownWithLabelControl),
                                         new PropertyMetadata(30.0));

        /// <summary>
        /// Measurement unit for the value; it defaults to SizeUnitTypes.None until a host sets it.
        /// </summary>
        public static readonly DependencyProperty SizeUnitTypeProperty =
             DependencyProperty.Register("SizeUnitType", typeof(Elp.Util.SizeUnitTypes), typeof(CountUpDownWithLabelControl),
                                         new PropertyMetadata(Elp.Util.SizeUnitTypes.None));

        /// <summary>
        /// Unit text shown next to the spinner, kept apart from SizeUnitType so the caption can
        /// differ from the enum name.
        /// </summary>
        public static readonly DependencyProperty UnitLabelTextProperty =
             DependencyProperty.Register("UnitLabelText", typeof(string), typeof(CountUpDownWithLabelControl),
                                         new PropertyMetadata(string.Empty));

        /// <summary>
        /// Width reserved for the unit text; it defaults to 60, the same as the spinner width.
        /// </summary>
        public static readonly DependencyProperty UnitLabelWidthProperty =
             DependencyProperty.Register("UnitLabelWidth", typeof(double), typeof(CountUpDownWithLabelControl),
                                         new PropertyMetadata(60.0));

        /// <summary>
        /// Enable flag for the whole composite; it defaults to true.
        /// </summary>
        public static readonly DependencyProperty IsControlEnabledProperty =
             DependencyProperty.Register("IsControlEnabled", typeof(bool), typeof(CountUpDownWithLabelControl),
                                         new PropertyMetadata(true));

        /// <summary>
        /// Flag for whether the value accepts the duplex paper-thickness width, per the summary
        /// below. It defaults to true, as does IsGutterEnabled.
        /// </summary>
        public static readonly DependencyProperty IsDuplexEnabledProperty =
             DependencyProperty.Register("IsDuplexEnabled", typeof(bool), typeof(CountUpDownWithLabelControl),
                                        new PropertyMetadata(true));

        public static readonly DependencyProperty IsGutterEnabledProperty =
             DependencyProperty.Register("IsGutterEnabled", typeof(bool), typeof(CountUpDownWithLabelControl),
                                        new PropertyMetadata(true));

        /// <summary>
        /// Label font size, typed as int with a default of 15, so bound values must be whole
        /// numbers.
        /// </summary>
        public static readonly DependencyProperty LabelTextFontSizeProperty =
             DependencyProperty.Register("LabelTextFontSize", typeof(int), typeof(CountUpDownWithLabelControl),
                                         new PropertyMetadata(15));

        /// <summary>
        /// Alignment is held as a string, not as a HorizontalAlignment value; its default is the
        /// enum name produced by HorizontalAlignment.Right.ToString().
        /// </summary>
        public static readonly DependencyProperty UnitHorizontalContentAlignmentProperty =
             DependencyProperty.Register("UnitHorizontalContentAlignment", typeof(string), typeof(CountUpDownWithLabelControl),
                                        new PropertyMetadata(HorizontalAlignment.Right.ToString()));

        /// <summary>
        /// Holds the inner spinner instance. The constructor fills it, so it stays null until
        /// InitializeComponent has created the element.
        /// </summary>
        public static readonly DependencyProperty NumericUpDownProperty =
             DependencyProperty.Register("NumericUpDownSelf", typeof(NumericUpDown), typeof(CountUpDownWithLabelControl),
                                         new PropertyMetadata(null));

        /// <summary>
        /// Tooltip text for the label; it defaults to null rather than an empty string.
        /// </summary>
        public static readonly DependencyProperty LabelToolTipProperty =
             DependencyProperty.Register("LabelToolTip", typeof(string), typeof(CountUpDownWithLabelControl),
                                         new PropertyMetadata(null));
        /// <summary>
        /// Flag for showing blank content instead of a zero count; it defaults to false, so zero is
        /// displayed.
        /// </summary>
        public static readonly DependencyProperty IsZeroSetsBlankProperty =
            DependencyProperty.Register("IsZeroSetsBlank", typeof(bool), typeof(CountUpDownWithLabelControl), new PropertyMetadata(false));

        /// <summary>
        /// NumericUpDown
        /// </summary>
        public NumericUpDown NumericUpDown
        {
            get => (NumericUpDown)GetValue(NumericUpDownProperty);
            set => SetValue(NumericUpDownProperty, value);
        }

        /// <summary>
        /// アイテム名.
        /// </summary>
        public string ItemNameLabelText
        {
            get => (string)GetValue(ItemNameLabelTextProperty);
            set => SetValue(ItemNameLabelTextProperty, value);
        }

        /// <summary>
        /// 増減する値の最小値.
        /// </summary>
        public double MinCountValue
        {
            get => (double)GetValue(MinCountValueProperty);
            set => SetValue(MinCountValueProperty, value);
        }

        /// <summary>
        /// 増減させる値.
        /// </summary>
        public double CountValue
        {
            get => (double)GetValue(CountValueProperty);
            set => SetValue(CountValueProperty, value);
        }

        /// <summary>
        /// 増減する値の最大値.
        /// </summary>
        public double MaxCountValue
        {
            get => (double)GetValue(MaxCountValueProperty);
            set => SetValue(MaxCountValueProperty, value);
        }

        /// <summary>
        /// NumericUpDownの幅.
        /// </summary>
        public double NumericUpDownWidth
        {
            get => (double)GetValue(NumericUpDownWidthProperty);
            set => SetValue(NumericUpDownWidthProperty, value);
        }

        /// <summary>
        /// NumericUpDownの高さ.
        /// </summary>
        public double NumericUpDownHeight
        {
            get => (double)GetValue(NumericUpDownHeightProperty);
            set => SetValue(NumericUpDownHeightProperty, value);
        }

        /// <summary>
        /// 単位.
        /// </summary>
        public Elp.Util.SizeUnitTypes SizeUnitType
        {
            get => (Elp.Util.SizeUnitTypes)GetValue(SizeUnitTypeProperty);
            set => SetValue(SizeUnitTypeProperty, value);
        }

        /// <summary>
        /// 単位文字列.
        /// </summary>
        public string UnitLabelText
        {
            get => (string)GetValue(UnitLabelTextProperty);
            set => SetValue(UnitLabelTextProperty, value);
        }

        /// <summary>
        /// 単位文字列のサイズ.
        /// </summary>
        public double UnitLabelWidth
        {
            get => (double)GetValue(UnitLabelWidthProperty);
            set => SetValue(UnitLabelWidthProperty, value);
        }

        /// <summary>
        /// コントロールの有効プロパティ.
        /// </summary>
        public bool IsControlEnabled
        {
            get => (bool)GetValue(IsControlEnabledProperty);
            set => SetValue(IsControlEnabledProperty, value);
        }

        /// <summary>
        /// 両面印刷用の幅（紙厚分）に対応するかのフラグ
        /// </summary>
        public bool IsDuplexEnabled
        {
            get => (bool)GetValue(IsDuplexEnabledProperty);
            set => SetValue(IsDuplexEnabledProperty, value);
        }

        /// <summary>
        /// 背表紙用の幅（のりしろ分）に対応するかのフラグ
        /// </summary>
        public bool IsGutterEnabled
        {
            get => (bool)GetValue(IsGutterEnabledProperty);
            set => SetValue(IsGutterEnabledProperty, value);
        }

        /// <summary>
        /// LabelのFontSizeのプロパティ。
        /// </summary>
        public int LabelTextFontSize
        {
            get => (int)GetValue(LabelTextFontSizeProperty);
            set => SetValue(LabelTextFontSizeProperty, value);
        }

        /// <summary>
        /// 単位Labelの水平配置のプロパティ。
        /// </summary>
        public string UnitHorizontalContentAlignment
        {
            get => (string)GetValue(UnitHorizontalContentAlignmentProperty);
            set => SetValue(UnitHorizontalContentAlignmentProperty, value);
        }

        /// <summary>
        /// Labelのツールチップ文字列プロパティ。
        /// </summary>
        public string LabelToolTip
        {
            get => (string)GetValue(LabelToolTipProperty);
            set => SetValue(LabelToolTipProperty, value);
        }

        /// <summary>
        /// 数値０の場合のContentの表示/非表示プロパティ。
        /// </summary>
        public bool IsZeroSetsBlank 
        { 
            get => (bool)GetValue(IsZeroSetsBlankProperty);
            set => SetValue(IsZeroSetsBlankProperty, value); 
        }

        /// <summary>
        /// constructor
        /// </summary>
        public CountUpDownWithLabelControl()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates MyNumericUpDown; assigning it first
            // would store null.
            NumericUpDown = MyNumericUpDown;
        }
    }
}
