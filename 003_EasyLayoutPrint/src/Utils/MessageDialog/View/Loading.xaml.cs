/*
 * Code-behind for a loading user control whose constructor only loads its XAML via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace EasyLayoutPrint.Utils.MessageDialog.View
{
    /// <summary>
    /// Loading.xaml の相互作用ロジック
    /// </summary>
    public partial class Loading : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Loading()
        {
            this.InitializeComponent();
        }
    }
}
