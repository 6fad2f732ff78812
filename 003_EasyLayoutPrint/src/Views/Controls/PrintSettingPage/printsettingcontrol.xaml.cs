/*
 * Code-behind for a print-setting panel; it only loads its XAML and holds no state.
 */
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.PrintSettingPage
{
    /// <summary>
    /// Interaction logic for PrintSettingControl.xaml
    /// </summary>
    public partial class PrintSettingControl : UserControl
    {
        public PrintSettingControl()
        {
            InitializeComponent();
        }
    }
}
