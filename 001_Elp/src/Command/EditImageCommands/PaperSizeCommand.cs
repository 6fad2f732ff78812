/*
 * Undoes and redoes a paper-size change that also resizes the physical page and refits images.
 * Both directions read the page lists from a PageCollectionInfo built from the snapshot's DoParam.
 * They pick the physical page by the destination or source physical index and the logical page by
 * Index, each only when it lies inside the collection. Nothing changes unless the logical page is
 * found. Redo places each image through GetRectOfEditedImageInfo, which centres it through the
 * overridable GetPageDiffSizeOfEditedImageInfo and stretches it to the page when the source was
 * borderless. Undo writes back the saved Src values.
 */
using System.Collections.Generic;
using System.Linq;

using Elp.Pages;
using Elp.Util;
using Elp.Defines;
using System.Windows;
using Elp.Command.PageCollectionInfo;

namespace Elp.Command.EditImageCommands
{
    //  用紙サイズ変更＆操作前状態へ(Undo)＆操作後状態へ(Redo)処理を実現する
    public class PaperSizeCommand : OperationCommandBase
    {
        // イメージクラス生成
        public PaperSizeCommand(IEnumerable<EditSnapShot> editSnapShotList)
            : base(editSnapShotList) { }

        protected override void DoDetail(EditSnapShot snapShot)
        {
            var param = snapShot.DoParam;
            var edit = snapShot.EditContainer;
            if (param == null || edit == null) return;

            // 操作対象の物理ページ、論理ページの取得
            PhysicalPage pp = null;
            LogicalPage tgtLp = null;

            PageCollectionInfo.PageCollectionInfo PCInfo = new PageCollectionInfo.PageCollectionInfo();

            // DoParam is assigned with as, so a DoParam that is not a PageInfo is handed to
            // PageCollectionInfo as null.
            PCInfo.PageInfo = param as PageInfo;

            int physicalCount = PCInfo.PhysicalPageCollection.Count;

            // Redo looks up the physical page by DstIndexofPP, while undo uses SrcIndexofPP, so
            // each direction resizes the page recorded for its own side. An index out of range
            // leaves pp null, and only the logical page and images change.
            if ((edit.DstIndexofPP >= 0) && (edit.DstIndexofPP < physicalCount))
            {
                pp = PCInfo.PhysicalPageCollection[edit.DstIndexofPP];
            }

            // Index is looked up in PCInfo.LogicalPageCollection, not among one physical page's
            // elements. An index outside that collection leaves tgtLp null, and the whole call
            // then does nothing.
            if ((edit.Index >= 0) && (edit.Index < PCInfo.LogicalPageCollection.Count))
            {
                tgtLp = PCInfo.LogicalPageCollection[edit.Index];
            }

            // 変更先用紙(物理/論理ページ)を選択中ページに変更
            if (tgtLp != null) // 論理ページが見つかった？
            {
                // The physical page is resized first, and it is skipped without error when it was
                // not found.
                if (pp != null)
                {
                    this.ChangePhysicalPage(pp, edit.DstPaperWidth, edit.DstPaperHeight);
                }
                this.ChangeLogicalPage(tgtLp, edit.DstLogicalPageRect, edit.DstLogicalPageFrameRect); // 論理ページ変更

                // 画像オブジェクトリストのイメージオブジェクト部分だけを型変換
                var iiList = tgtLp.ObjectCollection.OfType<ImageInfo>().ToList();

                iiList.ForEach(ii =>
                {
                    // Worked out again for each image because the rotated cases read that image's
                    // OrgWidth and OrgHeight; the clip, angle and scale are shared by all images
                    // on the page.
                    var rect = this.GetRectOfEditedImageInfo(tgtLp, ii, edit); // 計算した座標を入れるので一時保存
                    Point[] clip = { edit.PostRect.TopLeft,  edit.PostRect.TopRight, edit.PostRect.BottomRight, edit.PostRect.BottomLeft };
                    this.ChangeImageInfo(ii, rect.TopLeft ,clip, edit.DstRotateAngle, edit.Scale, rect.Width, rect.Height);
                });
            }
        }

