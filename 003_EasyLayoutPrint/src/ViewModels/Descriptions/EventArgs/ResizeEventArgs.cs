/*
 * Describes a resize or move as a list of elements. Each element holds an object's old and new
 * position and size, along with the two UI elements drawn for it. Handlers walk ElementList, so
 * one event can cover several objects changed at once.
 */
using System.Collections.Generic;
using System.Windows;

namespace EasyLayoutPrint.ViewModels.Descriptions.EventArgs {
    public class ResizeEventArgs : System.EventArgs {

        public ResizeEventArgs() {
            ElementList = new List<ResizeEventArgsElement>();
        }
        /// <summary>
        /// Created empty in the constructor and never reassigned, so it is never null. Callers fill
        /// it after construction.
        /// </summary>
        public List<ResizeEventArgsElement> ElementList { get; private set; }

    }

    public class ResizeEventArgsElement {

        /// <summary>
        /// Takes the two controls as UIElement but exposes them as object, so readers must cast
        /// them back before using them as elements.
        /// </summary>
        public ResizeEventArgsElement(object targetObj,
                                      Point oldPos, Point newPos,
                                      Size oldSize, Size newSize,
                                      UIElement imgContainer, UIElement imageCtrl,
                                      bool skipStack) {
            TargetObject = targetObj;
            OldPosition = oldPos;
            NewPosition = newPos;
            OldSize = oldSize;
            NewSize = newSize;
            ImageContainer = imgContainer;
            ImageCtrl = imageCtrl;
            SkipStack = skipStack;
        }

        /// <summary>
        /// 移動前座標
        /// </summary>
        public Point OldPosition { get; private set; }

        /// <summary>
        /// 拡縮前サイズ
        /// </summary>
        public Size OldSize { get; private set; }

        /// <summary>
        /// 移動後座標
        /// </summary>
        public Point NewPosition { get; private set; }

        /// <summary>
        /// 拡縮後サイズ
        /// </summary>
        public Size NewSize { get; private set; }

        /// <summary>
        /// 拡縮対象インスタンス
        /// </summary>
        public object TargetObject { get; private set; }

        /// <summary>
        /// ImageContainerCanvasのインスタンス
        /// </summary>
        public object ImageContainer { get; private set; }

        /// <summary>
        /// ImageCtrlのインスタンス
        /// </summary>
        public object ImageCtrl { get; private set; }

        /// <summary>
        /// Passed through unchanged from the constructor; nothing in this class acts on it.
        /// </summary>
        public bool SkipStack { get; private set; }
    }
}
