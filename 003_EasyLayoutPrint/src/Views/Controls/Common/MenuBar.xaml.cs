/*
 * Hosts the menu bar's markup; all of its content and behaviour are defined outside this class.
 */
using System.Windows;
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.Common
{
    /// <summary>
    /// MenuBar.xaml の相互作用ロジック
    /// </summary>
    public partial class MenuBar : UserControl
    {
        public MenuBar()
        {
            InitializeComponent();
        }
    }
}
