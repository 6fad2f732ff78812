/*
 * Carries the favourite collection together with the entry to remove from it. Both references are
 * passed as given, so handlers act on the caller's live collection.
 */
using System;
using System.Collections.ObjectModel;
using Elp.Config;

namespace EasyLayoutPrint.ViewModels.Descriptions.EventArgs
{
    public class DeleteFavoriteEventArgs : System.EventArgs
    {
        public DeleteFavoriteEventArgs(ObservableCollection<FavoriteInfo> favoriteCollection, FavoriteInfo favoriteInfo)
        {
            // Stores references, not copies; removing through FavoriteCollection changes the
            // caller's collection.
            FavoriteCollection = favoriteCollection;
            DeleteFavoriteInfo = favoriteInfo;
        }
        public ObservableCollection<FavoriteInfo> FavoriteCollection { get; private set; }
        public FavoriteInfo DeleteFavoriteInfo { get; private set; }
    }
}
