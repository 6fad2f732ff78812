/*
 * Reads one comma-separated field from a Shift-JIS text file by reading forward to the requested
 * line, splitting that line on commas and indexing the result. Each call opens and reads the file
 * from the start. The enums name field positions in these files, and their values start at 0.
 */
using System.IO;
using System.Text;

namespace Elp.Util
{
    public static class DatFileReadUtil
    {
        /// <summary>
        /// 幅指定
        /// </summary>
        public static readonly int NonSpecifiedRollWidth = 0;

        /// <summary>
        /// Shift-JIS decoding, used by every read in GetValueFromDat.
        /// </summary>
        private static Encoding encoding = Encoding.GetEncoding("shift-jis");

        /// <summary>
        /// .datファイルから値を取得する
        /// </summary>
        /// <param name="pathname">.datファイル名</param>
        /// <param name="line">何行目か</param>
        /// <param name="itemnum">行内の何項目目か(0開始)</param>
        /// <returns>項目の値</returns>
        public static string GetValueFromDat(string pathname, int line, int itemnum)
        {
            string[] items;

            int count = 0;
            string currentLine = string.Empty;

            using (StreamReader sr = new StreamReader(pathname, encoding))
            {
                for (; count < line; count++)
                {
                    // Past the end of the file ReadLine returns null, and the Split below then
                    // throws NullReferenceException.
                    currentLine = sr.ReadLine();
                }
                // A plain split with no quote handling, so "A4,210,297" gives three items and a
                // comma inside a value splits that value.
                items = currentLine.Split(',');
            }

            // itemnum is 0-based, so with the example above 1 returns "210"; an index past the
            // last item throws IndexOutOfRangeException.
            return items[itemnum];
        }

        /// <summary>
        /// .datファイルの行番号
        /// </summary>
        public enum DatValueNumberJob
        {
            /// <summary>ドキュメントの名前</summary>
            DOC_NAME,

            /// <summary>ページ数</summary>
            PAGE_NUM,

            /// <summary>アプリケーション識別子</summary>
            IDENTIFIER,

            /// <summary>ロール紙幅指定</summary>
            SPECIFIED_ROLLWIDTH,

            /// <summary>枠線印刷フラグ</summary>
            GRIDLINES_FLAG
        }

        /// <summary>
        /// .esp_xxxのdat情報
        /// </summary>
        public enum DatValueNumberJobPageInfo
        {
            /// <summary>ページの幅</summary>
            MILLI_WIDTH,

            /// <summary>ページの高さ</summary>
            MILLI_HEIGHT,

            /// <summary>ページの向き</summary>
            ORIENT,
            ORIENTATION = ORIENT
        }

        /// <summary>
        /// .p_111のdat情報
        /// </summary>
        public enum DatValueNumberPage
        {
            /// <summary>ページの水平方向の分解能</summary>
            RESOLUTION_WIDTH,

            /// <summary>ページの垂直方向の分解能</summary>
            RESOLUTION_HEIGHT,

            /// <summary>ページの幅</summary>
            PIXEL_WIDTH,

            /// <summary>ページの高さ</summary>
            PIXEL_HEIGHT,

            /// <summary>非印字可能域の左端</summary>
            BLANK_LEFT,

            /// <summary>非印字可能域の上端</summary>
            BLANK_TOP,

            /// <summary>非印字可能域の右端</summary>
            BLANK_RIGHT,

            /// <summary>非印字可能域の下端</summary>
            BLANK_BOTTOM,

            /// <summary>XPSの分解能</summary>
            XPS_X_RESOLUTION = RESOLUTION_WIDTH,
            XPS_Y_RESOLUTION = RESOLUTION_HEIGHT
        }
    }
}
