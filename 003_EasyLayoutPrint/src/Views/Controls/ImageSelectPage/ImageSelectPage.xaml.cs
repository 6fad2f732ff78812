/*
 * Image selection page of the poster mode: the guide bar with its scale choice, the documents
 * and their page thumbnails to choose from, and the page navigation buttons.
 */
using System.Windows.Controls;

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
    }
}
