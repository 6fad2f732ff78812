/*
 * Second page of the walk-through window: its title and explanation only.
 */
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.WindowControls
{
    /// <summary>
    /// WalkThroughPage02.xaml の相互作用ロジック
    /// </summary>
    public partial class WalkThroughPage02 : Page
    {
        public WalkThroughPage02()
        {
            InitializeComponent();
        }
    }
}
