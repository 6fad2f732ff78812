/*
 * A view model that lists the favorites and keeps a selection in that list.
 */
using System.Collections.ObjectModel;
using Elp.Config;

namespace EasyLayoutPrint.ViewModels.ModalWindowViewModels.Interfaces
{
    /// <summary>
    /// お気に入り一覧を持つViewModel
    /// </summary>
    public interface IFavorite
    {
        ObservableCollection<FavoriteInfo> FavoriteCollection { get; }

        int SelectedIndex { get; set; }
    }
}
