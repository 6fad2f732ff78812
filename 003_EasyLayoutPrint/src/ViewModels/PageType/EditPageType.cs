/*
 * Page type for the output-layout edit screen: it shows the back and next buttons and hides the
 * print button.
 */
using System.Windows;
using EasyLayoutPrint.Properties;
using EasyLayoutPrint.ViewModels.Interfaces.PageType;

namespace EasyLayoutPrint.ViewModels.PageType
{
    /// <summary>
    /// 出力レイアウト編集画面のページタイプ
    /// </summary>
    public class EditPageType : PageTypeBase
    {
        /// <summary>
        /// Only forwards the neighbouring view models. The neighbouring page types are linked later
        /// through SetNextPrevPageType.
        /// </summary>
        public EditPageType(ViewModelBase next, ViewModelBase prev) : base(next, prev)
        {

        }

        public override Visibility GetPrevBtnVisibility()
        {
            return Visibility.Visible;
        }

        public override Visibility GetNextBtnVisibility()
        {
            return Visibility.Visible;
        }

        public override Visibility GetPrintBtnVisibility()
        {
            return Visibility.Collapsed;
        }
    }
}
