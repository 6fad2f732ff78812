/*
 * Collects what project file handling and print history handling share: the project file
 * extension, the history limits of 20 records and 120-character names, the XML and folder names
 * inside a project's work folder, the read-confirm callback with its prompt kinds, the read and
 * write result codes, and file version 1.0. ReadConfirmCallback receives a ReadELEFileConfirm
 * value and returns true to go on reading or false to stop. The project timeout of 1800000 ms is
 * 30 minutes; checked every 1000 ms, that is up to 1800 checks.
 */
using System.IO;
using System.Windows.Media;

namespace Elp.Defines
{
    /// <summary>
    /// The const members are copied into the code that uses them when that code is compiled, so
    /// changing one means rebuilding every user. The static readonly paths and brushes are built
    /// when this class first initializes, and HISTORY_FOLDER_PATH and WORK_FOLDER_PATH copy the
    /// DirectoryDefine values at that moment. The Open and Save work folders sit under the per-user
    /// program-data folder. The read results Success and Success_DataOnly both mean the read went
    /// through; the others are a cancel or failures.
    /// </summary>
    public static class ELEFileDefine
    {
        #region 拡張子

        /// <summary> 拡張子 </summary>
        public const string FILE_EXTENTION = ".elep";

        #endregion

        #region 履歴ファイル、その他ファイル名

        /// <summary> 印刷履歴ファイル最大保持数 </summary>
        public const int RECORDS_MAX_HISTORY = 20;

        /// <summary> 印刷履歴ファイル名保存文字数 </summary>
        public const int PRINT_HISTORY_FILE_NAME_SAVE_MAX_LENGTH = 120;

        /// <summary> 印刷履歴フォルダパス </summary>
        public static readonly string HISTORY_FOLDER_PATH = DirectoryDefine.PRINT_HISTORY_DIRECTORY_PATH;
        /// <summary> 印刷履歴情報ファイル名 </summary>
        public const string ELE_PRINT_HISTORY_INFO = "PrintHistoryInfo.xml";
        /// <summary> 印刷履歴ファイル情報ファイル名 </summary>
        public const string ELE_HISTORY_FILE_INFO_NAME = "ELEHistoryFileInfo.xml";
        /// <summary> ELEファイル情報ファイル名 </summary>
        public const string ELE_INFO_FILE_NAME = "ELEFileInfo.xml";
        /// <summary> ELE設定情報ファイル名 </summary>
        public const string ELE_SETTING_INFO_FILE_NAME = "ELESettingInfo.xml";
        /// <summary> ELE ALM設定情報ファイル名 </summary>
        public const string ELE_ALM_SETTING_INFO_FILE_NAME = "ELEALMSettingInfo.xml";
        /// <summary> ELE CPPT情報ファイル名 </summary>
        public const string ELE_CPPT_INFO_FILE_NAME = "ELECpptInfo.xml";
        /// <summary> ELE ページ情報ファイル名 </summary>
        public const string ELE_PAGE_INFO_FILE_NAME = "PageInfo.xml";
        /// <summary> 作業フォルダ（設定） </summary>
        public const string ELE_SETTING_FOLDER_NAME = "Settings";
        /// <summary> 作業フォルダ（オブジェクト） </summary>
        public const string ELE_DATA_FOLDER_NAME = "Datas";
        /// <summary> 作業フォルダ（ロールバック） </summary>
        public const string ELE_ROLLBACK_DATA_FOLDER_NAME = "Rollback";
        /// <summary> 印刷履歴サムネイルファイル名 </summary>
        public const string ELE_HISTORY_THUMBNAIL = "Thumbnail.png";       

        #endregion

        #region プロジェクトリロードやインポートの際の確認ダイアログ表示

        /// <summary>
        /// ファイル読込の確認ダイアログ表示処理
        /// </summary>
        /// <param name="confirmType"></param>
        /// <returns>確認結果(true：読み込み継続、false：読み込み中断)</returns>
        public delegate bool ReadConfirmCallback(ELEFileDefine.ReadELEFileConfirm confirmType);

        /// <summary>
        /// 確認メッセージ番号
        /// </summary>
        public enum ReadELEFileConfirm
        {
            /// <summary>
            /// プリンタ未検出
            /// </summary>
            PrinterNotFound,

            /// <summary>
            /// プリンタのマージン設定不一致
            /// </summary>
            PrinterMarginMismatch,

            IsDifferentAppVersion = PrinterNotFound,
            IsOldFileVersion = PrinterMarginMismatch,
        }

        #endregion

        #region ファイル処理結果

