/*
 * Scales an image as an undoable step. The image is the entry at EditObjectIndex in
 * EditObjectCollention when that list is present, and Target otherwise. Do multiplies ScaleRate by
 * the container's Scale, reloads the content, fits the image base, then places and sizes the image
 * from PostRect. Undo divides by the same Scale and restores SrcPos. Both finish by clamping the
 * image into the print page for posters, or into its owning logical page otherwise.
 */
using System.Collections.Generic;
using System.Windows;
using Elp.Pages;
using Elp.Pages.Interfaces;
using Elp.Util;

namespace Elp.Command.EditImageCommands
{
    /// <summary>
    /// 拡大コマンド
    /// </summary>
    public class ScaleCommand : OperationCommandBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="snapShot"></param>
        public ScaleCommand(EditSnapShot snapShot) : base(snapShot) { }

        /// <summary>
        /// 複数編集
        /// </summary>
        /// <param name="snapShot"></param>
        public ScaleCommand(IEnumerable<EditSnapShot> snapShot) : base(snapShot) { }

        /// <summary>
        /// 実際に「Do」操作をする箇所
        /// </summary>
        protected override void DoDetail(EditSnapShot snapShot)
        {
            var e = snapShot.EditContainer;
            ImageInfo ii = null;
            if (e.EditObjectCollention != null)
            {
                ii = e.EditObjectCollention[e.EditObjectIndex];
            }
            else if (e.Target != null)
            {
                ii = (ImageInfo)e.Target;
            }
            if (ii == null || e == null) return;

            // 座標を取得しておく
            double oldLeft = ii.Left;
            // Left and Top are read before scaling because PostRect's Left and Top are offsets
            // added to them, while its Width and Height are absolute: an old left of 40 with
            // PostRect.Left of -10 ends at 30.
            double oldTop = ii.Top;

            // 拡大率をScaleRateに入れる
            ii.ScaleRate *= e.Scale;
            // Undo divides by the same Scale that multiplies the rate just above, so the two
            // cancel: a rate of 1.0 with Scale 1.5 becomes 1.5 and goes back to 1.0.
            ii.LoadContent(false, true, 0);

            this.ImageBaseFitToImage(ii, null);

            ii.Left = oldLeft + e.PostRect.Left;
            ii.Top = oldTop + e.PostRect.Top;
            ii.Width = e.PostRect.Width;
            // IsPostRectIncludeGap decides whether PostRect's height sets the plain Height or
            // HeightWithGaps.
            if (!e.IsPostRectIncludeGap)
            {
                ii.Height = e.PostRect.Height;
            }
            else
            {
                ii.HeightWithGaps = e.PostRect.Height;
            }

            // 編集制限
            if (e.PageRect.Width != 0 && e.PageRect.Height != 0)
            {
                // ポスターのとき
                EditLimitation.KeepObjectInPrintPage(e.PageRect, ii);
            }
            else
            {
                // ポスター以外
                EditLimitation.KeepObjectInLogicalPage(e.OwnerLogicalPage, ii);
            }
        }


        /// <summary>
        /// 実際に「Undo」操作をする箇所
        /// </summary>
        /// <param name="snapShot"></param>
        protected override void UndoDetail(EditSnapShot snapShot)
        {
            var e = snapShot.EditContainer;
            ImageInfo ii = null;
            if (e.EditObjectCollention != null)
            {
                ii = e.EditObjectCollention[e.EditObjectIndex];
            }
            else if (e.Target != null)
            {
                ii = (ImageInfo)e.Target;
            }
            if (ii == null || e == null) return;

            // 拡大率算出
            ii.ScaleRate = ii.ScaleRate / e.Scale;

            ii.LoadContent(false, true, 0);

            this.ImageBaseFitToImage(ii, null);

            // Undo sets only the position from the snapshot; it does not assign Width or Height.
            // The clamp that follows treats a non-zero PageRect as a poster and limits the image
            // to the whole print page.
            ii.Left = e.SrcPos.X;
            ii.Top = e.SrcPos.Y;

            // 編集制限
            if (e.PageRect.Width != 0 && e.PageRect.Height != 0)
            {
                // ポスターのとき
                EditLimitation.KeepObjectInPrintPage(e.PageRect, ii);

            }
            else
            {
                // ポスター以外
                EditLimitation.KeepObjectInLogicalPage(e.OwnerLogicalPage, ii);

            }
        }
    }
}
