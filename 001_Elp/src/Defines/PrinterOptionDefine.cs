/*
 * Names the printer config XML file and gives its path in the per-user config folder.
 */
using System.IO;

namespace Elp.Defines
{
    public static class PrinterOptionDefine
    {
        /// <summary>本ファイル名</summary>
        public const string PRINTER_CONFIG_FILE_NAME = @"PrinterConfig.xml";

        public static readonly string PRINTER_CONFIG_FILE_PATH = Path.Combine(DirectoryDefine.CONFIG_DIRECTORY_PATH, @"PrinterConfig.xml");
    }
}
