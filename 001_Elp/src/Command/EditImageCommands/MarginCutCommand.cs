/*
 * Crops an image to the overlap of its trim rectangle and its non-blank area. The object is then
 * re-fitted to the crop through the base ImageBaseFitToImage and kept inside the page. Undo
 * restores the clip, rotation, position, transform and size saved in the container. Redo calls Do
 * again.
 */
using Elp.Defines;
using Elp.Pages;
using Elp.Util;
using System;
using System.Windows;

namespace Elp.Command.EditImageCommands
{
    /// <summary>
    /// 余白カットコマンドクラス
    /// </summary>
    public class MarginCutCommand : OperationCommandBase
    {
        public MarginCutCommand(EditSnapShot snapShot) : base(snapShot) { }
        public MarginCutCommand(System.Collections.Generic.IEnumerable<EditSnapShot> snapShot) : base(snapShot) { }

        /// <summary>
        /// 余白カットの処理
        /// </summary>
        /// <param name="snapShot"></param>
        protected override void DoDetail(EditSnapShot snapShot)
        {
            var container = snapShot.EditContainer;
            ImageInfo targetObject = null;

            // The snapshot's own collection takes priority over Target, as in the delete command.
            if (container.EditObjectCollention != null)
                targetObject = container.EditObjectCollention[container.EditObjectIndex];
            else if (container.Target != null)
                targetObject = (ImageInfo)container.Target;

            if (targetObject == null || container == null)
                return;

            Point topLeft = targetObject.TrimRect.TopLeft;
            Point bottomRight = targetObject.TrimRect.BottomRight;

            //トリム範囲と余白を除いた範囲の重なる部分を求める
            topLeft.Y = Math.Max(targetObject.TrimRect.Top, targetObject.ExcludeBlankRect.Top);
            // The crop is the overlap of the two rectangles. Trim (0,0)-(100,100) and non-blank
            // (10,5)-(90,120) give (10,5)-(90,100).
            topLeft.X = Math.Max(targetObject.TrimRect.Left, targetObject.ExcludeBlankRect.Left);
            bottomRight.Y = Math.Min(targetObject.TrimRect.Bottom, targetObject.ExcludeBlankRect.Bottom);
            bottomRight.X = Math.Min(targetObject.TrimRect.Right, targetObject.ExcludeBlankRect.Right);

            Rect rect = new Rect(topLeft, bottomRight);

            // The corners are stored clockwise from top-left. ImageBaseFitToImage reads two of
            // them by PointDefine index.
            targetObject.Clip = new Point[] { rect.TopLeft, rect.TopRight, rect.BottomRight, rect.BottomLeft };

            // No logical page is passed, so KeepObjectInLogicalPage is called with null.
            ImageBaseFitToImage(targetObject);


            //ページ内からはみ出していないかの補正
            if (container.PageRect.Width != 0 && container.PageRect.Height != 0)
                EditLimitation.KeepObjectInPrintPage(container.PageRect, targetObject);
            else
                EditLimitation.KeepObjectInLogicalPage(container.OwnerLogicalPage, targetObject);
        }

        /// <summary>
        /// 元に戻す処理
        /// </summary>
        /// <param name="snapShot"></param>
        protected override void UndoDetail(EditSnapShot snapShot)
        {
            var container = snapShot.EditContainer;
            ImageInfo targetObject = null;

            if (container.EditObjectCollention != null)
                targetObject = container.EditObjectCollention[container.EditObjectIndex];
            else if (container.Target != null)
                targetObject = (ImageInfo)container.Target;


            if (targetObject == null || container == null)
                return;

            // The values come from the container and are not recomputed.
            targetObject.Clip = container.SrcClip;
            // Rotation is undone by subtracting the saved Degree, not by restoring an absolute
            // angle.
            targetObject.RotateAngle -= container.Degree;

            targetObject.Left = container.SrcPos.X;
            targetObject.Top = container.SrcPos.Y;

            // Without a saved matrix, the current transform is kept.
            targetObject.Matrix = container.SrcTransformMatrix ?? targetObject.Matrix;

            targetObject.Width = container.SrcObjectWidth;
            targetObject.Height = container.SrcObjectHeight;
        }
    }
}
