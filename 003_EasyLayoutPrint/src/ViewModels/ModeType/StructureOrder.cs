/*
 * The direction of a page change inside a mode: the next page, the previous page, or back to the
 * first page. Forward, Back and Home are the names the main view model uses for the same moves.
 */
namespace EasyLayoutPrint.ViewModels.ModeType
{
    /// <summary>
    /// ページ遷移の方向
    /// </summary>
    public enum StructureOrder
    {
        Next,
        Prev,
        Reset,
        Forward = Next,
        Back = Prev,
        Home = Reset,
    }
}
