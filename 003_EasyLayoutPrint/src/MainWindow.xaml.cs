/*
 * The main window: creates MainViewModel, lends it the frame's NavigationService and shows the
 * top page, hands its Loaded, StateChanged, Closing and drop events to the view model, runs the
 * start-up questions (privacy settings, walk-through guide, update notice), and answers every
 * dialog messenger: a DialogMessage with a modal DialogWindow, a ProgressMessage by opening,
 * updating or closing the progress DialogWindow.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using EasyLayoutPrint.Utils.MessageDialog;
using EasyLayoutPrint.Utils.MessageDialog.View;
using EasyLayoutPrint.Utils.MessageDialog.ViewModel;
using EasyLayoutPrint.ViewModels;
using EasyLayoutPrint.Views.Controls.TopPage;

namespace EasyLayoutPrint
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>表示中の進捗ダイアログ</summary>
        private DialogWindow progressWindow;

        /// <summary>
        /// Messenger.Raised is static, and this window subscribes before MainViewModel exists, so
        /// dialogs raised while the view model is built or the top page is switched in still reach
        /// OnMessengerRaised. Those early dialogs get no owner, because the window is not yet
        /// visible.
        /// </summary>
        public MainWindow()
        {
            this.InitializeComponent();
            Messenger.Raised += this.OnMessengerRaised;

            var vm = new MainViewModel();
            this.DataContext = vm;
            vm.Navi = this.MainFrame.NavigationService;
            vm.SwitchPage(new TopPage { DataContext = vm.TopVM });
        }

        /// <summary>
        /// Casts DataContext on every access, so if DataContext is ever set to something other than
        /// MainViewModel, this throws InvalidCastException.
        /// </summary>
        private MainViewModel ViewModel
        {
            get { return (MainViewModel)this.DataContext; }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // 通常起動(引数なし)でガイドを非表示にしていなければ、起動時にガイドを表示する
            this.ViewModel.IsShowGuideStartApp = !this.ViewModel.IsSkipGuideWindow && App.CommandLineArgs.Count == 0;
            this.ViewModel.LoadedCommand.Execute(this);

            // The start-up questions run in a fixed order: privacy settings, then the walk-through
            // guide, then the update notice.
            if (this.ViewModel.IsShowPrivacySettingWindow())
            {
                this.ViewModel.OnUsageSurvey(this, EventArgs.Empty);
            }
            if (this.ViewModel.IsShowGuideStartApp)
            {
                this.ViewModel.OnWalkThrough(this, EventArgs.Empty);
            }
            this.ViewModel.AppUpdateConfirm();
        }

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            this.ViewModel.StateChangedCommand.Execute(this);
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            this.ViewModel.OnClosing(e);
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            // The static event would otherwise keep a reference to this closed window and keep
            // routing dialog requests to it.
            Messenger.Raised -= this.OnMessengerRaised;
        }

        private void MainWindow_Drop(object sender, DragEventArgs e)
        {
            this.ViewModel.OnDragAndDrop(sender, e);
        }

        /// <summary>
        /// ダイアログ表示要求に応える
        /// </summary>
        private void OnMessengerRaised(object message)
        {
            var dialogMessage = message as DialogMessage;
            if (dialogMessage != null)
            {
                // ShowDialog blocks until the user closes the dialog. Response is filled only
                // after that, and Messenger.Raise runs its callback after this handler returns, so
                // the callback can read which button was pressed.
                var dialogVM = new DialogViewModel(dialogMessage);
                var window = new DialogWindow { DataContext = dialogVM, Owner = this.GetActiveWindow() };
                window.ShowDialog();
                dialogMessage.Response = dialogVM;
                return;
            }

            var progressMessage = message as ProgressMessage;
            if (progressMessage == null)
            {
                // Messages of any other type are ignored.
                return;
            }
            switch (progressMessage.Operation)
            {
                case DialogOperation.Show:
                    // Only one progress window is tracked: a second Show closes the first and
                    // replaces it. Show is modeless, so the caller keeps running while the window
                    // is open.
                    this.progressWindow?.Close();
                    this.progressWindow = new DialogWindow { DataContext = new DialogViewModel(progressMessage), Owner = this.GetActiveWindow() };
                    this.progressWindow.Show();
                    break;
                case DialogOperation.Update:
                    (this.progressWindow?.DataContext as DialogViewModel)?.Update(progressMessage);
                    break;
                case DialogOperation.Close:
                    this.progressWindow?.Close();
                    // Cleared so that later Updates are ignored and the next Show does not close a
                    // window that is already closed.
                    this.progressWindow = null;
                    break;
            }
        }

        /// <summary>
        /// ダイアログの親(アクティブなウィンドウ、なければ表示済みのメインウィンドウ)
        /// </summary>
        private Window GetActiveWindow()
        {
            // The progress window is skipped so that a modal dialog raised during a long task is
            // not owned by a window that a Close request may remove. WPF rejects an Owner that has
            // never been shown, so the fallback is this window only when it is visible, and
            // otherwise null.
            return Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != this.progressWindow)
                ?? (this.IsVisible ? this : null);
        }
    }
}
