/*
 * Names the project-file XML config and gives its path in the per-user config folder.
 */
using System.IO;

namespace Elp.Defines
{
    public static class RecentSelectProjectFileDirectoryDefine
    {
        public const string CONFIG_FILE_NAME = @"ProjectFileConfig.xml";

        public static readonly string CONFIG_FILE_PATH = Path.Combine(DirectoryDefine.CONFIG_DIRECTORY_PATH, @"ProjectFileConfig.xml");
    }
}
