/*
 * Describes where a drag was accepted: the mouse event, the target item and a single drop point. A
 * subclass carries a list of drop points, a stack-mode flag and the dragged UI element. For the
 * subclass, the base DragAcceptPos is always the origin, so consumers of it must read
 * DragAcceptPosList.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace EasyLayoutPrint.ViewModels.Descriptions.EventArgs
{
    public class DragAcceptEventArgs : System.EventArgs
    {
        public DragAcceptEventArgs(MouseButtonEventArgs e, Object dragDstItem, Point dragAcceptPos) : base()
        {
            this.MouseButtonEventArgs = e;
            this.DragDstItem = dragDstItem;
            this.DragAcceptPos = dragAcceptPos;
        }

        public MouseButtonEventArgs MouseButtonEventArgs { get; private set; }
        public Object DragDstItem { get; private set; }

        public Point DragAcceptPos { get; private set; }
    }

    public class DragAcceptForFLConsumerEventArgs : DragAcceptEventArgs
    {
        /// <summary>
        /// A default Point (0,0) is passed to the base, so DragAcceptPos is always (0,0) for this
        /// subclass, and the real positions are in DragAcceptPosList.
        /// </summary>
        public DragAcceptForFLConsumerEventArgs(MouseButtonEventArgs e, Object dragDstItem, IList<Point> dragAcceptPosList, Boolean isStackMode, UIElement dragItem) : base(e, dragDstItem, new Point())
        {
            this.IsStackMode = isStackMode;
            this.DragItem = dragItem;
            this.DragAcceptPosList = dragAcceptPosList;
        }

        public Boolean IsStackMode { get; private set; }

        public UIElement DragItem { get; private set; }

        /// <summary>
        /// The caller's list reference is kept as passed; it is not copied.
        /// </summary>
        public IList<Point> DragAcceptPosList { get; private set; }
    }
}
