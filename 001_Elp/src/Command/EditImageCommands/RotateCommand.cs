/*
 * Rotates one image by a stored step in degrees and reverses it. Do and redo add Degree to the
 * angle and refit the image box to the rotated clip area with RotateImageBaseFitToImage. Undo
 * subtracts Degree and restores the saved position, size and transform instead of refitting. The
 * image comes from EditObjectCollention when that is set, otherwise from Target. Every direction
 * then pulls the image inside bounds taken from PageRect when it has area, otherwise from
 * PostRect.
 */
using System.Windows;
using Elp.Util;
using System.Collections.Generic;
using Elp.Defines;
using Elp.Pages;
using System.Windows.Media;

namespace Elp.Command.EditImageCommands
{
  
    public class RotateCommand : OperationCommandBase
    {
        // イメージクラス生成
        public RotateCommand(EditSnapShot snapShot)
            : base(snapShot) { }

        public RotateCommand(IEnumerable<EditSnapShot> snapShot)
            : base(snapShot) { }

        protected override void DoDetail(EditSnapShot snapShot)
        {
            EditInfoContainer edit = snapShot.EditContainer;

            ImageInfo info = null;
            // The collection wins over Target, and EditObjectIndex picks the image within it.
            if (edit.EditObjectCollention != null)
            {
                // PrintPage
                info = edit.EditObjectCollention[edit.EditObjectIndex];
            }
            else if (edit.Target != null)
            {
                // PhysicalPage
                info = (ImageInfo)edit.Target;
            }

            if (info == null) return;
            if (edit == null) return;

            // Redo adds Degree to the image's current angle, not to a saved angle, so it relies on
            // the angle being as undo left it.
            info.RotateAngle = RotateAngleDefine.ConvertAngle(info.RotateAngle + edit.Degree);


            //画像フィットに合わせて回転
            this.RotateImageBaseFitToImage(info);
            
            // 画像が大きく回転した時、
            // 描画位置が元の論理ページから外れたら、論理ページ内に入るように移動させる
            if (edit.PageRect.Width != 0 && edit.PageRect.Height != 0)
            {
                // A PageRect with zero width or height means no print-page bounds were recorded,
                // so the else branch uses PostRect instead.
                EditLimitation.KeepObjectInPrintPage(edit.PageRect, info);
            }
            else
            {
                // This LogicalPage is built only to carry PostRect's two corner points as bounds
                // and is not added to any page.
                var lp = new LogicalPage();

                lp.Points[PointDefine.LEFT_TOP_INDEX] = edit.PostRect.TopLeft;
                lp.Points[PointDefine.RIGHT_BOTTOM_INDEX] = edit.PostRect.BottomRight;

                EditLimitation.KeepObjectInLogicalPage(lp, info);
            }
        }
        /// <summary>
        /// 画像フィットに合わせて回転（やり直し用）
        /// </summary>
        protected override void RedoDetail(EditSnapShot snapShot)
        {
            EditInfoContainer edit = snapShot.EditContainer;

            ImageInfo info = null;
            if (edit.EditObjectCollention != null)
            {
                // PrintPage
                info = edit.EditObjectCollention[edit.EditObjectIndex];
            }
            else if (edit.Target != null)
            {
                // PhysicalPage
                info = (ImageInfo)edit.Target;
            }

            if (info == null) return;
            if (edit == null) return;

            info.RotateAngle = RotateAngleDefine.ConvertAngle(info.RotateAngle + edit.Degree);


            //画像フィットに合わせて回転
            this.RotateImageBaseFitToImage(info);

            // 画像が大きく回転した時、
            // 描画位置が元の論理ページから外れたら、論理ページ内に入るように移動させる
            if (edit.PageRect.Width != 0 && edit.PageRect.Height != 0)
            {
                EditLimitation.KeepObjectInPrintPage(edit.PageRect, info);
            }
            else
            {
                var lp = new LogicalPage();

                lp.Points[PointDefine.LEFT_TOP_INDEX] = edit.PostRect.TopLeft;
                lp.Points[PointDefine.RIGHT_BOTTOM_INDEX] = edit.PostRect.BottomRight;

                EditLimitation.KeepObjectInLogicalPage(lp, info);
            }
        }

