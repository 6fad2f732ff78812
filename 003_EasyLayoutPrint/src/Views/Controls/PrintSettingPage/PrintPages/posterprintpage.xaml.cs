/*
 * Code-behind for the poster print-setting page; it only loads its XAML and inherits PageNum from
 * PrintSettingPageBase.
 */
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.PrintSettingPage.PrintPages
{
    /// <summary>
    /// Interaction logic for PosterPrintPage.xaml
    /// </summary>
    public partial class PosterPrintPage : PrintSettingPageBase
    {
        public PosterPrintPage()
        {
            InitializeComponent();
        }
    }
}
