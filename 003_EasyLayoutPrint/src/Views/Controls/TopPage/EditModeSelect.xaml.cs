/*
 * Code-behind for the edit mode panel, which stacks a printer selector and three mode buttons; it
 * only loads XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.TopPage
{
    /// <summary>
    /// EditModeSelect.xaml の相互作用ロジック
    /// </summary>
    public partial class EditModeSelect
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EditModeSelect()
        {
            this.InitializeComponent();
        }
    }
}
