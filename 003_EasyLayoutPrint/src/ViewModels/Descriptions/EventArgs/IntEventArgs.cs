/*
 * Event data holding one integer, which is set in the constructor and read-only afterwards.
 */
using System;

namespace EasyLayoutPrint.ViewModels.Descriptions.EventArgs {
    /// <summary>
    /// Int型を格納したイベントアーギュメンツクラス
    /// </summary>
    public class IntEventArgs : System.EventArgs {
        /// <summary>
        /// Stores the value exactly as given; zero and negative values are accepted unchanged.
        /// </summary>
        public IntEventArgs(int param) {
            Param = param;
        }

        /// <summary>
        /// データ本体
        /// </summary>
        public int Param { get; private set; }
    }
}