        protected override void UndoDetail(EditSnapShot snapShot)
        {
            var param = snapShot.DoParam;
            var edit = snapShot.EditContainer;
            if (param == null || edit == null) return;

            // 操作対象の物理ページ、論理ページの取得
            PhysicalPage pp = null;
            LogicalPage tgtLp = null;

            PageCollectionInfo.PageCollectionInfo PCInfo = new PageCollectionInfo.PageCollectionInfo();

            PCInfo.PageInfo = param as PageInfo;

            int physicalCount = PCInfo.PhysicalPageCollection.Count;

            if ((edit.SrcIndexofPP >= 0) && (edit.SrcIndexofPP < physicalCount))
            {
                pp = PCInfo.PhysicalPageCollection[edit.SrcIndexofPP];
            }

            if ((edit.Index >= 0) && (edit.Index < PCInfo.LogicalPageCollection.Count))
            {
                tgtLp = PCInfo.LogicalPageCollection[edit.Index];
            }

            // 変更元用紙(物理/論理ページ)を選択中ページに変更
            if (tgtLp != null) // 論理ページが見つかった？
            {
                if (pp != null)
                {
                    this.ChangePhysicalPage(pp, edit.SrcPaperWidth, edit.SrcPaperHeight);
                }
                this.ChangeLogicalPage(tgtLp, edit.SrcLogicalPageRect, edit.SrcLogicalPageFrameRect); // 論理ページ変更

                // 画像オブジェクトリストのイメージオブジェクト部分だけを型変換
                var iiList = tgtLp.ObjectCollection.OfType<ImageInfo>().ToList();

                iiList.ForEach(ii =>
                {
                    // Every image on the page is restored to the same saved values, with no
                    // recentring.
                    this.ChangeImageInfo(ii, edit.SrcPos, edit.SrcClip, edit.SrcRotateAngle, edit.SrcScale, edit.SrcObjectWidth, edit.SrcObjectHeight);
                });
            }
        }

        /// <summary>
        /// Gives the logical page and edit.OwnerPhysicalPage for a LogicalPage container, and null
        /// for both outputs otherwise.
        /// </summary>
        private void GetEditTartget(object container, EditInfoContainer edit, out PhysicalPage pp, out LogicalPage lp)
        {
            pp = null;
            lp = null;

            if (container is LogicalPage)
            {
                lp = (LogicalPage)container;
                pp = edit.OwnerPhysicalPage;
            }
        }

        private void ChangePhysicalPage(PhysicalPage pp, double width, double height)
        {
            pp.OrgHeight = height;
            pp.OrgWidth = width;
        }

        private void ChangeLogicalPage(LogicalPage lp, Rect rect, Rect? frameRect)
        {
            lp.OrgHeight = rect.Height;
            lp.OrgWidth = rect.Width;

            lp.Left = rect.Left;
            lp.Top = rect.Top;

            // A null frameRect keeps the current FrameRect.
            if (frameRect.HasValue)
            {
                lp.FrameRect = new Rect(frameRect.Value.X, frameRect.Value.Y, frameRect.Value.Width, frameRect.Value.Height);
            }
        }

        /// <summary>
        /// The rotation and scale are set before the size, and SetCanvasLeftTop runs last, so it
        /// sees the final position and size.
        /// </summary>
        private void ChangeImageInfo(ImageInfo ii, Point positionTopLeft, Point[] clip, int rotateAngle, double scale, double width, double height)
        {
            ii.Left = positionTopLeft.X;
            ii.Top = positionTopLeft.Y;
            ii.Clip = clip;
            // 回転と拡縮率を設定
            ii.SetRotateScaleRate(rotateAngle, scale);
            // 高さと幅を設定
            ii.Width = width;
            ii.Height = height;
            // 左上座標を再計算
            ii.SetCanvasLeftTop();
        }

