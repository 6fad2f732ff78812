/*
 * Builds the text of every log line. LayoutFormat prefixes the current local time, DetailsFormat
 * produces either key:value lines or a tab-indented title block, and two Join helpers flatten
 * lists with '|' and dictionaries into key:value pairs. Null or empty notes and details simply
 * drop out of the output instead of leaving blank lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elp.Log.LogginFormat
{
    /// <summary>
    /// 出力するログのフォーマットを指定
    /// </summary>
    public class TextLoggingFormat : ILoggingFormat
    {
        private const string DEFAULT_DATE_FORMAT = "yyyy/MM/dd HH:mm:ss";

        /// <summary>
        /// 汎用的なログの出力フォーマットです。
        /// </summary>
        /// <param name="key">key:の文字列</param>
        /// <param name="value">key:に続く文字列</param>
        /// <param name="notes">注釈的略語リスト</param>
        /// <returns>key:value*notes</returns>
        public string DetailsFormat(string key, string value, IDictionary<string, string> notes = null)
        {
            // Example: key Return, value 5 and notes {type: Int32} give 'Return:5', then a new
            // line and 'type:Int32'; a null value leaves just 'Return:'.
            string sNotes = Join(notes);

            if (sNotes != string.Empty)
            {
                sNotes = Environment.NewLine + sNotes;
            }

            return string.Format("{0}:{1}{2}", key, value, sNotes);
        }

        /// <summary>
        /// 複数行のインフォメーションを提供するためのフォーマット
        /// </summary>
        /// <param name="title">trace:の文字列</param>
        /// <param name="details">詳細な説明的行のリスト</param>
        /// <returns>title * details</returns>
        public string DetailsFormat(string title, IEnumerable<string> details)
        {
            // Each detail lands on its own tab-indented line; the separator is also prepended
            // once, so even null details leave the title followed by a new line and a tab.
            var separator = Environment.NewLine + "\t";
            return string.Format("{0}{1}", title, separator + Join(details, separator));
        }

        /// <summary>
        /// 汎用的なフォーマット
        /// </summary>
        /// <param name="title">処理名</param>
        /// <param name="notes">注釈的略語リスト</param>
        /// <param name="details">詳細な説明的行のリスト</param>
        /// <returns>yyyy/MM/dd HH:mm:ss:title*notes*details</returns>
        public string LayoutFormat(string title, IDictionary<string,string> notes, IEnumerable<string> details)
        {
            // Example: title Save with notes {trace: END, workTime: 42ms} and details [a, b] gives
            // the time, then ':Save', then a line 'trace:END|workTime:42ms' and a line 'a|b'.
            string logTime = DateTime.Now.ToString(DEFAULT_DATE_FORMAT);
            string sNotes = Join(notes);
            string sDetails = Join(details);

            if (sNotes != string.Empty)
            {
                sNotes = Environment.NewLine + sNotes;
            }

            if (sDetails != string.Empty)
            {
                sDetails = Environment.NewLine + sDetails;
            }

            return string.Format("{0}:{1}{2}{3}", logTime, title, sNotes, sDetails);
        }

        /// <summary>
        /// 処理開始の ##処理名-----> の文字列
        /// </summary>
        /// <param name="title">処理名</param>
        public string FuncStartFormat(string title)
        {
            return string.Format("##{0}----->", title);
        }

        /// <summary>
        /// 処理終了の ##処理名-----< の文字列
        /// </summary>
        /// <param name="title">処理名</param>
        public string FuncEndFormat(string title)
        {
            return string.Format("##{0}-----<", title);
        }

        /// <summary>
        /// 引数に指定した値をコードが表示するための文字列に変換する。
        /// </summary>
        /// <param name="details"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        private string Join(IEnumerable<string> details, string separator = "|")
        {
            // Null yields an empty string, which the callers treat the same as an empty list.
            if(details != null)
            {
                return string.Join(separator, details);
            }

            return string.Empty;
        }

        /// <summary>
        /// 引数に指定したKVPをコードが表示するための文字列に変換する。
        /// </summary>
        /// <param></param>
        /// <returns></returns>
        private string Join(IDictionary<string, string> dic)
        {
            return Join(
                dic != null ? dic.Select(item => string.Format("{0}:{1}", item.Key, item.Value)) : null,
                "|");
        }

    }
}
