/*
 * Backs the custom width dialog; once its content has first rendered, keyboard focus goes to the
 * width spin box so the user can type at once. OK closes it.
 */
using System.Windows;
using EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet;
using EasyLayoutPrint.Utils;

namespace EasyLayoutPrint.Views.Controls.EditPage.EditPages.CutSheet
{
	/// <summary>
	/// ユーザー定義サイズウィンドウ
	/// </summary>
	public partial class CustomWidthWindow : Window
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
		public CustomWidthWindow() => InitializeComponent();

        /// <summary>
        /// 画面が表示された時のイベント
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント</param>
        private void CustomSizeWindowContentRendered(object sender, System.EventArgs e)
        {
            // Focus is set on ContentRendered, after the window's content has first been drawn,
            // rather than on load.
            CustomWidthSpinBox.MyNumericUpDown.Focus();
        }

        /// <summary>
        /// 画面がロードされた時のイベント
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント</param>
        private void MyCustomSizeWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