        /// <summary>
        /// 読み込み結果
        /// </summary>
        public enum ReadELEFileResult
        {
            /// <summary>
            /// 成功
            /// </summary>
            Success,
            /// <summary>
            /// 成功（データのみ）
            /// </summary>
            Success_DataOnly,
            /// <summary>
            /// 中断
            /// </summary>
            Cancel,
            /// <summary>
            /// 一般エラー
            /// </summary>
            GeneralError,
            /// <summary>
            /// 不正なファイル
            /// </summary>
            InvalidFileError,
            /// <summary>
            /// 上位バージョン
            /// </summary>
            UpperVersionError,
            /// <summary>
            /// タイムアウト
            /// </summary>
            Timeout = GeneralError,

            Normal = Success,
            NotPrintEditData = Success_DataOnly,
            ToolLowerVersionELEP = InvalidFileError,
            ToolUpperVersionELEP = UpperVersionError,
        }

        /// <summary>
        /// 保存結果
        /// </summary>
        public enum WriteELEFileResult
        {
            /// <summary>
            /// 成功
            /// </summary>
            Success,
            /// <summary>
            /// 中断
            /// </summary>
            Cancel,
            /// <summary>
            /// 一般エラー
            /// </summary>
            GeneralError,
            /// <summary>
            /// ディスク容量不足
            /// </summary>
            DiskFullError,
            /// <summary>
            /// タイムアウト
            /// </summary>
            Timeout = GeneralError,

            Normal = Success,
            FailureOfStartCreatingProject = DiskFullError,
        }

        #endregion

        #region ELEファイルメジャーバージョン

        /// <summary>
        /// 1
        /// </summary>
        public const int FILE_MAJOR_VERSION_1 = 1;

        /// <summary>
        /// 0
        /// </summary>
        public const int FILE_MINOR_VERSION_0 = 0;

        /// <summary>
        /// ファイルバージョン　現在対応しているメジャーバージョン
        /// </summary>
        public const int CURRENT_FILE_MAJOR_VERSION = FILE_MAJOR_VERSION_1;

        /// <summary>
        /// ファイルバージョン　現在対応しているマイナーバージョン
        /// </summary>
        public const int CURRENT_FILE_MINOR_VERSION = FILE_MINOR_VERSION_0;

        #endregion

        #region プロジェクトファイルタイムアウト

        /// <summary> プロジェクトの最大操作時間(ミリ秒) </summary>
        public const int PROJECT_FILE_TIMEOUT = 1800000;

        /// <summary> プロジェクトの最大操作時間の確認間隔(ミリ秒) </summary>
        public const int PROJECT_FILE_TIMEOUT_CHECK_INTERVAL = 1000;

        #endregion

        #region PrintHistoryで使用する定数

        /// <summary> サムネイル画像の大きさ </summary>
        public const double PRINT_HISTORY_THUMBNAIL_SIZE = 300.0;

        /// <summary> 印刷履歴のページ分割枠線の太さ </summary>
        public const double PRINT_HISTORY_THUMBNAIL_POSTER_SEPERATED_BORDER_LINE_THICKNESS = 1.0;

        /// <summary> 印刷履歴のページ分割枠線 </summary>
        public static readonly SolidColorBrush PRINT_HISTORY_THUMBNAIL_POSTER_SEPERATED_BORDER_LINE_BRUSH = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00A1E0"));
        /// <summary> 印刷履歴のページ分割ガップ背景 </summary>
        public static readonly SolidColorBrush PRINT_HISTORY_THUMBNAIL_POSTER_GAP_BACKGROUND_BRUSH = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF7E7E7E"));

        #endregion

		#region 作業フォルダ

		/// <summary> 作業フォルダ </summary>
		public static readonly string WORK_FOLDER_PATH = DirectoryDefine.PROGRAM_DATA_DIRECTORY;

		/// <summary> 作業フォルダ（開く） </summary>
		public static readonly string WORK_OPEN_FOLDER_PATH = Path.Combine(WORK_FOLDER_PATH, "Open");

		/// <summary> 作業フォルダ（保存） </summary>
		public static readonly string WORK_SAVE_FOLDER_PATH = Path.Combine(WORK_FOLDER_PATH, "Save");

		/// <summary> 作業フォルダルート（保存） </summary>
		public static readonly string WORK_SAVE_PROJECT_ROOT_FOLDER_PATH = "prj";


		#endregion

        #region イベント

        /// <summary>
        /// プロジェクトファイル系一時ファイルの削除処理デリゲート。
        /// </summary>
        public delegate void ManagementFilesClearDelegate();

        #endregion

        #region XMLのタグ名

        /// <summary> XMLのタグ名 </summary>
        public const string TAG_SETTING_INFO_ROOT = "ELESettingInfo";
        /// <summary> XMLのタグ名 </summary>
        public const string TAG_ALM_SETTING_INFO_ROOT = "ELEALMSettingInfo";
        /// <summary> XMLのタグ名 </summary>
        public const string TAG_CPPT_INFO_ROOT = "ELECpptInfo";
        /// <summary> XMLのタグ名 </summary>
        public const string TAG_PAGE_INFO_ROOT = "PageInfo";

        #endregion

    }
}
