/*
 * Holds the fixed strings the launcher shares: the driver name that selects printers, the program
 * and argument to start, and the registry and resource names used to pick the error message
 * language.
 */
namespace FLPStartupApplication
{
    class Define
    {
        /// <summary>ドライバ名</summary>
        public const string targetDriverName = "Selnevel Easy-Layout Editor";
        /// <summary>起動アプリ名</summary>
        public const string targetAppName = "ElroLin.exe";
        /// <summary>起動アプリ引数</summary>
        public const string targetAppArgument = "/A";
        /// <summary>言語別エラーメッセージ名(接頭語)</summary>
        public const string errMsgNamePrefix = "errorMessage_";
        /// <summary>マネージャAppレジストリサブキー</summary>
        public const string regFlpSubKey = "Software\\Selnevel\\Easy-Layout Editor";
        /// <summary>レジストリ・言語クエリ名</summary>
        public const string regLangValue = "Language";
        /// <summary>既定言語ID</summary>
        public const string defLangID = "0409";
    }
}
