/*
 * Page type for the image-size selection screen: it shows the back and next buttons and hides the
 * print button.
 */
using EasyLayoutPrint.Properties;
using EasyLayoutPrint.ViewModels.Interfaces.PageType;
using System.Windows;

namespace EasyLayoutPrint.ViewModels.PageType
{
    /// <summary>
    /// 画像サイズ選択画面のページタイプ
    /// </summary>
    public class ImageSelectPageType : PageTypeBase
    {
        /// <summary>
        /// Only forwards the neighbouring view models. The neighbouring page types are linked later
        /// through SetNextPrevPageType.
        /// </summary>
        public ImageSelectPageType(ViewModelBase next, ViewModelBase prev) : base(next, prev)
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
