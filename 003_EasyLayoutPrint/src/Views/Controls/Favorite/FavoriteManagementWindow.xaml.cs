/*
 * Window for managing favourites: a reorderable list, the selected favourite's contents, and
 * delete, OK and cancel buttons bound to FavoriteManagementViewModel. OK closes the window after
 * the view model has saved the edited list. Loading runs the view model's LoadedCommand.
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
            DialogResult = true;
        }
    }
}
