/*
 * Sets the navigation buttons for the image preparation page: previous and next are visible, print
 * stays collapsed, and the neighbouring view models go straight to the base constructor.
 */
using System.Windows;

namespace EasyLayoutPrint.ViewModels.PageType
{
    /// <summary>
    /// 画像準備ページ用データ
    /// </summary>
    public class ImagePreparationPageType : PageTypeBase
    {
        public ImagePreparationPageType(ViewModelBase next, ViewModelBase prev) : base(next, prev) { }

        public override Visibility GetPrevBtnVisibility() => Visibility.Visible;

        public override Visibility GetNextBtnVisibility() => Visibility.Visible;

        public override Visibility GetPrintBtnVisibility() => Visibility.Collapsed;
    }
}
