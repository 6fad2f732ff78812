/*
 * The navigation hooks of a page view model.
 */
namespace EasyLayoutPrint.ViewModels.PageViewModels.Interfaces
{
    public interface IPageViewModelOperator
    {
        void OnNavigatePage();

        void OnPreparationNavigatePage();

        void OnPreparationBackPage();
    }
}
