/*
 * First page of the walk-through window: its title and explanation only.
 */
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.WindowControls
{
    /// <summary>
    /// WalkThroughPage01.xaml の相互作用ロジック
    /// </summary>
    public partial class WalkThroughPage01 : Page
    {
        public WalkThroughPage01()
        {
            InitializeComponent();
        }
    }
}
