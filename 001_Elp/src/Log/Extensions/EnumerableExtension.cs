/*
 * Renders any sequence for the log: each element is labelled Item through ToStringProperties and
 * listed under the given name, with the first element's runtime type recorded as the type note.
 */
using System.Collections;
using System.Collections.Generic;
using Elp.Log.LogginFormat;

namespace Elp.Log.Extensions
{
    /// <summary>
    /// System.Collection.IEnumerable用の拡張メソッド
    /// </summary>
    public static class EnumerableExtension
    {
        /// <summary>
        /// System.Collection.IEnumerableの拡張メソッド
        /// </summary>
        /// <param name="list">文字列への変換を意図するコレクション</param>
        /// <param name="format">出力フォーマット、未指定の場合はTextLoggingFormatを利用</param>
        /// <returns>出力フォーマットにしたがい変換された文字列</returns>
        public static string ToStringValue(this IEnumerable list, string listName, ILoggingFormat format = null)
        {
            ILoggingFormat wkLoggingFormat
                = format ?? (new TextLoggingFormat());

            IEnumerator wkEnum = list.GetEnumerator();
            List<string> wkList = new List<string>();

            IDictionary<string, string> wkNotes = new Dictionary<string, string>();

            // Only the first element is inspected here, to get the type name; the foreach below
            // enumerates the list again from the start, so that element is still rendered. An
            // empty sequence yields just the timestamp and the name.
            if (wkEnum.MoveNext())
            {
                object wkObj = wkEnum.Current;
                if (wkObj != null)
                {
                    wkNotes.Add("type", wkObj.GetType().Name);
                }
                foreach (object item in list)
                {
                    // A null format is replaced by a new TextLoggingFormat inside
                    // ToStringProperties, so the output matches the resolved format.
                    wkList.Add(
                         item.ToStringProperties("Item"
                            , format));
                }
            }

            return wkLoggingFormat.LayoutFormat(listName, wkNotes, wkList);
        }
    }
}
