/*
 * Error codes handed to FLPException; the values are the codes that the application's error
 * dialog table knows (AppAnalyzeDefine.ErrorID gives the same numbers their names).
 */
namespace Elp.Util
{
    /// <summary>メッセージID</summary>
    public static class ErrMsgID
    {
        /// <summary>HDD容量不足</summary>
        public const int I_MSG_CheckDiskSpace = 94;
    }

    /// <summary>エラーコード</summary>
    public static class ErrorCode
    {
        /// <summary>画像ファイルの読み込み失敗</summary>
        public const int E_PRINT_IMAGE_NOT_LOADED = 23;
        /// <summary>予期しないエラー</summary>
        public const int E_COMMON = 91;
    }

    /// <summary>ログメッセージID</summary>
    public static class FLPMessageID
    {
        /// <summary>設定情報が未設定</summary>
        public const int IDS_MLOG_ERROR_GENERAL_NOT_SET = 91;
    }
}
