/*
 * Contract for turning a key and value with notes, or a title with notes and detail lines, into
 * log text.
 */
using System.Collections.Generic;

namespace Elp.Log.LogginFormat
{
    /// <summary>
    /// ログ出力フォーマットのインターフェース
    /// </summary>
    public interface ILoggingFormat
    {
        string DetailsFormat(string key, string value, IDictionary<string, string> notes);

        string LayoutFormat(string title, IDictionary<string, string> notes, IEnumerable<string> details);
    }
}
