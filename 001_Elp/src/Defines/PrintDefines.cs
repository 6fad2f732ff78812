/*
 * Holds print-job values: a timeout count and a 500 ms polling interval, per-user output folders
 * for XPS files and bitmaps, driver lookup values, registry key formats, the document name, and
 * paper size limits for image and PDF printing. BMP_FILE_PATH_FORMAT fills {0} with a folder, {1}
 * with a name and {2:000} with a number padded to three digits, so 7 becomes "_007.bmp".
 * PRINT_DC_DRIVER parses "500" as hexadecimal, so it holds 0x500 (1280), not 500. Image printing
 * allows widths up to 6000 but heights up to 10000.
 */
using System.IO;

namespace Elp.Defines
{
    /// <summary>
    /// 印刷に関する定義をまとめた定数クラス。
    /// </summary>
    public static class PrintDefines
    {
        /// <summary>印刷タイムアウトカウント</summary>
        public const int TIMEOUT_COUNT = 1800000;
        /// <summary>印刷完了チェック間隔ミリ秒</summary>
        public const int CHECK_INTERVAL_MILLISEC = 500;
        /// <summary>出力されるXPSファイルの出力先</summary>
        public static readonly string XPS_OUTPUT_DIRECTORY = Path.Combine(DirectoryDefine.PROGRAM_DATA_DIRECTORY, "Output");
        /// <summary>出力されるビットマップファイルの出力先</summary>
        public static readonly string PRINT_IMAGE_OUTPUT_DIRECTORY = Path.Combine(DirectoryDefine.PROGRAM_DATA_DIRECTORY, "PrintImage");
        /// <summary>ドライバ取得時のパーソナリティ</summary>
        public static readonly string PRINT_DC_PERSONALITY = @"GARO1";
        /// <summary>ドライバ取得時のドライバタイプ</summary>
        public static readonly int PRINT_DC_DRIVER = System.Convert.ToInt32("500", 16);
        /// <summary>ドライバレジストリキーフォーマットstring</summary>
        public static readonly string REGKEY_LM_SUBLEY_X86 = @"Software\Selnevel\Easy-Layout Editor\Driver\{0}";
        /// <summary>
        /// This is the same key under Wow6432Node, the branch where 64-bit Windows keeps the
        /// registry keys of 32-bit programs. The {0} slot is filled through string.Format.
        /// </summary>
        public static readonly string REGKEY_LM_SUBLEY_X64 = @"Software\Wow6432Node\Selnevel\Easy-Layout Editor\Driver\{0}";
        /// <summary>ドライバレジストリバリュー名称_対象バージョン</summary>
        public static readonly string REGVALUE_SUPPORTVERSION_NAME = @"SupportVersion";
        /// <summary>印刷ドキュメント名</summary>
        public static readonly string DOC_NAME = "Easy-Layout Editor";
        /// <summary>印刷ビットマップファイル名</summary>
        public static readonly string BMP_FILE_PATH_FORMAT = "{0}\\{1}_{2:000}.bmp";
        /// <summary>
        /// MAXZOOMの値64bitver
        /// </summary>
        public static readonly int APP_FINEZOOM_THRESHOLD_64 = 32767;
        /// <summary>
        /// MAXZOOMの値32bitver
        /// </summary>
        public static readonly int APP_FINEZOOM_THRESHOLD_32 = 16383;
        /// <summary>
        /// 仮想プリンタドライバ名
        /// </summary>
        public static readonly string VIRTUAL_PRINTER_DRIVER_NAME = "Selnevel Easy-Layout Editor";
        /// <summary>
        /// イメージ印刷時の用紙最低サイズ値
        /// </summary>
        public static readonly int IMAGE_PRINT_MIN_PAPER_SIZE_HEIGHT = 100;
        /// <summary>
        /// イメージ印刷時の用紙最低サイズ値
        /// </summary>
        public static readonly int IMAGE_PRINT_MIN_PAPER_SIZE_WIDTH = 100;
        /// <summary>
        /// イメージ印刷時の用紙最大サイズ値
        /// </summary>
        public static readonly int IMAGE_PRINT_MAX_PAPER_SIZE_HEIGHT = 10000;
        /// <summary>
        /// イメージ印刷時の用紙最大サイズ値
        /// </summary>
        public static readonly int IMAGE_PRINT_MAX_PAPER_SIZE_WIDTH = 6000;
        /// <summary>
        /// イメージ印刷時のフレームボーダーカットマーク長(ミリ)
        /// </summary>
        public static readonly int FRAMEBORDER_CUTMARK_LENGTH_MILLI = 5;
        /// <summary>
        /// PDF印刷時の用紙最大幅（インチ）
        /// </summary>
        public static readonly int IMAGE_PRINT_MAX_PAPER_INCHSIZE_WIDTH_PDF = 60;
        /// <summary>
        /// PDF印刷時の用紙最大高さ（インチ）
        /// </summary>
        public static readonly int IMAGE_PRINT_MAX_PAPER_INCHSIZE_HEIGHT_PDF = 100;
    }
}
