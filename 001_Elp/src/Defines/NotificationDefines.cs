/*
 * Names the notification config file and gives its path.
 */
using System.IO;

namespace Elp.Defines
{
    /// <summary>
    /// 機能通知設定ファイル定義クラス。
    /// </summary>
    public class NotificationDefines
    {
        /// <summary>
        /// 機能通知設定ファイル名
        /// </summary>
        public static readonly string NOTIF_CONFIG_FILE_NAME = @"NotificationConfig.xml";

        /// <summary>
        /// Static fields initialize top-down, so the name above is already set when Path.Combine
        /// uses it.
        /// </summary>
        public static readonly string NOTIF_CONFIG_FILE_PATH = Path.Combine(DirectoryDefine.CONFIG_DIRECTORY_PATH, NOTIF_CONFIG_FILE_NAME);
    }
}
