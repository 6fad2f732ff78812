/*
 * State of one dialog window: its kind, texts and icon, the progress of a progress dialog, and
 * which button closed it. OK sets IsOkButtonClicked; the cancel button sets IsCancelButtonClicked;
 * any close but OK (cancel button, the window's close box, Esc) counts as IsCancelClicked.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using EasyLayoutPrint.Properties;

namespace EasyLayoutPrint.Utils.MessageDialog.ViewModel
{
    /// <summary>
    /// Built either from a DialogMessage, with fixed texts, or from a ProgressMessage, whose later
    /// Updates change the texts. The private setters raise PropertyChanged, so an open progress
    /// window refreshes its bindings.
    /// </summary>
    public class DialogViewModel : INotifyPropertyChanged
    {
        private string title;
        private string message;
        private string detail;
        private int progressValue;
        /// <summary>
        /// Starts as true, so a modal dialog, and a progress dialog whose messages never give
        /// IsCancelEnabled, keep cancel enabled.
        /// </summary>
        private bool isCancelEnabled = true;
        /// <summary>
        /// Kept from the last message that carried one, so Updates without an action keep the one
        /// given at Show.
        /// </summary>
        private Action<ProgressMessage> cancelAction;
        /// <summary>
        /// The latest message received; Cancel passes it to the cancel action.
        /// </summary>
        private ProgressMessage progressMessage;

        public DialogViewModel(DialogMessage dialogMessage)
        {
            this.ShowDialogType = dialogMessage.DialogType;
            this.title = dialogMessage.Title;
            this.message = dialogMessage.Message;
            this.Icon = dialogMessage.Icon;
            this.Image = dialogMessage.Image;

            // 本文を持たないダイアログの本文
            switch (this.ShowDialogType)
            {
                // For these types the resource text replaces the message the caller passed, which
                // is ignored.
                case DialogType.PrintConfirmation:
                    this.message = Resources.DLGPrintConfirmation;
                    break;
                case DialogType.AppUpdateConfirmation:
                    this.message = Resources.TXBUpdateNotify;
                    break;
                case DialogType.Version:
                    // The version shown is that of the executing assembly, that is, the
                    // application itself.
                    this.message = string.Format(Resources.DLGProductVersion, Assembly.GetExecutingAssembly().GetName().Version);
                    break;
            }
        }

        public DialogViewModel(ProgressMessage progressMessage)
        {
            this.ShowDialogType = progressMessage.DialogType;
            // Goes through Update, so the Show message's texts, value and cancel action set the
            // starting state. Icon stays None and Image stays null for progress dialogs.
            this.Update(progressMessage);
        }

        public DialogType ShowDialogType { get; }

        public IconType Icon { get; }

        public Uri Image { get; }

        public string Title
        {
            get { return this.title; }
            private set { this.title = value; this.NotifyPropertyChanged(nameof(Title)); }
        }

        public string Message
        {
            get { return this.message; }
            private set { this.message = value; this.NotifyPropertyChanged(nameof(Message)); }
        }

        public string Detail
        {
            get { return this.detail; }
            private set { this.detail = value; this.NotifyPropertyChanged(nameof(Detail)); }
        }

        public int ProgressValue
        {
            get { return this.progressValue; }
            private set { this.progressValue = value; this.NotifyPropertyChanged(nameof(ProgressValue)); }
        }

        public bool IsCancelEnabled
        {
            get { return this.isCancelEnabled; }
            private set { this.isCancelEnabled = value; this.NotifyPropertyChanged(nameof(IsCancelEnabled)); }
        }

        /// <summary>OKボタンで閉じた</summary>
        public bool IsOkButtonClicked { get; set; }

        /// <summary>キャンセルボタンで閉じた</summary>
        public bool IsCancelButtonClicked { get; set; }

        /// <summary>OK以外で閉じた</summary>
        public bool IsCancelClicked
        {
            // Derived from the OK flag alone. For example, closing with Esc leaves both click
            // flags false, which gives IsCancelClicked true while IsCancelButtonClicked stays
            // false.
            get { return !this.IsOkButtonClicked; }
        }

        /// <summary>次回から表示しない</summary>
        public bool IsCheckedHideConfirm { get; set; }

        /// <summary>
        /// 進捗ダイアログの表示内容を更新する(nullの文字列は変更しない)
        /// </summary>
        public void Update(ProgressMessage progressMessage)
        {
            this.progressMessage = progressMessage;
            // The value is always applied. For example, ProgressMessage(Update, 40) sets
            // ProgressValue to 40 and, since its strings are null, leaves the title, message and
            // detail unchanged.
            this.ProgressValue = progressMessage.Value;
            if (progressMessage.CancelAction != null)
            {
                this.cancelAction = progressMessage.CancelAction;
            }
            if (progressMessage.Title != null)
            {
                this.Title = progressMessage.Title;
            }
            if (progressMessage.Message != null)
            {
                this.Message = progressMessage.Message;
            }
            if (progressMessage.Detail != null)
            {
                this.Detail = progressMessage.Detail;
            }
            if (progressMessage.IsCancelEnabled.HasValue)
            {
                // A null IsCancelEnabled, as from the (operation, value) constructor, keeps the
                // current state.
                this.IsCancelEnabled = progressMessage.IsCancelEnabled.Value;
            }
        }

        /// <summary>
        /// 進捗ダイアログのキャンセル
        /// </summary>
        public void Cancel()
        {
            // Does nothing if no message ever supplied a cancel action.
            this.cancelAction?.Invoke(this.progressMessage);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            // Raised on every set, even when the value is unchanged.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
