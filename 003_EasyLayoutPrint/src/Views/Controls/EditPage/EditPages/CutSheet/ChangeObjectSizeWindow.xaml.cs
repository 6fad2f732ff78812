/*
 * Backs the object-size dialog. On load, each spin box's text length is limited to the length of
 * its range maximum. After the first render, focus goes to the height box. The view model supplies
 * the ranges and the unit, and OK closes the dialog with DialogResult true. Leaving a spin box
 * runs the view model's lost-focus command for it.
 */
using System.Windows;
using System.Windows.Controls;
using EasyLayoutPrint.Utils;
using EasyLayoutPrint.Views.Behaviors;
using EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet;

namespace EasyLayoutPrint.Views.Controls.EditPage.EditPages.CutSheet
{
    /// <summary>
    /// ChangeObjectSizeWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ChangeObjectSizeWindow : Window
    {
        public ChangeObjectSizeWindow() => this.InitializeComponent();

        //--------------------------------
        // private メソッド
        //--------------------------------

        /// <summary>
        /// OKボタンを押した時のイベント
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント</param>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }

        /// <summary>
        /// ウィンドウが読み込まれた際のイベント
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント</param>
        private void MyChangeObjectSizeWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // If DataContext is not a ChangeObjectSizeWindowViewModel, no length limits are
            // applied.
            ChangeObjectSizeWindowViewModel viewModel = this.DataContext as ChangeObjectSizeWindowViewModel;
            if (viewModel != null)
            {
                // The maximum height, formatted in the current unit, sets the box's character
                // limit, since the largest allowed value gives the widest text.
                string sizeText = string.Format(SizeTextCreateUtil.ConvertViewStringFormatUnit(viewModel.ObjectHeightRange.Max, viewModel.SizeUnitType));
                int maxLength = sizeText.Length;
                //数値入力テキストボックスの最大文字入力数を設定
                SizeUnitNumberOnlyTextBoxBehavior.SetMaxLength(this.ObjectHeightSpinBox.MyNumericUpDown.numericTextBox, maxLength);

                // Width follows the same rule, using its own range maximum.
                sizeText = string.Format(SizeTextCreateUtil.ConvertViewStringFormatUnit(viewModel.ObjectWidthRange.Max, viewModel.SizeUnitType));
                maxLength = sizeText.Length;
                //数値入力テキストボックスの最大文字入力数を設定
                SizeUnitNumberOnlyTextBoxBehavior.SetMaxLength(this.ObjectWidthSpinBox.MyNumericUpDown.numericTextBox, maxLength);
            }
        }

        /// <summary>
        /// ダイアログの表示が終わった際のイベント
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント</param>
        private void MyChangeObjectSizeWindow_ContentRendered(object sender, System.EventArgs e)
        {
            //高さにフォーカス
            this.ObjectHeightSpinBox.MyNumericUpDown.Focus();
        }

        private void ObjectHeightSpinBox_LostFocus(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ChangeObjectSizeWindowViewModel)?.ObjectHeightLostFocusCommand.Execute(null);
        }

        private void ObjectWidthSpinBox_LostFocus(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ChangeObjectSizeWindowViewModel)?.ObjectWidthLostFocusCommand.Execute(null);
        }

        private void ObjectScaleSpinBox_LostFocus(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ChangeObjectSizeWindowViewModel)?.ObjectScaleLostFocusCommand.Execute(null);
        }
    }
}
