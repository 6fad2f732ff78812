/*
 * Event data for a paper-size change: the size string, plus a flag for the state before automatic
 * selection.
 */
using System;

namespace EasyLayoutPrint.ViewModels.Descriptions.EventArgs {

    public class PaperSizeEventArgs : System.EventArgs {
        /// <summary>
        /// Both values are fixed once the object is constructed.
        /// </summary>
        public PaperSizeEventArgs(string param, bool isBeforeAuto) {
            Param = param;
            IsBeforeAuto = isBeforeAuto;
        }

        /// <summary>
        /// データ本体
        /// </summary>
        public string Param { get; private set; }

        /// <summary>
        /// Auto設定前フラグ
        /// </summary>
        public bool IsBeforeAuto { get; private set; }
    }
}
