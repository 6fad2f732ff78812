/*
 * Code-behind that only loads the XAML combining the print-range and copy-count controls.
 */
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.PrintSettingPage
{
    /// <summary>
    /// Interaction logic for PrintSetting.xaml
    /// </summary>
    public partial class PrintSetting : UserControl
    {
        public PrintSetting()
        {
            InitializeComponent();
        }
    }
}