        /// <summary>
        /// Follows the fit-to-paper calculation for the offsets and the quarter-turn swaps. It then
        /// centres by the difference from GetPageDiffSizeOfEditedImageInfo, and for a borderless
        /// source it replaces the size with the logical page size after that difference has been
        /// taken.
        /// </summary>
        private Rect GetRectOfEditedImageInfo(LogicalPage lp, ImageInfo ii, EditInfoContainer edit)
        {
            Point point = new Point();
            Size size = new Size();

            double left = -(edit.PostRect.Left * edit.Scale);
            double top = -(edit.PostRect.Top * edit.Scale);
            double right = edit.PostRect.Width * edit.Scale;
            double bottom = edit.PostRect.Height * edit.Scale;

            var angle = edit.DstRotateAngle;

            if (angle == -90.0 || angle == 270.0)
            {
                left = -((ii.OrgWidth - edit.PostRect.Right) * edit.Scale);
                DoubleExtensions.Swap(ref left, ref top);
                DoubleExtensions.Swap(ref right, ref bottom);
            }
            else if (angle == 90.0 || angle == -270.0)
            {
                top = -((ii.OrgHeight - edit.PostRect.Bottom) * edit.Scale);
                DoubleExtensions.Swap(ref left, ref top);
                DoubleExtensions.Swap(ref right, ref bottom);
            }
            else if (angle == 180.0)
            {
                left = -((ii.OrgWidth - edit.PostRect.Right) * edit.Scale);
                top = -((ii.OrgHeight - edit.PostRect.Bottom) * edit.Scale);
            }
            size.Width = right;
            size.Height = bottom;

            // 画像と論理ページの幅の差を求める
            double pageDiffWidth = 0d;
            double pageDiffHeight = 0d;
            // right and bottom are the scaled width and height after any swap, so the difference
            // is measured against the rotated size.
            this.GetPageDiffSizeOfEditedImageInfo(edit, lp, right, bottom, out pageDiffWidth, out pageDiffHeight);

            // 編集前が全面印刷指定の場合、画像サイズを論理ページサイズと同等に設定
            if (edit.SrcIsBorderless)
            {
                // Example: a 300 by 200 page, a scaled image of 400 by 100, and left and top of 0
                // give an offset of (-50,50) from differences of -100 and 100. The size then
                // becomes 300 by 200.
                size.Width = lp.OrgWidth;
                size.Height = lp.OrgHeight;
            }

            point.X = left + (pageDiffWidth / 2.0);
            point.Y = top + (pageDiffHeight / 2.0);

            return new Rect(point, size);
        }

        /// <summary>
        /// 画像とページの大きさの差を取得する
        /// </summary>
        protected virtual void GetPageDiffSizeOfEditedImageInfo(EditInfoContainer edit, LogicalPage lp
            , double imageWidth, double imageHeight, out double pageDiffWidth, out double pageDiffHeight)
        {
            // 編集前が全面印刷指定の場合、ページの大きさが変化していると
            // 移動量の計算がおかしくなるので、0になる可能性が戻る計算にする
            if (edit.SrcIsBorderless)
            {
                // Not clamped: an image wider than the page gives a negative difference, so it
                // moves left or up to stay centred.
                pageDiffWidth = lp.OrgWidth - imageWidth;
                pageDiffHeight = lp.OrgHeight - imageHeight;
            }
            else
            {
                // Clamped at zero: a 400 by 100 image on a 300 by 200 page gives differences of 0
                // and 100. The wider axis keeps its PostRect offset, and only the smaller axis is
                // centred.
                pageDiffWidth = System.Math.Max(lp.OrgWidth - imageWidth, 0d);
                pageDiffHeight = System.Math.Max(lp.OrgHeight - imageHeight, 0d);
            }
        }
    }
}
