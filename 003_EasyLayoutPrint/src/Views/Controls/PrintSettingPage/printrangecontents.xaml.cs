/*
 * Shows a print-range text box and exposes its text, size and enabled state as dependency
 * properties for binding. It contains no logic. None of these properties binds two-way by default,
 * so any binding that must write back needs Mode=TwoWay.
 */
using System.Windows;
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.PrintSettingPage
{
    /// <summary>
    /// Interaction logic for PrintRangeContents.xaml
    /// </summary>
    public partial class PrintRangeContents : UserControl
    {
        /// <summary>
        /// This holds a string, not a control. With empty metadata, its default is null.
        /// </summary>
        public static readonly DependencyProperty PrintRangeTextBoxProperty = DependencyProperty.Register(
            "PrintRangeTextBox",
            typeof(string),
            typeof(PrintRangeContents),
            new PropertyMetadata()
        );

        /// <summary>
        /// With empty metadata, its default is 0.
        /// </summary>
        public static readonly DependencyProperty PrintRangeSizeProperty = DependencyProperty.Register(
            "PrintRangeSize",
            typeof(int),
            typeof(PrintRangeContents),
            new PropertyMetadata()
        );

        /// <summary>
        /// The range input starts enabled unless a binding says otherwise.
        /// </summary>
        public static readonly DependencyProperty IsEnablePrintRangeProperty = DependencyProperty.Register(
            "IsEnablePrintRange",
            typeof(bool),
            typeof(PrintRangeContents),
            new FrameworkPropertyMetadata(true)
        );

        public PrintRangeContents()
        {
            InitializeComponent();
        }

        public string PrintRangeTextBox
        {
            get { return (string) GetValue(PrintRangeTextBoxProperty); }
            set { SetValue(PrintRangeTextBoxProperty, value); }
        }

        public int PrintRangeSize
        {
            get { return (int) GetValue(PrintRangeSizeProperty); }
            set { SetValue(PrintRangeSizeProperty, value); }
        }

        public bool IsEnablePrintRange
        {
            get { return (bool) GetValue(IsEnablePrintRangeProperty); }
            set { SetValue(IsEnablePrintRangeProperty, value); }
        }
    }
}
