/*
 * A page that holds page elements: a logical page or a physical page.
 */
namespace Elp.Pages.Interfaces
{
    public interface IPageElementContainer
    {
        void Add(PageElement pageElement);

        void Remove(PageElement pageElement);
    }
}
