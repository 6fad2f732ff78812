/*
 * Modes and start kinds of the editor: layout mode, how the edit was reached, and how the
 * program was started. Second spellings used by the views are aliases of the same value.
 */
namespace Elp.Defines
{
    /// <summary>
    /// 編集モード
    /// </summary>
    public enum EnumModeType
    {
        /// <summary>
        /// モード未選択（トップ画面）
        /// </summary>
        Nothing = 0,
        TopPage = Nothing,
        Normal = Nothing,

        /// <summary>
        /// 写真・文書モード
        /// </summary>
        PictureDocument = 1,
        PICDOC = PictureDocument,
        PageLayout = PictureDocument,
        Layout = PictureDocument,
        PicDocN1Http = PictureDocument,

        /// <summary>
        /// フリーレイアウトモード
        /// </summary>
        FreeLayout = 2,
        FREELAYOUT = FreeLayout,
        PicDocCutSheet2 = FreeLayout,

        /// <summary>
        /// ポスターモード
        /// </summary>
        Poster = 3,
        POSTER = Poster,

        /// <summary>
        /// 印刷（どのモードモデルも設定しない）
        /// </summary>
        Print = 4,
    }

    /// <summary>
    /// 編集画面への遷移種別
    /// </summary>
    public enum TransitionMode
    {
        /// <summary>
        /// 通常（ジョブから）
        /// </summary>
        Normal = 0,

        /// <summary>
        /// プロジェクトファイルを開く
        /// </summary>
        FileOpen = 1,
        OpenProject = FileOpen,
        Project = FileOpen,
        FromTopScreen = FileOpen,

        /// <summary>
        /// ファイルの追加
        /// </summary>
        FileUpload = 2,

        /// <summary>
        /// お気に入りの適用
        /// </summary>
        Favorite = 3,

        /// <summary>
        /// 印刷履歴の復元
        /// </summary>
        History = 4,

        /// <summary>
        /// 画面を飛ばす遷移（どこからも設定されない）
        /// </summary>
        ManualLayoutEditMode = 5,
        PrintJob = 6,
        EasyLayout = 7,
    }

    /// <summary>
    /// 起動時の開始ページ
    /// </summary>
    public enum StartPage
    {
        Normal,
        Continue,
        ReceivePageSizeArg,
    }

    /// <summary>
    /// 起動元アプリケーション
    /// </summary>
    public enum StartFromAPP
    {
        Default,
        EPPE,
        Portal,
        PORTAL = Portal,
    }
}
