/*
 * Button that keeps a wait cursor up for as long as its click handlers run.
 */
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.Common
{
    /// <summary>
    /// カスタムボタンクラス.
    /// </summary>
    public class CustomButton : Button
    {
        /// <summary>
        /// ボタンをクリック
        /// </summary>
        protected override void OnClick()
        {
            // The using block disposes the WaitCursor after every Click handler has returned,
            // including when one throws.
            using (new Utils.WaitCursor())
                base.OnClick();
        }
    }
}
