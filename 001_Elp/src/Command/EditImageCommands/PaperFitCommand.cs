/*
 * Undoes and redoes a paper-size change that fits every image to the new paper. Both directions
 * find their target from the snapshot's DoParam through GetEditTartget. They then resize the
 * physical page, the logical pages, or both, and rewrite every image on each logical page they
 * touch. Redo places each image with GetRectOfEditedImageInfo, using PostRect, Scale and
 * DstRotateAngle, and centres it on the resized logical page. Undo writes the saved Src values
 * back without recalculating anything. All changes go through ChangePhysicalPage,
 * ChangeLogicalPage and ChangeImageInfo, so both directions set the same fields in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elp.Pages;
using Elp.Util;
using Elp.Defines;
using System.Windows;

namespace Elp.Command.EditImageCommands
{
    #region 用紙サイズ変更：用紙にフィットボタン用コマンドクラス

    /// <summary>
    /// Snapshots go straight to OperationCommandBase; this class only supplies the redo and undo
    /// bodies that run for one EditSnapShot.
    /// </summary>
    public class PaperFitCommand : OperationCommandBase
    {
        // イメージクラス生成
        public PaperFitCommand(IEnumerable<EditSnapShot> snapShotList)
            : base(snapShotList) { }

        protected override void DoDetail(EditSnapShot snapShot)
        {
            var param = snapShot.DoParam;
            var edit = snapShot.EditContainer;
            // A snapshot without DoParam or EditContainer is skipped silently and leaves the pages
            // as they are.
            if (param == null || edit == null) return;

            // 操作対象の物理ページ、論理ページの取得
            PhysicalPage pp = null;
            LogicalPage tgtLp = null;
            // GetEditTartget sets at most one of the two. A PrintPage container yields only a
            // physical page. A PhysicalPage container yields the logical page at Index when Index
            // >= 0, otherwise the physical page itself. A LogicalPage container yields itself.
            this.GetEditTartget(param, edit, out pp, out tgtLp); // 取得する

            // 物理/論理ページ取得失敗時は終了
            if (pp == null && tgtLp == null) return;

            // 変更先用紙(物理/論理ページ)を選択中ページに変更
            if (tgtLp != null) // 論理ページが見つかった？
            {
                // When a logical page is the target, only that page and its images change; the
                // physical page that holds it keeps its size.
                this.ChangeLogicalPage(tgtLp, edit.DstLogicalPageRect, edit.DstLogicalPageFrameRect); // 論理ページ変更

                // 画像オブジェクトリストのイメージオブジェクト部分だけを型変換
                var iiList = tgtLp.ObjectCollection.OfType<ImageInfo>().ToList();

                iiList.ForEach(ii =>
                {
                    // The rectangle is worked out again for each image because the rotated cases
                    // read that image's own OrgWidth and OrgHeight. The clip, angle and scale are
                    // the same for every image on the page.
                    var rect = this.GetRectOfEditedImageInfo(tgtLp, ii, edit); // 計算した座標を入れるので一時保存
                    // The clip corners run clockwise from top-left and are taken from PostRect as
                    // is, without Scale, unlike the position and size.
                    Point[] clip = { edit.PostRect.TopLeft,  edit.PostRect.TopRight, edit.PostRect.BottomRight, edit.PostRect.BottomLeft };
                    this.ChangeImageInfo(ii, rect.TopLeft ,clip, edit.DstRotateAngle, edit.Scale, rect.Width, rect.Height);
                });
            }
            else // 物理ページしかなかった
            {
                // Indexはint.MaxValueかもしれないので、<0という条件
                if (edit.Index < 0) // 物理ページが選択中であった
                {
                    // This branch is reached from a PhysicalPage container, or from a PrintPage
                    // found through IndexofPP. Only the paper size changes; no logical page or
                    // image moves.
                    this.ChangePhysicalPage(pp, edit.DstPaperWidth, edit.DstPaperHeight); // 物理ページ変更
                }
                else // ページモードで物理ページが選択中であった
                {
                    // Index >= 0 with no logical page only arises from a PrintPage container,
                    // where Index chose the physical page. Every logical page on it is then
                    // resized and its images refitted.
                    this.ChangePhysicalPage(pp, edit.DstPaperWidth, edit.DstPaperHeight); // 物理ページ変更

                    // 物理ページのページエレメントコレクションをLogicalPageにキャストしたのち
                    var lpList = pp.PageElementCollection.OfType<LogicalPage>().ToList();
                    lpList.ForEach(lp => {
                        // Every logical page on the sheet receives the same DstLogicalPageRect, so
                        // all of them end up with the same Left, Top and size.
                        this.ChangeLogicalPage(lp, edit.DstLogicalPageRect, edit.DstLogicalPageFrameRect); // 論理ページ変更

                        // 画像オブジェクトリストのイメージオブジェクト部分だけを型変換
                        var iiList = lp.ObjectCollection.OfType<ImageInfo>().ToList();

                        iiList.ForEach(ii =>
                        {
                            var rect = this.GetRectOfEditedImageInfo(lp, ii, edit); // 計算した座標を入れるので一時保存
                            Point[] clip = { edit.PostRect.TopLeft, edit.PostRect.TopRight, edit.PostRect.BottomRight, edit.PostRect.BottomLeft };
                            this.ChangeImageInfo(ii, rect.TopLeft, clip, edit.DstRotateAngle, edit.Scale, rect.Width, rect.Height);
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Mirror of DoDetail that restores the Src values. It finds its target through the same
        /// GetEditTartget rules, so the snapshot's container and indexes decide which pages are
        /// restored.
        /// </summary>
        protected override void UndoDetail(EditSnapShot snapShot)
        {
            var param = snapShot.DoParam;
            var edit = snapShot.EditContainer;
            if (param == null || edit == null) return;

            // 操作対象の物理ページ、論理ページの取得
            PhysicalPage pp = null;
            LogicalPage tgtLp = null;
            this.GetEditTartget(param, edit, out pp, out tgtLp); // 取得する

            // 物理/論理ページ取得失敗時は終了
            if (pp == null && tgtLp == null) return;

            // 変更元用紙(物理/論理ページ)を選択中ページに変更
            if (tgtLp != null) // 論理ページが見つかった？
            {
                this.ChangeLogicalPage(tgtLp, edit.SrcLogicalPageRect, edit.SrcLogicalPageFrameRect); // 論理ページ変更

                // 画像オブジェクトリストのイメージオブジェクト部分だけを型変換
                var iiList = tgtLp.ObjectCollection.OfType<ImageInfo>().ToList();

                iiList.ForEach(ii =>
                {
                // Undo does not recentre anything: every image on the page receives the same saved
                // SrcPos, SrcClip, SrcRotateAngle, SrcScale and size.
                this.ChangeImageInfo(ii, edit.SrcPos, edit.SrcClip, edit.SrcRotateAngle, edit.SrcScale, edit.SrcObjectWidth, edit.SrcObjectHeight);
                });
            }
            else // 物理ページしかなかった
            {
                // Indexはint.MaxValueかもしれないので、<0という条件
                if (edit.Index < 0) // 物理ページが選択中であった
                {
                    this.ChangePhysicalPage(pp, edit.SrcPaperWidth, edit.SrcPaperHeight); // 物理ページ変更
                }
                else // ページモードで物理ページが選択中であった
                {
                    this.ChangePhysicalPage(pp, edit.SrcPaperWidth, edit.SrcPaperHeight); // 物理ページ変更

                    // 物理ページのページエレメントコレクションをLogicalPageにキャストしたのち
                    var lpList = pp.PageElementCollection.OfType<LogicalPage>().ToList();
                    lpList.ForEach(lp => {
                        this.ChangeLogicalPage(lp, edit.SrcLogicalPageRect, edit.SrcLogicalPageFrameRect); // 論理ページ変更

                        // 画像オブジェクトリストのイメージオブジェクト部分だけを型変換
                        var iiList = lp.ObjectCollection.OfType<ImageInfo>().ToList();

                        iiList.ForEach(ii =>
                        {
                            this.ChangeImageInfo(ii, edit.SrcPos, edit.SrcClip, edit.SrcRotateAngle, edit.SrcScale, edit.SrcObjectWidth, edit.SrcObjectHeight);
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Both outputs start as null, so a container of any type other than PrintPage,
        /// PhysicalPage or LogicalPage gives nothing to change, and the callers return.
        /// </summary>
        private void GetEditTartget(object container, EditInfoContainer edit, out PhysicalPage pp, out LogicalPage lp)
        {
            pp = null;
            lp = null;

            if (container is PrintPage)
            {
                var page = (PrintPage)container;

                // Index wins over IndexofPP when both are non-negative; when both are negative, pp
                // stays null.
                if (edit.Index >= 0) pp = page.PhysicalPageCollection[edit.Index];
                else if (edit.IndexofPP >= 0) pp = page.PhysicalPageCollection[edit.IndexofPP];
            }
            else if (container is PhysicalPage)
            {
                PhysicalPage p = (PhysicalPage)container;

                // The element at Index is cast directly, so an element that is not a LogicalPage
                // throws InvalidCastException here.
                if (edit.Index >= 0) lp = (LogicalPage)p.PageElementCollection[edit.Index];
                else pp = p;
            }
            else if (container is LogicalPage)
            {
                lp = (LogicalPage)container;
            }
        }

        /// <summary>
        /// Only OrgWidth and OrgHeight are written; the physical page's position and contents are
        /// left alone.
        /// </summary>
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

            // A null frameRect keeps the current FrameRect, so a container that saved no frame
            // does not clear it.
            if (frameRect.HasValue)
            {
                lp.FrameRect = new Rect(frameRect.Value.X, frameRect.Value.Y, frameRect.Value.Width, frameRect.Value.Height);
            }
        }

        /// <summary>
        /// SetRotateScaleRate runs before the size is written, and SetCanvasLeftTop runs last, so
        /// it works from the final Left, Top, Width and Height.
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
        /// Starts from minus the PostRect offset times Scale and a size of PostRect times Scale. It
        /// adjusts these for quarter and half turns, then centres the image by adding half the page
        /// space left over. Example at angle 0, with PostRect (10,20,100,50) and Scale 2 on a 300
        /// by 200 page: left is -20, top is -40 and the size is 200 by 100, so the result is
        /// (30,10), sized 200 by 100.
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

            // A quarter turn one way measures the left offset from the image's right edge, then
            // swaps x with y and width with height. Example: OrgWidth 400, PostRect.Right 110 and
            // Scale 2 give left -580, which becomes top, while the old top of -40 becomes left.
            // The size of 200 by 100 becomes 100 by 200.
            if (angle == -90.0 || angle == 270.0)
            {
                left = -((ii.OrgWidth - edit.PostRect.Right) * edit.Scale);
                DoubleExtensions.Swap(ref left, ref top);
                DoubleExtensions.Swap(ref right, ref bottom);
            }
            else if (angle == 90.0 || angle == -270.0)
            {
                // The opposite quarter turn measures the top offset from the image's bottom edge
                // instead, before the same swap.
                top = -((ii.OrgHeight - edit.PostRect.Bottom) * edit.Scale);
                DoubleExtensions.Swap(ref left, ref top);
                DoubleExtensions.Swap(ref right, ref bottom);
            }
            else if (angle == 180.0)
            {
                // A half turn keeps the axes but measures both offsets from the right and bottom
                // edges. Any other angle, 0 included, keeps the unrotated values.
                left = -((ii.OrgWidth - edit.PostRect.Right) * edit.Scale);
                top = -((ii.OrgHeight - edit.PostRect.Bottom) * edit.Scale);
            }
            var orgWidth = lp.OrgWidth;
            var orgHeight = lp.OrgHeight;

            // The differences go negative when the image is larger than the page, which shifts the
            // image left or up so that it stays centred.
            var deltaWidth = orgWidth - right;
            var deltaHeight = orgHeight - bottom;

            point.X = left + (deltaWidth / 2.0);
            point.Y = top + (deltaHeight / 2.0);

            size.Width = right;
            size.Height = bottom;
            return new Rect(point, size);
        }

    }
    #endregion
}
