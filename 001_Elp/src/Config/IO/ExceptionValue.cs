/*
 * Codes for failures while reading DAT files; NOT_FOUND_FILE (22) means the file could not be
 * read.
 */
namespace Elp.Config.IO
{
    /// <summary>
    /// DATファイル読み込みの例外値
    /// </summary>
    public static class ExceptionValue
    {
        public static class Type
        {
            /// <summary>ファイルが読めない(データ作成失敗)</summary>
            public const int NOT_FOUND_FILE = 22;
        }
    }
}
