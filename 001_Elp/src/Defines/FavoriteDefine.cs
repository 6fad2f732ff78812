/*
 * Names the favourites config file and gives its path in the per-user config folder.
 */
using System.IO;

namespace Elp.Defines
{
    public static class FavoriteDefine
    {
        public const string FAVORITE_FILE_NAME = @"Favorite.config";

        public static readonly string FAVORITE_FILE_PATH = Path.Combine(DirectoryDefine.CONFIG_DIRECTORY_PATH, @"Favorite.config");
    }
}
