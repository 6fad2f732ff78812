/*
 * Builds the application's folder paths once, when the class initializes. It puts a root under the
 * machine-wide common application data folder, a per-user subfolder of that root named after
 * Environment.UserName, and a folder under the user's local application data.
 */
using System;
using System.IO;

namespace Elp.Defines
{
    public static class DirectoryDefine
    {
        // ルート

        public static readonly string ROOT_DIRECTORY = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"SelnevelBJ\IJPrinter\ValmeRex\ELE");

        // プログラムデータ

        public static readonly string PROGRAM_DATA_DIRECTORY = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"SelnevelBJ\IJPrinter\ValmeRex\ELE", Environment.UserName);

        // アプリケーションデータ　ローカル

        public static readonly string APP_DATA_LOCAL_DIRECTORY = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                @"Selnevel\Easy-Layout Editor");

        /// <summary>
        /// Config lives in the per-user program-data folder, so each Windows account keeps its own
        /// settings.
        /// </summary>
        public static readonly string CONFIG_DIRECTORY_PATH = Path.Combine(PROGRAM_DATA_DIRECTORY, "Config");

        // 印刷履歴

        public static readonly string PRINT_HISTORY_DIRECTORY_PATH = Path.Combine(APP_DATA_LOCAL_DIRECTORY, "PrintHistory");

        #region 日時
        /// <summary>ディレクトリ名用日時フォーマット</summary>
        public static readonly string FORMAT_DATETIME = @"yyyyMMddHHmmss";

        #endregion
    }
}
