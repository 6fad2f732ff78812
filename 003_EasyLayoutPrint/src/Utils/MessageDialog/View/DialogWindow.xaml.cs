/*
 * The window of every dialog: message, confirmation, print and update confirmation, version, and
 * the progress dialogs (loading/saving with a running bar, printing with a percentage). Which
 * parts show depends on the dialog type of its DialogViewModel.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using EasyLayoutPrint.Utils.MessageDialog.ViewModel;

namespace EasyLayoutPrint.Utils.MessageDialog.View
{
    /// <summary>
    /// DialogWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class DialogWindow : Window
    {
        public DialogWindow()
        {
            this.InitializeComponent();
            // The parts are set when the DataContext is assigned, which happens in the creator's
            // object initializer after InitializeComponent. A DataContext that is not a
            // DialogViewModel arrives as null and leaves the layout from the XAML unchanged.
            this.DataContextChanged += (s, e) => this.ShowParts(e.NewValue as DialogViewModel);
        }

        /// <summary>
        /// ダイアログ種別に応じたボタン・チェックボックス・進捗バーの表示
        /// </summary>
        private void ShowParts(DialogViewModel vm)
        {
            if (vm == null)
            {
                return;
            }

            // Only these types change the buttons. Message, Version and None keep the XAML
            // defaults.
            switch (vm.ShowDialogType)
            {
                case DialogType.Confirmation:
                    this.CancelButton.Visibility = Visibility.Visible;
                    break;
                case DialogType.PrintConfirmation:
                    this.OkButton.Content = Properties.Resources.CMBPrint;
                    this.CancelButton.Visibility = Visibility.Visible;
                    this.HideConfirmCheckBox.Visibility = Visibility.Visible;
                    break;
                case DialogType.AppUpdateConfirmation:
                    this.CancelButton.Visibility = Visibility.Visible;
                    this.HideConfirmCheckBox.Visibility = Visibility.Visible;
                    break;
                case DialogType.Progressing:
                case DialogType.Printing:
                    this.OkButton.Visibility = Visibility.Collapsed;
                    this.CancelButton.Visibility = Visibility.Visible;
                    this.Progress.Visibility = Visibility.Visible;
                    // Loading and saving show a running bar with no known end. Printing shows a
                    // determinate bar driven by ProgressValue.
                    this.Progress.IsIndeterminate = vm.ShowDialogType == DialogType.Progressing;
                    break;
            }

            if (vm.Image != null)
            {
                // The image URI is resolved against the application pack root, so a relative
                // resource path names a file inside the application.
                this.MessageImage.Source = new BitmapImage(new Uri(new Uri("pack://application:,,,/"), vm.Image));
                this.MessageImage.Visibility = Visibility.Visible;
            }

            if (vm.Icon != IconType.None)
            {
                Icon icon = (vm.Icon == IconType.Error) ? SystemIcons.Error : SystemIcons.Information;
                // Converts the Win32 system icon handle into a WPF image source at its native
                // size.
                this.IconImage.Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                this.IconImage.Visibility = Visibility.Visible;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as DialogViewModel).IsOkButtonClicked = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as DialogViewModel;
            // A progress dialog stays open after cancel. The caller's cancel action runs, and the
            // window closes only when the caller sends a Close ProgressMessage.
            if (vm.ShowDialogType == DialogType.Progressing || vm.ShowDialogType == DialogType.Printing)
            {
                // 進捗ダイアログは呼び出し元の終了要求で閉じる
                vm.Cancel();
                return;
            }
            // Set only for the cancel button; the close box and Esc leave it false.
            vm.IsCancelButtonClicked = true;
            this.Close();
        }
    }
}
