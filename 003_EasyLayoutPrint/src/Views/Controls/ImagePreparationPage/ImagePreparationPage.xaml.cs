/*
 * Code-behind for the image preparation page; it only loads XAML whose root is an empty grid.
 */
using System.Windows;
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.ImagePreparationPage
{
    /// <summary>
    /// ImagePreparationPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ImagePreparationPage : Page
    {
        public ImagePreparationPage()
        {
            InitializeComponent();
        }
    }
}
