/*
 * Image selection page of the poster mode: the guide bar with its scale choice, the documents
 * and their page thumbnails to choose from, and the page navigation buttons. Loading and
 * unloading run the view model's page commands.
 */
using System.Windows;
using System.Windows.Controls;
using EasyLayoutPrint.ViewModels.PageViewModels;

namespace EasyLayoutPrint.Views.Controls.ImageSelectPage
{
    /// <summary>
    /// ImageSelectPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ImageSelectPage : Page
    {
        public ImageSelectPage()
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
