/*
 * Sets the navigation buttons for the top page: previous, next and print are all collapsed, and
 * the next and previous view models go straight to the base constructor.
 */
using System.Windows;

namespace EasyLayoutPrint.ViewModels.PageType
{
    /// <summary>
    /// トップページ用データ
    /// </summary>
    public class TopPageType : PageTypeBase
    {
        public TopPageType(ViewModelBase next, ViewModelBase prev) : base(next, prev) { }

        public override Visibility GetPrevBtnVisibility() => Visibility.Collapsed;

        public override Visibility GetNextBtnVisibility() => Visibility.Collapsed;

        public override Visibility GetPrintBtnVisibility() => Visibility.Collapsed;
    }
}
