/*
 * Describes the start of a drag: the triggering mouse event, the item being dragged and the
 * starting point. All are set once in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace EasyLayoutPrint.ViewModels.Descriptions.EventArgs
{
    public class DragStartEventArgs : System.EventArgs
    {
        public DragStartEventArgs(MouseButtonEventArgs e, Object dragItem, Point dragStartPos) : base()
        {
            this.MouseButtonEventArgs = e;
            this.DragItem = dragItem;
            this.DragStartPos = dragStartPos;
        }

        public MouseButtonEventArgs MouseButtonEventArgs { get; private set; }
        /// <summary>
        /// Typed as Object, so handlers must cast it to the item type they expect.
        /// </summary>
        public Object DragItem { get; private set; }

        public Point DragStartPos { get; private set; }
    }
}
