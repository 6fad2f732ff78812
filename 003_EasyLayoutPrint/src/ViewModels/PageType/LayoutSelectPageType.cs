/*
 * Page type for the output-layout selection screen: it shows the back and next buttons and hides
 * the print button.
 */
using System.Windows;
using EasyLayoutPrint.Properties;
using EasyLayoutPrint.ViewModels.Interfaces.PageType;

namespace EasyLayoutPrint.ViewModels.PageType
{
    /// <summary>
    /// 出力レイアウト選択画面のページタイプ
    /// </summary>
    public class LayoutSelectPageType : PageTypeBase
    {
        /// <summary>
        /// Only forwards the neighbouring view models. The neighbouring page types are linked later
        /// through SetNextPrevPageType.
        /// </summary>
        public LayoutSelectPageType(ViewModelBase next, ViewModelBase prev) : base(next, prev)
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
