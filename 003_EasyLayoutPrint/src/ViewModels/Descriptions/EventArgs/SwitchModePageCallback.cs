/*
 * The callback that enters a mode page with the given favorite once the data import has ended.
 */
namespace EasyLayoutPrint.ViewModels.Descriptions.EventArgs {
    /// <summary>
    /// 次ページ遷移Callback
    /// </summary>
    public delegate void SwitchModePageCallback(object sender, Elp.Config.FavoriteInfo favoriteInfo);
}
