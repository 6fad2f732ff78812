/*
 * Layout selection page of the poster mode: the choice between glued and separated pieces, and
 * the page navigation buttons.
 */
using System.Windows.Controls;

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
    }
}
