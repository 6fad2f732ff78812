/*
 * Relays resize notifications: OnResizing forwards sender and arguments unchanged to Resizing
 * subscribers, and does nothing when there are none.
 */
using EasyLayoutPrint.ViewModels.Descriptions.EventArgs;

namespace EasyLayoutPrint.ViewModels.Descriptions
{
    public sealed class ResizeDescription
    {
        public delegate void ResizeEventHandler(object sender, ResizeEventArgs e);
        public event ResizeEventHandler Resizing;

        /// <summary>
        /// リサイズトリガー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnResizing(object sender, ResizeEventArgs e)
        {
            // Skips the call when there are no subscribers.
            if (null != Resizing)
            {
                Resizing(sender, e);
            }
        }
    }
}
