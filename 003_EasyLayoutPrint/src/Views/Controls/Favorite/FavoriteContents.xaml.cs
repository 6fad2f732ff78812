/*
 * Shows one favourite's name, printer, mode and the edit and print settings it holds; the
 * registration and management windows both use it with their favourite view model as DataContext.
 * Leaving the name box hands the typed name to the view model's FixedFavoritNameCommand.
 */
using System.Windows;
using System.Windows.Controls;
using EasyLayoutPrint.ViewModels.ModalWindowViewModels;

namespace EasyLayoutPrint.Views.Controls.Favorite
{
    /// <summary>
    /// FavoriteContents.xaml の相互作用ロジック
    /// </summary>
    public partial class FavoriteContents : UserControl
    {
        public FavoriteContents()
        {
            InitializeComponent();
        }

        private void FavoriteNameText_LostFocus(object sender, RoutedEventArgs e)
        {
            (this.DataContext as FavoriteContentsViewModelBase)?.FixedFavoritNameCommand?.Execute(this.FavoriteNameText.Text);
        }
    }
}
