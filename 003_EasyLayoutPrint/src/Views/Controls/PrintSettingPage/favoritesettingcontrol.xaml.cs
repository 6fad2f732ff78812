/*
 * Code-behind for a favorite-settings panel; it only loads its XAML and holds no state.
 */
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.PrintSettingPage
{
    /// <summary>
    /// Interaction logic for FavoriteSettingControl.xaml
    /// </summary>
    public partial class FavoriteSettingControl : UserControl
    {
        public FavoriteSettingControl()
        {
            InitializeComponent();
        }
    }
}
