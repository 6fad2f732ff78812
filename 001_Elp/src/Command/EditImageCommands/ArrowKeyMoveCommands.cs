/*
 * Records an arrow-key move of an image as an undoable step, and the move can cross from one page
 * container to another. Do changes nothing; only Undo and Redo touch the image. Undo moves the
 * image back into its source container when the two containers differ and restores SrcPos. Redo
 * repeats the move to DstContainer and DstPos.
 */
using System.Collections.Generic;
using System.Windows;
using Elp.Pages;
using Elp.Pages.Interfaces;

namespace Elp.Command.EditImageCommands
{
    /// <summary>
    /// 矢印(ARROW)キー移動コマンド
    /// </summary>
    public class ArrowKeyMoveCommands : OperationCommandBase
    {
        /// <summary>
        /// 生成
        /// </summary>
        /// <param name="snapShotList"></param>
        public ArrowKeyMoveCommands(IEnumerable<EditSnapShot> snapShotList) : base(snapShotList) { }

        /// <summary>
        /// 実際に「Do」操作をする箇所
        /// </summary>
        /// <param name="snapShot"></param>
        protected override void DoDetail(EditSnapShot snapShot)
        {
        }


        /// <summary>
        /// 実際に「Undo」操作をする箇所
        /// </summary>
        /// <param name="snapShot"></param>
        protected override void UndoDetail(EditSnapShot snapShot)
        {
            var e = snapShot.EditContainer;
            ImageInfo ii = null;
            if (e.Target != null)
            {
                ii = (ImageInfo)e.Target;
            }
            if (ii == null || e == null) return;

            IPageElementContainer srcContainer = e.SrcContainer;
            IPageElementContainer dstContainter = e.DstContainer;
            // The containers are compared with Equals below, so a move within one container only
            // resets the position.
            Point srcPos = e.SrcPos;

            // 移動元のコンテナと移動先のコンテナが異なる時
            if (!srcContainer.Equals(dstContainter))
            {
                // 移動先のコンテナから移動元のコンテナに移動
                dstContainter.Remove(ii);
                // Remove runs before Add, so the image is taken out of one container before it
                // joins the other.
                srcContainer.Add(ii);
            }

            // Top、Leftの位置を修正
            ii.Top = srcPos.Y;
            ii.Left = srcPos.X;
        }

        protected override void RedoDetail(EditSnapShot snapShot)
        {
            var e = snapShot.EditContainer;
            ImageInfo ii = null;
            if (e.Target != null)
            {
                ii = (ImageInfo)e.Target;
            }
            if (ii == null || e == null) return;

            IPageElementContainer srcContainer = e.SrcContainer;
            IPageElementContainer dstContainter = e.DstContainer;
            // Target position for Redo: a DstPos of (30, 12) ends with Left 30 and Top 12.
            Point dstPos = e.DstPos;

            // Redo changes nothing, not even the position, when either container is null.
            if (srcContainer != null && dstContainter != null)
            {
                // 移動元のコンテナと移動先のコンテナが異なるとき
                if (!srcContainer.Equals(dstContainter))
                {
                    // 移動元のコンテナから移動先のコンテナに移動
                    srcContainer.Remove(ii);
                    dstContainter.Add(ii);
                }

                // Top、Leftの位置を修正
                ii.Top = dstPos.Y;
                ii.Left = dstPos.X;
            }
        }
    }
}