        /// <summary>
        /// 回転角度と回転前の大きさ・位置を戻す（元に戻す用）
        /// </summary>
        protected override void UndoDetail(EditSnapShot snapShot)
        {
            EditInfoContainer edit = snapShot.EditContainer;

            ImageInfo info = null;
            if (edit.EditObjectCollention != null)
            {
                // PrintPage
                info = edit.EditObjectCollention[edit.EditObjectIndex];
            }
            else if (edit.Target != null)
            {
                // PhysicalPage
                info = (ImageInfo)edit.Target;
            }

            if (info == null) return;
            if (edit == null) return;

            // Undo does not call RotateImageBaseFitToImage; the saved transform and size describe
            // the box as it was before the rotation.
            info.RotateAngle = RotateAngleDefine.ConvertAngle(info.RotateAngle - edit.Degree);

            // 回転前の大きさ・位置に戻す
            info.Left = edit.SrcPos.X;
            info.Top = edit.SrcPos.Y;
            // When no transform was saved, the current one stays, and only the angle, position and
            // size are reverted.
            info.Matrix = (edit.SrcTransformMatrix == null) ? info.Matrix : edit.SrcTransformMatrix;
            info.Width = edit.SrcObjectWidth;
            info.Height = edit.SrcObjectHeight;

            // 画像が大きく回転した時、
            // 描画位置が元の論理ページから外れたら、論理ページ内に入るように移動させる
            if (edit.PageRect.Width != 0 && edit.PageRect.Height != 0)
            {
                // The keep-in-page step also runs after the restore, so the restored position can
                // still be moved.
                EditLimitation.KeepObjectInPrintPage(edit.PageRect, info);
            }
            else
            {
                var lp = new LogicalPage();

                lp.Points[PointDefine.LEFT_TOP_INDEX] = edit.PostRect.TopLeft;
                lp.Points[PointDefine.RIGHT_BOTTOM_INDEX] = edit.PostRect.BottomRight;

                EditLimitation.KeepObjectInLogicalPage(lp, info);
            }
        }


        /// <summary>
        /// クリップ領域のフィットに矩形回転フィットを合わせるように画像を回転します
        /// </summary>
        private void RotateImageBaseFitToImage(ImageInfo obj, LogicalPage lp = null)
        {
            // Only the LEFT_TOP and RIGHT_BOTTOM clip points are read, and the clip rectangle is
            // built from those two corners.
            var srcTopLeft = obj.Clip[PointDefine.LEFT_TOP_INDEX];
            var srcBottomRight = obj.Clip[PointDefine.RIGHT_BOTTOM_INDEX];

            //回転 前クリップ領域
            var srcClip = new Rect(srcTopLeft, srcBottomRight);
            //回転 前クリップ領域の中心
            var srcClipCenter = new Point(
                (srcClip.Width / 2.0) + srcClip.X,
                (srcClip.Height / 2.0) + srcClip.Y);

            // With no transform, nothing changes; Left, Top, Width and Height stay as they were.
            if (obj.Matrix != null)
            {
                var trans = new MatrixTransform(obj.Matrix.Value);
                // 変形後の中心点を計算
                var dstClipCenter = trans.Transform(srcClipCenter);
                // 変形後のクリップ領域を計算（回転＋平行移動で誤差が出ないように平行移動させる）
                var dstClip = trans.TransformBounds(srcClip);

                // 表示領域の座標情報と移動幅を算出し、表示領域を平行移動
                var orgObjectCenter = new Point((obj.Width / 2.0) + obj.Left, (obj.Height / 2.0) + obj.Top);
                // Example: clip (0,0)-(200,100) under a pure 90-degree matrix maps its centre
                // (100,50) to (-50,100) and its bounds to 100 by 200. An object at (10,20), sized
                // 200 by 100, keeps its centre (110,70), so it becomes (60,-30) sized 100 by 200.
                obj.Left = orgObjectCenter.X - (dstClip.Width / 2.0);
                obj.Top = orgObjectCenter.Y - (dstClip.Height / 2.0);
                obj.Width = dstClip.Width;
                obj.Height = dstClip.Height;

                var dstObjectCenter = new Point(obj.Width / 2.0, obj.Height / 2.0);
                // Continuing the example, the box centre (50,100) minus the transformed clip
                // centre (-50,100) adds 100 to OffsetX. That moves the clip centre to the middle
                // of the new box.
                var diffX = dstObjectCenter.X - dstClipCenter.X;
                var diffY = dstObjectCenter.Y - dstClipCenter.Y;

                // Xamlの部分の移動分を算出する
                var objMatrix = ((MatrixTransform)obj.Matrix).Matrix;
                objMatrix.OffsetX += diffX;
                objMatrix.OffsetY += diffY;
                // Matrix is a value type, so the edited copy has to be wrapped in a new
                // MatrixTransform and assigned back for the shift to apply.
                obj.Matrix = new MatrixTransform(objMatrix);

            }
        }
    }
}
