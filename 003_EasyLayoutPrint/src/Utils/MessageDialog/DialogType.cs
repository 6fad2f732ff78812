/*
 * The kinds of dialog, the icon beside the text, and what a progress message does to the open
 * progress dialog.
 */
namespace EasyLayoutPrint.Utils.MessageDialog
{
    /// <summary>
    /// ダイアログ種別
    /// </summary>
    public enum DialogType
    {
        None,
        /// <summary>OKのみ</summary>
        Message,
        /// <summary>OK・キャンセル</summary>
        Confirmation,
        /// <summary>印刷確認(次回から表示しない)</summary>
        PrintConfirmation,
        /// <summary>アップデート通知(次回から表示しない)</summary>
        AppUpdateConfirmation,
        /// <summary>バージョン情報</summary>
        Version,
        /// <summary>読込・保存中(キャンセル可)</summary>
        Progressing,
        /// <summary>印刷中(進捗バー・キャンセル可)</summary>
        Printing,
    }

    /// <summary>
    /// アイコン種別
    /// </summary>
    public enum IconType
    {
        None,
        Information,
        Error,
    }

    /// <summary>
    /// 進捗ダイアログの操作
    /// </summary>
    public enum DialogOperation
    {
        Show,
        Update,
        Close,
    }
}
