/*
 * Page type for the print-settings screen, which is the last one: it shows the back and print
 * buttons and hides the next button.
 */
using EasyLayoutPrint.ViewModels.Interfaces.PageType;
using System.Windows;
using EasyLayoutPrint.Properties;

namespace EasyLayoutPrint.ViewModels.PageType
{
    /// <summary>
    /// 印刷設定画面のページタイプ
    /// </summary>
    public class PrintSettingPageType : PageTypeBase
    {
        public PrintSettingPageType(ViewModelBase next, ViewModelBase prev) : base(next, prev)
        {

        }

        public override Visibility GetPrevBtnVisibility()
        {
            return Visibility.Visible;
        }

        public override Visibility GetNextBtnVisibility()
        {
            // The next button is hidden because the print button takes its place on this screen.
            return Visibility.Collapsed;
        }

        public override Visibility GetPrintBtnVisibility()
        {
            return Visibility.Visible;
        }
    }
}
