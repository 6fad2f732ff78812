/*
 * Carries a single double to event handlers; the value is set once in the constructor and is
 * read-only afterwards.
 */
using System;

namespace EasyLayoutPrint.ViewModels.Descriptions.EventArgs
{
    /// <summary>
    /// double型イベントデータ
    /// </summary>
    public class DoubleEventArgs : System.EventArgs
    {
        public DoubleEventArgs(double param) : base()
        {
            // The value is fixed at construction, as the setter is private.
            this.Param = param;
        }

        /// <summary>
        /// イベントデータ
        /// </summary>
        public double Param { get; private set; }
    }
}
