/*
 * Carries a single bool to event handlers; the value is set once in the constructor and is
 * read-only afterwards.
 */
using System;

namespace EasyLayoutPrint.ViewModels.Descriptions.EventArgs
{
    /// <summary>
    /// bool型イベントデータ
    /// </summary>
    public class BooleanEventArgs : System.EventArgs
    {
        public BooleanEventArgs(bool param) : base()
        {
            // The value is fixed at construction, as the setter is private.
            this.Param = param;
        }

        /// <summary>
        /// イベントデータ
        /// </summary>
        public bool Param { get; private set; }
    }
}
