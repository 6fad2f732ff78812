/*
 * Relays crop operations through two independent events. OnTrimmingExcue raises OnTrimming with
 * crop arguments, and TrimmingCancel raises OnCancel. Each call does nothing when its event has no
 * subscribers.
 */
using System;
using EasyLayoutPrint.ViewModels.Descriptions.EventArgs;

namespace EasyLayoutPrint.ViewModels.Descriptions
{
    public sealed class TrimmingDescription
    {
        public delegate void TrimmingEventHandler(object sender, TrimmingEventArgs e);
        public event TrimmingEventHandler OnTrimming;
        public event EventHandler OnCancel;

        /// <summary>
        /// Raises OnTrimming only; cancelling goes through TrimmingCancel instead.
        /// </summary>
        public void OnTrimmingExcue(object sender, TrimmingEventArgs e)
        {
            if (null != OnTrimming)
            {
                OnTrimming(sender, e);
            }
        }

        /// <summary>
        /// Forwards the cancel with plain EventArgs, since no crop data is carried.
        /// </summary>
        public void TrimmingCancel(object sender, System.EventArgs e)
        {
            if (null != OnCancel)
            {
                OnCancel(sender, e);
            }
        }
    }
}
