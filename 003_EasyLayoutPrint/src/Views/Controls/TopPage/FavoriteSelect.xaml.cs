/*
 * Code-behind for the favourites panel: it loads XAML with a custom context menu and an items
 * control, and hands a favourite button's row index to the view model when its tooltip opens.
 */
using System.Windows;
using System.Windows.Controls;
using EasyLayoutPrint.ViewModels.OperationAreaViewModels;

namespace EasyLayoutPrint.Views.Controls.TopPage
{
    /// <summary>
    /// FavoriteSelect.xaml の相互作用ロジック
    /// </summary>
    public partial class FavoriteSelect
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public FavoriteSelect()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Hands the hovered button's row index to ToolTipOpeningCommand, which fills the details
        /// the tooltip shows.
        /// </summary>
        private void FavoriteButton_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            (this.DataContext as FavoriteSelectAreaViewModel)?.ToolTipOpeningCommand.Execute(
                this.FavoriteItemControl.Items.IndexOf(((FrameworkElement)sender).DataContext));
        }
    }
}
