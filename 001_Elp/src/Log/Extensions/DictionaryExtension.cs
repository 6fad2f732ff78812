/*
 * Renders a non-generic dictionary for the log. Each entry's key and value go through
 * ToStringProperties and are wrapped in a timestamped item block, and all items are joined under
 * the dictionary's name. Keys or values that are themselves collections recurse back through
 * ToStringProperties.
 */
using System.Collections;
using System.Collections.Generic;
using Elp.Log.LogginFormat;

namespace Elp.Log.Extensions
{
    /// <summary>
    /// System.Collection.IDictionary用の拡張メソッド
    /// </summary>
    public static class DictionaryExtension
    {
        /// <summary>
        /// IDictionaryの拡張メソッド
        /// </summary>
        /// <param name="dictionary">変換を意図するコレクション</param>
        /// <param name="format">出力フォーマット、未指定の場合はTextLoggingFormatを利用</param>
        /// <returns>出力フォーマットにしたがい変換された文字列</returns>
        public static string ToStringValue(this IDictionary dictionary, string dicName, ILoggingFormat format = null)
        {
            var list = new List<int>();
            string tmp = string.Empty;

            var _rtnList = new List<string>();
            var _subList = new List<string>();
            var _notes = new Dictionary<string, string>();

            // The dictionary must not be null; ToStringProperties only calls this after its own
            // null check.
            _notes.Add("type", dictionary.GetType().Name);
            ILoggingFormat loggingFormat
                = format ?? (new TextLoggingFormat());

            IDictionaryEnumerator itr = dictionary.GetEnumerator();
            while (itr.MoveNext())
            {
                // The sub list is reused for every entry. Clearing it first is safe because
                // LayoutFormat has already turned the previous entry's list into a string.
                _subList.Clear();
                _subList.Add(
                    itr.Key.ToStringProperties("key"
                        , loggingFormat));
                _subList.Add(
                    itr.Value.ToStringProperties("Value"
                        , loggingFormat));
                _rtnList.Add(loggingFormat.LayoutFormat(
                    "item"
                    , null
                    , _subList));
            }

            // Items are joined with '|', so the whole dictionary appears on one line after the
            // name, and each item carries its own timestamp.
            return loggingFormat.LayoutFormat(dicName
                , _notes
                , _rtnList);
        }
    }
}
