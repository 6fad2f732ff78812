/*
 * A progress dialog request: Show opens it, Update changes what is given (a null text stays as
 * it was), Close closes it. CancelAction runs when its cancel button is pressed.
 */
using System;

namespace EasyLayoutPrint.Utils.MessageDialog
{
    /// <summary>
    /// 進捗ダイアログの表示・更新・終了要求
    /// </summary>
    public class ProgressMessage
    {
        /// <summary>
        /// 進捗ダイアログを表示する
        /// </summary>
        public ProgressMessage(DialogType dialogType, Action<ProgressMessage> cancelAction, string title, string message)
            : this(DialogOperation.Show, 0, dialogType, cancelAction, title, message, true)
        {
        }

        /// <summary>
        /// 進捗ダイアログを更新する
        /// </summary>
        public ProgressMessage(DialogOperation operation, int value, DialogType dialogType, Action<ProgressMessage> cancelAction,
                               string title, string message, bool isCancelEnabled)
        {
            this.Operation = operation;
            this.Value = value;
            this.DialogType = dialogType;
            this.CancelAction = cancelAction;
            this.Title = title;
            this.Message = message;
            this.IsCancelEnabled = isCancelEnabled;
        }

        /// <summary>
        /// 進捗値の更新、または終了
        /// </summary>
        public ProgressMessage(DialogOperation operation, int value)
        {
            this.Operation = operation;
            this.Value = value;
        }

        /// <summary>
        /// 進捗値と表示内容(詳細)を更新する
        /// </summary>
        public ProgressMessage(int value, string title, string message, string detail, bool isCancelEnabled)
        {
            this.Operation = DialogOperation.Update;
            this.Value = value;
            this.Title = title;
            this.Message = message;
            this.Detail = detail;
            this.IsCancelEnabled = isCancelEnabled;
        }

        public DialogOperation Operation { get; }

        public int Value { get; }

        public DialogType DialogType { get; } = DialogType.Progressing;

        public Action<ProgressMessage> CancelAction { get; }

        public string Title { get; }

        public string Message { get; }

        public string Detail { get; }

        /// <summary>
        /// キャンセルボタンの有効状態(null:変更しない)
        /// </summary>
        public bool? IsCancelEnabled { get; }
    }
}
