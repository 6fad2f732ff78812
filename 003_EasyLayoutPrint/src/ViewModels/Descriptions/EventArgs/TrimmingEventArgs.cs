/*
 * Event data for trimming with the mouse. Drag events report the drawn rectangle with its start
 * and current points. Drop events report the element with its start and end points.
 * TrimmingEventArgs carries the final pair of points and the target object. The two mouse classes
 * derive from WPF input event types, so they need a MouseDevice and a timestamp, and the drop also
 * needs the button.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;

namespace EasyLayoutPrint.ViewModels.Descriptions.EventArgs {
    public class TrimmingDragEventArgs : MouseEventArgs {

        public TrimmingDragEventArgs(Rectangle rect, Point startPos, Point currentPos, MouseDevice md, int time) : base(md, time) {
            Rectangle = rect;
            StartPos = startPos;
            CurrentPos = currentPos;
        }

        public Rectangle Rectangle { get; private set; }

        public Point StartPos { get; private set; }

        public Point CurrentPos { get; private set; }
    }

    public class TrimmingDropEventArgs : MouseButtonEventArgs {

        public TrimmingDropEventArgs(UIElement uiElement, Point startPos, Point endPos, MouseDevice md, int time, MouseButton mb) : base(md, time, mb) {
            UIElement = uiElement;
            StartPos = startPos;
            EndPos = endPos;
        }

        public UIElement UIElement { get; private set; }

        public Point StartPos { get; private set; }

        public Point EndPos { get; private set; }
    }

    public class TrimmingEventArgs : System.EventArgs {

        public TrimmingEventArgs(object targetObj, UIElement uiElement, Point startPos, Point endPos) {
            TargetObject = targetObj;
            UIElement = uiElement;
            StartPos = startPos;
            EndPos = endPos;
        }

        /// <summary>
        /// Unlike TargetObject, these three properties have public setters, so a handler can adjust
        /// the trim points after the event is raised.
        /// </summary>
        public UIElement UIElement { get; set; }

        public Point StartPos { get; set; }

        public Point EndPos { get; set; }

        public object TargetObject { get; private set; }
    }
}
