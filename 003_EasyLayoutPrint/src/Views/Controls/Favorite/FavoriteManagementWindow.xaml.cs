/*
 * Window for managing favourites: a reorderable list, the selected favourite's contents, and
 * delete, OK and cancel buttons bound to FavoriteManagementViewModel. OK applies the typed name
 * through FixedFavoritNameCommand and closes the window, and the view model then saves the edited
 * list. Loading runs the view model's LoadedCommand.
 */
using System.Windows;
using EasyLayoutPrint.ViewModels.ModalWindowViewModels;

namespace EasyLayoutPrint.Views.Controls.Favorite
{
    /// <summary>
    /// FavoriteManagementWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FavoriteManagementWindow : Window
    {
        public FavoriteManagementWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as FavoriteManagementViewModel)?.LoadedCommand.Execute(this);
            (this.DataContext as FavoriteManagementViewModel)?.LoadedCommand.Execute(this.FavoriteListBox);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Enter leaves the focus in the name box, so the typed name is applied here, before
            // OkCommand saves the list.
            var viewModel = this.DataContext as FavoriteManagementViewModel;
            viewModel?.FixedFavoritNameCommand.Execute(viewModel.FavoriteName);
            DialogResult = true;
        }
    }
}
