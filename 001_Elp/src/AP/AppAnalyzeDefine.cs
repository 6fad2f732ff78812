/*
 * Holds the fixed strings and numbers used to report app usage to Google Analytics 4. These cover
 * the measurement identity, the dispatch interval, the config file location and its consent
 * values, the names of screens, events, parameters, parameter values and user properties, and the
 * numeric error codes. Everything is a constant, a static readonly field or an enum member, and
 * the nested classes only group names and hold no state. Callers match or build texts from these
 * exact values, so changing one changes every text derived from or compared with it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace Elp.AP
{
    /// <summary>
    /// Google Analytics 定数
    /// </summary>
    public class AppAnalyzeDefine
    {
        /// <summary>
        /// Google Analytics 4 参照定数
        /// </summary>
        /// <remarks>
        /// 詳細はGA4プロジェクト設定 > ストリーミング対象 > データストリームの取得 > スクリーンネーム > Measurement ID/API secret key
        /// https://support.google.com/analytics/answer/9339172
        /// https://support.google.com/analytics/answer/9814495
        /// </remarks>
        /// <note>
        /// app_name:Easy-Layout Editor
        /// </note>
        public const string APPLICATION_NAME = "Easy-Layout Editor";
        /// <summary>
        /// Being const, this value and the measurement ID are copied into each assembly that reads
        /// them when that assembly is compiled, so a new value takes effect there only after
        /// recompiling it. The static readonly fields below are read at run time instead.
        /// </summary>
        public const string APISECRET_CODE = "YOUR_API_SECRET";
        /// <summary>
        /// The API secret and the measurement ID must belong to the same GA4 data stream for the
        /// measurement protocol to accept hits.
        /// </summary>
        public const string MEASUREMENT_ID = "YOUR_MEASUREMENT_ID";



        /// <summary>
        /// 送信間隔 (GA4検証 ： 10秒)
        /// </summary>
        public const int DISPATCH_INTERVAL = 10;


        /// <summary>
        /// APファイル定義
        /// </summary>
        public static class APConfigDefine
        {
            /// <summary>
            /// APファイル定義
            /// </summary>
            public static readonly string AP_CONFIG_FILE_NAME = "APConfig.xml";
            /// <summary>
            /// This is static readonly rather than const because Path.Combine must run at type
            /// initialization. Static fields initialize in text order, so AP_CONFIG_FILE_NAME must
            /// stay above this field. Otherwise Path.Combine receives null and throws, which
            /// surfaces as a TypeInitializationException on first use of the class.
            /// </summary>
            public static readonly string AP_CONFIG_FILE_PATH = Path.Combine(Elp.Defines.DirectoryDefine.CONFIG_DIRECTORY_PATH, AP_CONFIG_FILE_NAME);
            /// <summary>
            /// The same directory that holds the config file, so local storage and the config file
            /// share one folder.
            /// </summary>
            public static readonly string AP_LOCAL_STORAGE_PATH = Elp.Defines.DirectoryDefine.CONFIG_DIRECTORY_PATH;

            /// <summary>
            /// 同意設定
            /// </summary>
            public static readonly string AGREEMENT_NONE = "0";
            /// <summary>
            /// The consent states are strings, not numbers, so a read value must equal the text
            /// exactly. For example, "01" or " 1" matches none of the three states.
            /// </summary>
            public static readonly string AGREEMENT_AGREE = "1";
            public static readonly string AGREEMENT_DISAGREE = "2";

            /// <summary>
            /// ライセンス規約バージョン
            /// </summary>
            public static readonly string AGREEMENT_VER = "1.0";
        }

        /// <summary>
        /// アプリケーション有効化・無効化定義
        /// </summary>
        public static class AppAnalyzeDef
        {
            /// <summary>
            /// ジョブ名
            /// </summary>
            public static readonly string EPPE_JOB_NAME = "Selnevel Easy-PhotoPrint Editor";
        }
        /// <summary>
        /// アプリケーション画面一覧
        /// </summary>
        public class AppScreenName
        {
            /// <summary>
            /// TOP画面
            /// </summary>
            public const string Top = "Top";

            /// <summary>
            /// ガイドページ
            /// </summary>
            public const string Guide = "Guide";

            /// <summary>
            /// データ収集ガイドページ
            /// </summary>
            public const string DataEntry_Guide = "DataEntry_Guide";

            /// <summary>
            /// ライセンス規約
            /// </summary>
            public const string License_Agreement = "License_Agreement";

            /// <summary>
            /// 原稿・イラスト等選択画面
            /// </summary>
            public const string SelectImage = "SelectImage";

            /// <summary>
            /// プロジェクトファイルを開く
            /// </summary>
            public const string ProjectFileOpen = "ProjectFileOpen";

            /// <summary>
            /// プロジェクトを保存
            /// </summary>
            public const string ProjectFileSave = "ProjectFileSave";

            /// <summary>
            /// オプション画面
            /// </summary>
            public const string Option = "Option";

            /// <summary>
            /// よく使うレイアウトの編集画面
            /// </summary>
            public const string FavoriteEdit = "Favorite_Edit";

            /// <summary>
            /// よく使うレイアウトの登録画面
            /// </summary>
            public const string FavoriteRegistration = "Favorite_Registration";

            /// <summary>
            /// よく使うレイアウトの操作作法画面
            /// </summary>
            public const string FavoriteFlow = "Favorite_Flow";

            /// <summary>
            /// 原稿・イラスト等の配置先の画像・イラスト等選択画面
            /// </summary>
            public const string PosterImageSelect = "Poster_ImageSelect";

            /// <summary>
            /// 原稿・イラスト等の配置先のレイアウト選択画面
            /// </summary>
            public const string PosterLayoutSelect = "Poster_LayoutSelect";

            /// <summary>
            /// ポスターの編集画面
            /// </summary>
            public const string PosterEdit = "Poster_Edit";

            /// <summary>
            /// ポスター印刷設定確認画面
            /// </summary>
            public const string PosterPrintSetting = "Poster_PrintSetting";

            /// <summary>
            /// ポスター印刷設定確認画面（印刷後）
            /// </summary>
            public const string PosterPrintSetting_After_Print = "Poster_PrintSetting_After_Print";

            /// <summary>
            /// ページレイアウト冊子の編集画面
            /// </summary>
            public const string PagelayoutEdit = "Pagelayout_Edit";

            /// <summary>
            /// ページレイアウト冊子印刷設定確認画面
            /// </summary>
            public const string PagelayoutPrintSetting = "Pagelayout_PrintSetting";

            /// <summary>
            /// ページレイアウト冊子印刷設定確認画面（印刷後）
            /// </summary>
            public const string PagelayoutPrintSetting_After_Print = "Pagelayout_PrintSetting_After_Print";

            /// <summary>
            /// フリーレイアウト冊子の編集画面
            /// </summary>
            public const string FreelayoutEdit = "Freelayout_Edit";

            /// <summary>
            /// フリーレイアウト冊子印刷設定確認画面
            /// </summary>
            public const string FreelayoutPrintSetting = "Freelayout_PrintSetting";

            /// <summary>
            /// フリーレイアウト冊子印刷設定確認画面（印刷後）
            /// </summary>
            public const string FreelayoutPrintSetting_After_Print = "Freelayout_PrintSetting_After_Print";

            /// <summary>
            /// 画像・ポスター印刷画面
            /// </summary>
            public const string Direct_Poster = "Direct_Poster";

            /// <summary>
            /// These fragments build screen names by concatenation. Poster plus EditPage gives
            /// "Poster_Edit", the value of PosterEdit. Poster plus PrintSetting plus AfterPrint
            /// gives "Poster_PrintSetting_After_Print". Each prefix carries its trailing underscore
            /// and AfterPrint its leading one, so no separator is added between parts.
            /// </summary>
            public const string PageLayout = "PageLayout_";
            public const string FreeLayout = "FreeLayout_";
            public const string Poster = "Poster_";
            public const string EditPage = "Edit";
            /// <summary>
            /// This camel-case screen fragment is a different string from the event named
            /// PrintSetting in AppEventName, whose value is "print_setting".
            /// </summary>
            public const string PrintSetting = "PrintSetting";
            /// <summary>
            /// Appended to a prefix, this and LayoutSelect give the two selection screens, for
            /// example "Poster_LayoutSelect" for PosterLayoutSelect.
            /// </summary>
            public const string ImageSelect = "ImageSelect";
            public const string LayoutSelect = "LayoutSelect";
            /// <summary>
            /// Goes last, after PrintSetting, to name the after-print variant of a print setting
            /// screen.
            /// </summary>
            public const string AfterPrint = "_After_Print";

        }

        /// <summary>
        /// アプリケーションパラメータ値
        /// </summary>
        public class AppParameterValue
        {
            /// <summary>
            /// These values are PascalCase while the parameter names are lower snake case. String
            /// comparison is case-sensitive, so a value must be matched with its exact case.
            /// </summary>
            public const string Project = "Project";
            public const string OverlapPoster = "OverlapPoster";
            public const string TilePoster = "TilePoster";
            public const string PageLayout = "PageLayout";
            public const string FreeLayout = "FreeLayout";
            public const string LongEdge = "LongEdge";
            public const string ShortEdge = "ShortEdge";
            public const string Print = "Print";
            public const string NotPrint = "NotPrint";
            public const string Warning = "Warning";
            public const string Error = "Error";
            /// <summary>
            /// The identifier ON is upper case but its value is "On", and OFF likewise yields
            /// "Off". Code that compares or filters on text must use the values, not the
            /// identifiers.
            /// </summary>
            public const string ON = "On";
            public const string Auto = "Auto";
            public const string Manual = "Manual";
            public const string OFF = "Off";
            public const string Color = "Color";
            public const string Mono = "Mono";
            public const string OK = "OK";
            public const string Cancel = "Cancel";
            public const string Direct = "Direct";
            public const string VirtualDriver = "VirtualDriver";
            public const string StandAlone = "StandAlone";
            public const string ProjectFile = "ProjectFile";
            public const string HistoryFile = "HistoryFile";
            public const string EPPE = "EPPE";
            public const string CISC = "CISC";
        }

        /// <summary>
        /// 一方計測アプリケーションパラメータ名
        /// </summary>
        public class AppParameterName
        {
            /// <summary>
            /// 印刷枚数
            /// </summary>
            public const string Print_Count = "print_count";

            /// <summary>
            /// コピー枚数
            /// </summary>
            public const string Copy_Count = "copy_count";

            /// <summary>
            /// 印刷モード
            /// </summary>
            public const string Mode = "mode";

            /// <summary>
            /// プリント名
            /// </summary>
            public const string Printer_Name = "printer_name";

            /// <summary>
            /// 印刷用紙サイズ
            /// </summary>
            public const string Media_Type = "media_type";

            /// <summary>
            /// mode：フチあり/フチなし
            /// </summary>
            public const string Borderless = "borderless";

            /// <summary>
            /// カラーモード
            /// </summary>
            public const string Color_Mode = "color_mode";

            /// <summary>
            /// 両面印刷
            /// </summary>
            public const string Duplex = "duplex";

            /// <summary>
            /// 綴じ方向
            /// </summary>
            public const string Binding = "binding";

            /// <summary>
            /// 合計サイズ
            /// </summary>
            public const string Total_size = "total_size";

            /// <summary>
            /// 印刷品位
            /// </summary>
            public const string Print_Grade = "print_grade";
            /// <summary>
            /// 最終ページレイアウト単位
            /// </summary>
            public const string Page_Layout = "page_layout";

            /// <summary>
            /// 分割数
            /// </summary>
            public const string Division_Num = "division_num";

            /// <summary>
            /// ページ追加方法
            /// </summary>
            public const string Transition_Type = "transition_type";

            /// <summary>
            /// 使用された写真・イラスト数
            /// </summary>
            public const string Object_Num = "object_num";

            /// <summary>
            /// 編集したページ数
            /// </summary>
            public const string Page_Num = "page_num";
            
            /// <summary>
            /// 「原稿・イラスト等入力」数
            /// </summary>
            public const string Input_Data_Num = "input_data_num";

            /// <summary>
            /// 原稿・イラスト等の取り込み元
            /// </summary>
            public const string Launch_Mode = "launch_mode";

            /// <summary>
            /// ファイル種別
            /// </summary>
            public const string FileType = "file_type";

            /// <summary>
            /// 「よく使うレイアウト」の起動元
            /// </summary>
            public const string From = "from";

            /// <summary>
            /// ポスター/ページレイアウト冊子/フリーレイアウト冊子の編集履歴からの起動
            /// </summary>
            public const string HistoryIndex = "history_index";

            /// <summary>
            /// メディアサイズ
            /// </summary>
            public const string MediaSize = "media_size";

            /// <summary>
            /// イメージサイズ
            /// </summary>
            public const string ImageSize = "image_size";

            /// <summary>
            /// 解像度
            /// </summary>
            public const string Resolution = "resolution";

            /// <summary>
            /// 「踏み台原稿・イラスト等入力」か「ダイレクト入力」かの判断
            /// </summary>
            public const string Type = "type";

            /// <summary>
            /// 踏み台原稿・イラスト等入力 or ダイレクト入力の値
            /// </summary>
            public const string Value = "value";

            public const string ID = "id";

            /// <summary>
            /// This value keeps a capital O, unlike the lower snake-case names around it. GA4
            /// parameter names are case-sensitive, so "Operation" and "operation" would count as
            /// two different parameters.
            /// </summary>
            public const string Operation = "Operation";

            public const string Parameter = "parameter";

            /// <summary>
            /// GA4 caps parameter names at 40 characters, and names added here must stay within
            /// that limit.
            /// </summary>
            public const string ExitPage = "exit_page";
            public const string AddInEdit = "add_in_edit";
        }

        /// <summary>
        /// ユーザー特性パラメータ名
        /// </summary>
        public class AppUserProperties
        {
            /// <summary>
            /// 初回起動フラグ
            /// </summary>
            public const string Initialize = "init";

            /// <summary>
            /// プリンター種別
            /// </summary>
            public const string Selected_Printer = "selected_printer";

            /// <summary>
            /// プリンター登録台数
            /// </summary>
            public const string Printer_Registration = "printer_registration";

            /// <summary>
            /// 印刷枚数カテゴリ
            /// </summary>
            public const string Print_Volume = "print_volume";

            /// <summary>
            /// フォーム数カテゴリ
            /// </summary>
            public const string Form_Db_Num = "form_db_num";

            /// <summary>
            /// 機能情報更新通知設定有無
            /// </summary>
            public const string Update_Notification = "update_notification";

            /// <summary>
            /// 編集履歴
            /// </summary>
            public const string History_Print = "history_print";

            /// <summary>
            /// お気に入りタブへの登録有無
            /// </summary>
            public const string Favorite_Registration = "favorite_registration";
        }

        /// <summary>
        /// 一方計測アプリケーションイベント名
        /// </summary>
        public class AppEventName
        {
            /// <summary>
            /// 起動直後遷移先画面
            /// </summary>
            public const string Name = "name";

            /// <summary>
            /// 印刷設定画面開始時
            /// </summary>
            public const string PrintSetting = "print_setting";

            /// <summary>
            /// 原稿・イラスト取り込み完了時
            /// </summary>
            public const string InputData = "input_data";

            /// <summary>
            /// エラー/警告ダイアログ表示時
            /// </summary>
            public const string Error = "error_message";

            /// <summary>
            /// 印刷キャンセル時
            /// </summary>
            public const string PrintCancel = "print_cancel";

            /// <summary>
            /// 機能情報更新通知設定画面
            /// </summary>
            public const string UpdateNotifications = "update_notifications";

            /// <summary>
            /// 履歴削除時
            /// </summary>
            public const string RemoveHistory = "remove_history";

            /// <summary>
            /// プロジェクト保存時
            /// </summary>
            public const string SaveProjecFile = "save_projectfile";

            /// <summary>
            /// お気に入りに追加時
            /// </summary>
            public const string AddFavorite = "add_favorite";

            /// <summary>
            /// ダウンロード速度字
            /// </summary>
            public const string DownloadSpeed = "rmds_download_speed";

            /// <summary>
            /// ファイル非同期ロード後
            /// </summary>
            public const string FileLoad = "file_load";

            /// <summary>
            /// 印刷開始時
            /// </summary>
            public const string CreateJob = "create_job";

            /// <summary>
            /// 使用プリンターが変わったタイミング
            /// </summary>
            public const string ChangePrinter = "change_printer";

            /// <summary>
            /// アプリケーション終了時
            /// </summary>
            public const string AppShutdown = "app_shutdown";

            /// <summary>
            /// ユーザーIDが変わったタイミング
            /// </summary>
            public const string UserProperty = "UserProperty";
        }

        /// <summary>
        /// エラーコード
        /// </summary>
        public enum ErrorID
        {
            /// <summary>
            /// Success is 0, the default of any ErrorID field or variable left unassigned, so an
            /// unset result reads as Success.
            /// </summary>
            Success = 0,
            /// <summary>
            /// The three start-up codes count down from 9999, far from the two-digit codes below,
            /// so a code added in the 20 to 99 range cannot collide with them.
            /// </summary>
            DoubleStart = 9999,
            InvalidSystem = 9998,
            InvalidArgument = 9997,
            /// <summary>
            /// The rest are grouped by tens digit, and the members in each group share a theme by
            /// name. The 20s are for creating data and loading files, the 30s for print
            /// preparation, and the 40s for spooler and print timing. The 70s and the low 80s are
            /// for edit and project data.
            /// </summary>
            FailedCreateDataCause = 21,
            FailedCreateData = 22,
            FailedLoadingImageFiles = 23,
            FatalFailedLoadingImageFiles = 24,
            NotSupportDropFiles = 25,
            FormDBOver = 26,
            NotReadFiles =27,
            SetPaperSize = 31,
            FailedCreatePrintImage = 32,
            FailedSetPrintParam = 33,
            FormDBOverByPrint = 34,
            FailedInitSpooler = 41,
            FailedInitOffLine = 42,
            FailedPrintTime = 43,
            FailedGetPrinterParam = 51,
            /// <summary>
            /// Numbering jumps from 51 to 62 and later skips 66. Code must not step through the
            /// codes by adding one. An int cast to ErrorID still converts when it matches no
            /// member, but it then has no name.
            /// </summary>
            NotExistsPrintObject = 62,
            NotExistsPrintPage = 63,
            DragProcessing = 64,
            ResizeProcessing = 65,
            Mismatch4Borderless = 67,
            ExistEmptyPage = 68,
            /// <summary>
            /// Values are assigned explicitly, so inserting or reordering members never renumbers
            /// the others.
            /// </summary>
            SaveEditDataCommonError = 71,
            SaveEditDataMemoryError = 72,
            CommonEditDataError = 73,
            CorruptedEditDataError = 74,
            UnmatchEditDataPrinterError2 = 75,
            EditDataUnmatchedSettingError = 76,
            ReadMultiEditDataError = 77,
            ReadEditDataErrorWhileStartingApp = 78,
            ConfirmByReadEditData = 79,
            IncompatibleProjectFileError = 80,
            IncompatibleProjectFileErrorWithUpdateNotify = 81,
            InputProjectFileMayBeModifiedWarning = 82,
            UnexpectedError = 91,
            InsufficientMemory = 92,
            CanNotStartUpToInternalError = 93,
            CapacityShortageToHDD = 94,
            ResourceDLLNotFound = 95,
            InsufficientMemoryNotShutDown = 96,
            CanNotMoveEditPage = 97,
            InvalidPrintRange = 98,
            /// <summary>
            /// This is the last two-digit value. The compiler accepts duplicate values in an enum,
            /// so a new code needs a number not already used, or the two members become
            /// indistinguishable.
            /// </summary>
            InvalidObjectSize = 99
        }
    }
}
