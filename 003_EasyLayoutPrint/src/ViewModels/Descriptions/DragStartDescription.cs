/*
 * Relays a drag-start event: OnDragStart forwards sender and arguments to DragStart subscribers.
 * With no subscribers it does nothing.
 */
using EasyLayoutPrint.ViewModels.Descriptions.EventArgs;

namespace EasyLayoutPrint.ViewModels.Descriptions
{
    public class DragStartDescription
    {
        public delegate void DragStartEventHandler(object sender, DragStartEventArgs e);
        public event DragStartEventHandler DragStart;

        /// <summary>
        /// ドラッグ開始トリガー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnDragStart(object sender, DragStartEventArgs e)
        {
            // Raised only when at least one handler is attached; otherwise the call is skipped.
            if (DragStart != null)
            {
                DragStart(sender, e);
            }
        }
    }
}
