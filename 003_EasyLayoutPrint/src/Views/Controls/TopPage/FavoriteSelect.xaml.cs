/*
 * Code-behind for the favourites panel; it only loads XAML with a custom context menu and an items
 * control.
 */
using System.Windows;
using System.Windows.Controls;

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
    }
}
