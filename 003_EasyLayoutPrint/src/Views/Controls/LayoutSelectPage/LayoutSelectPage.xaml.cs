/*
 * Layout selection page of the poster mode: the choice between glued and separated pieces, and
 * the page navigation buttons. Loading and unloading run the view model's page commands.
 */
using System.Windows;
using System.Windows.Controls;
using EasyLayoutPrint.ViewModels.PageViewModels;

namespace EasyLayoutPrint.Views.Controls.LayoutSelectPage
{
    /// <summary>
    /// LayoutSelectPage.xaml の相互作用ロジック
    /// </summary>
    public partial class LayoutSelectPage : Page
    {
        public LayoutSelectPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as MainPageViewModelBase)?.PageLoadedCommand.Execute(this);
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as MainPageViewModelBase)?.PageUnloadedCommand.Execute(this);
        }
    }
}
