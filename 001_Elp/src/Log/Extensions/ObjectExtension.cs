/*
 * Turns any value into log text by choosing a rendering from its runtime type: null, dictionary,
 * string, other sequence, enum, a type from a listed namespace whose public properties are
 * expanded, or plain ToString. Dictionaries, sequences and expanded properties call back into this
 * method for each part, so nested structures are rendered recursively.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Elp.Log.LogginFormat;

namespace Elp.Log.Extensions
{
    /// <summary>
    /// Objectの拡張メソッド
    /// </summary>
    public static class ObjectExtension
    {
        /// <summary>
        /// プロパティを展開して出力するクラスのnamespace
        /// </summary>
        private static List<string> toStringPropertiesList = new List<string>() { "Elp.Command" };

        /// <summary>
        /// 処理概要
        /// オブジェクトの型情報から
        /// 対応するメソッドに振り分ける。
        /// </summary>
        /// <typeparam name="T">型</typeparam>
        /// <param name="obj">オブジェクト</param>
        /// <param name="name">オブジェクト名文字列</param>
        /// <param name="format">フォーマット</param>
        /// <returns>文字列</returns>
        public static string ToStringProperties<T>(this T obj, string name, ILoggingFormat format = null)
        {
            ILoggingFormat wkLoggingFormat
                = format ?? (new TextLoggingFormat());

            string retVal = string.Empty;

            // オブジェクトがnullの場合
            if (obj == null)
            {
                // For a non-nullable value type T the null check is never true; a null reference
                // yields 'name:' with no type note.
                retVal = wkLoggingFormat.DetailsFormat(name, null, null);
                return retVal;
            }

            // A null name falls back to the runtime type name, so the value 5 with no name prints
            // as 'Int32:5' followed by 'type:Int32'.
            string title = name ?? obj.GetType().Name;
            var wkNotes = new Dictionary<string, string>() { { "type", obj.GetType().Name } };

            // IEnumerableを継承しているInterfaceかクラス
            if (obj is IEnumerable)
            {
                // IDictionaryを継承しているInterfaceかクラス
                if (obj is IDictionary)
                {
                    // Dictionaries are tested before the general sequence case because every
                    // dictionary is also enumerable.
                    retVal = ((IDictionary)obj).ToStringValue(title, wkLoggingFormat);
                }
                else if (obj is string)
                {
                    // A string is enumerable as characters; this branch keeps it as a single value
                    // instead of a list of chars.
                    retVal = wkLoggingFormat.DetailsFormat(title, obj.ToString(), wkNotes);
                }
                else
                {
                    retVal = ((IEnumerable)obj).ToStringValue(title, wkLoggingFormat);
                }
            }
            // 列挙型の場合
            else if (obj is Enum)
            {
                retVal = wkLoggingFormat.DetailsFormat(title, obj.ToString(), wkNotes);
            }
            // toStringPropertiesListに指定されているnamespaceのどれかを含むクラスの場合
            else if (toStringPropertiesList.Any(i => (obj.GetType().Namespace ?? string.Empty).Contains(i)))
            {
                // The namespace is matched by substring, so any namespace containing Elp.Command,
                // child namespaces included, is expanded; only readable public instance properties
                // are read, and each value recurses with the property name as its label.
                var detailsList = obj.GetType()
                    .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(c => c.CanRead)
                    .Aggregate(new List<string>()
                        , (list, prop) =>
                        {
                            var wkVal = prop.GetValue(obj, null);

                            list.Add(wkVal.ToStringProperties(prop.Name, wkLoggingFormat));

                            return list;
                        }
                    );

                retVal = wkLoggingFormat.LayoutFormat(title
                                                            , wkNotes
                                                            , detailsList);
            }
            else
            {
                // 上記の条件に当てはまらない場合は、それぞれのオブジェクトのtoStringメソッドを呼ぶ
                retVal = wkLoggingFormat.DetailsFormat(title
                                                         , obj.ToString(), wkNotes);
            }
            return retVal;
        }
    }
}
