/*
 * Code-behind for the photo and document print-setting page; it only loads its XAML and inherits
 * PageNum from PrintSettingPageBase.
 */
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.PrintSettingPage.PrintPages
{
    /// <summary>
    /// Interaction logic for PicDocPrintPage.xaml
    /// </summary>
    public partial class PicDocPrintPage : PrintSettingPageBase
    {
        public PicDocPrintPage()
        {
            InitializeComponent();
        }
    }
}
