/*
 * Code-behind for the free layout print-setting page; it only loads its XAML and inherits
 * PageNum from PrintSettingPageBase.
 */
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.PrintSettingPage.PrintPages
{
    /// <summary>
    /// Interaction logic for FreelayoutPrintPage.xaml
    /// </summary>
    public partial class FreelayoutPrintPage : PrintSettingPageBase
    {
        public FreelayoutPrintPage()
        {
            InitializeComponent();
        }
    }
}
