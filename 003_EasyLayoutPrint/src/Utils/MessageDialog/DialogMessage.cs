/*
 * A modal dialog request: title, kind, text, icon and an optional picture. Response holds the dialog's view model once
 * the dialog has closed, so the callback reads which button was pressed.
 */
using System;

namespace EasyLayoutPrint.Utils.MessageDialog
{
    /// <summary>
    /// モーダルダイアログの表示要求
    /// </summary>
    public class DialogMessage
    {
        public DialogMessage(string title, DialogType dialogType, string message, IconType icon)
        {
            this.Title = title;
            this.DialogType = dialogType;
            this.Message = message;
            this.Icon = icon;
        }

        public DialogMessage(string title, DialogType dialogType, string message, Uri image, IconType icon)
            : this(title, dialogType, message, icon)
        {
            this.Image = image;
        }

        public string Title { get; }

        public DialogType DialogType { get; }

        public string Message { get; }

        public IconType Icon { get; }

        /// <summary>
        /// 本文に添える画像(アプリケーションのリソース)
        /// </summary>
        public Uri Image { get; }

        /// <summary>
        /// 閉じたダイアログのViewModel(DialogViewModel)
        /// </summary>
        public object Response { get; set; }
    }
}
