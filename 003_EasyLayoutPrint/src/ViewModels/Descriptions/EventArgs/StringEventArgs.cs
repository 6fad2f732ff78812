/*
 * Event data holding one string, which is set once in the constructor.
 */
using System;

namespace EasyLayoutPrint.ViewModels.Descriptions.EventArgs {
    /// <summary>
    /// string型を格納したイベントアーギュメンツクラス
    /// </summary>
    public class StringEventArgs : System.EventArgs {
        /// <summary>
        /// Null and empty strings are stored exactly as given; no check is made.
        /// </summary>
        public StringEventArgs(string param) {
            Param = param;
        }

        /// <summary>
        /// データ本体
        /// </summary>
        public string Param { get; private set; }
    }
}
