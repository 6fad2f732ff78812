/*
 * A page of a mode's page sequence: its neighbouring pages and view models, and which navigation
 * buttons it shows.
 */
using System.Windows;

namespace EasyLayoutPrint.ViewModels.Interfaces.PageType
{
    /// <summary>
    /// レイアウト出力画面制御インターフェース
    /// </summary>
    public interface IPageType
    {
        Visibility GetNextBtnVisibility();

        Visibility GetPrevBtnVisibility();

        Visibility GetPrintBtnVisibility();

        ViewModelBase GetNextPageVM();

        ViewModelBase GetPrevPageVM();

        void SetNextPrevPageType(IPageType next, IPageType prev);

        IPageType GetNextPage();

        IPageType GetPrevPage();
    }
}
