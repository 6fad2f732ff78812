/*
 * Event data holding one integer, Param, which can still be changed after construction.
 */
using System;

namespace Elp.Util
{
    public class DropStateChangeEventArgs : EventArgs
    {
        public DropStateChangeEventArgs(int param)
        {
            Param = param;
        }

        public int Param { get; set; }
    }
}
