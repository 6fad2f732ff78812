/*
 * Relays a drag-accept event: OnDragAccept forwards sender and arguments to DragAccept
 * subscribers. With no subscribers it does nothing.
 */
using EasyLayoutPrint.ViewModels.Descriptions.EventArgs;

namespace EasyLayoutPrint.ViewModels.Descriptions
{
    public class DragAcceptDescription
    {
        public delegate void DragAcceptEventHandler(object sender, DragAcceptEventArgs e);
        public event DragAcceptEventHandler DragAccept;

        /// <summary>
        /// ドラッグ決定トリガー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnDragAccept(object sender, DragAcceptEventArgs e)
        {
            // The null check skips the call when there are no subscribers, which would otherwise
            // throw.
            if (DragAccept != null)
            {
                DragAccept(sender, e);
            }
        }
    }
}
