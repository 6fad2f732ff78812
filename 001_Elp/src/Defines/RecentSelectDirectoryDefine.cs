/*
 * Names the XML file for recently chosen folders and gives its path inside the per-user config
 * folder.
 */
using System.IO;

namespace Elp.Defines
{
    /// <summary>
    /// 最近指定したディレクトリの保存情報で使用する定義が集まった定数クラス。
    /// </summary>
    public static class RecentSelectDirectoryDefine
    {
        public const string RECENT_DIRECTORY_CONFIG_FILE_NAME = @"DirectoryConfig.xml";

        public static readonly string RECENT_DIRECTORY_CONFIG_FILE_PATH = Path.Combine(DirectoryDefine.CONFIG_DIRECTORY_PATH, @"DirectoryConfig.xml");
    }
}
