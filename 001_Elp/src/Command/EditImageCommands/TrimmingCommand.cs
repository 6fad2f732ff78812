/*
 * Trims an image by replacing its four-corner clip, and undo puts the saved clip and position
 * back. DoDetail and UndoDetail take the same path. Each picks the image from the snapshot's edit
 * container and finds its owning logical page from the page info passed as the do parameter. Each
 * then sets the clip and refits the image. Finally it keeps the image inside the print page
 * rectangle when that rectangle has a nonzero size, otherwise inside the logical page. GetNewClip
 * builds the new clip from the requested corners, bounded by the image's original size (or that
 * size less the printer margins) and held to a minimum side length.
 */
using Elp.Command.PageCollectionInfo;
using Elp.Defines;
using Elp.Pages;
using Elp.Util;
using System.Windows;

namespace Elp.Command.EditImageCommands
{
    public class TrimmingCommand : OperationCommandBase
    {
        /// <summary>
        /// コンストラクタ。引数で情報が取得できたので実装。（２）
        /// </summary>
        /// <param name="snapShot">編集情報</param>
        public TrimmingCommand(EditSnapShot snapShot) : base(snapShot) { }

        protected override void DoDetail(EditSnapShot snapShot)
        {
            //コマンド情報から、PageInfoを取得
            object obj = snapShot.DoParam;

            //コマンド情報から、EditInfoContainerを取得
            EditInfoContainer edit = snapShot.EditContainer;

            //画像加工情報を取得
            ImageInfo image = null;

            if (edit.EditObjectCollention != null)
            {
                // The collection takes precedence over Target, and EditObjectIndex must be a valid
                // index into it.
                image = edit.EditObjectCollention[edit.EditObjectIndex];
            }
            else if (edit.Target != null)
            {
                image = (ImageInfo)edit.Target;
            }

            if (null == image || null == edit)
            {
                return;
            }

            //印刷物から対象ロジカルページを獲得し、EditInfoContainerにセットする。
            PageCollectionInfo.PageCollectionInfo getInfo = new PageCollectionInfo.PageCollectionInfo();
            getInfo.PageInfo = obj as PageInfo;
            // Stored on the container because the logical-page limit below reads OwnerLogicalPage
            // from it.
            edit.OwnerLogicalPage = getInfo.GetLogicalPageFromImageInfo(image);

            //切抜き処理
            Point[] newClip = this.GetNewClip(image, edit);
            // Null means the requested rectangle lies wholly outside the allowed range, and the
            // image is then left exactly as it was.
            if (null != newClip)
            {
                // The clip is set before the fit and limit calls, so they receive the image with
                // its new clip.
                image.Clip = newClip;
                this.ImageBaseFitToImage(image, null);
                // A zero width or height in PageRect selects the logical page as the limit instead
                // of the print page.
                if (edit.PageRect.Width != 0 && edit.PageRect.Height != 0)
                {
                    EditLimitation.KeepObjectInPrintPage(edit.PageRect, image);
                }
                else
                {
                    EditLimitation.KeepObjectInLogicalPage(edit.OwnerLogicalPage, image);
                }
            }
        }

        protected override void UndoDetail(EditSnapShot snapShot)
        {
            //コマンド情報から、PageInfoを取得
            object obj = snapShot.DoParam;

            //コマンド情報から、EditInfoContainerを取得
            EditInfoContainer edit = snapShot.EditContainer;

            //画像加工情報を取得
            ImageInfo image = null;

            if (edit.EditObjectCollention != null)
            {
                image = edit.EditObjectCollention[edit.EditObjectIndex];
            }
            else if (edit.Target != null)
            {
                image = (ImageInfo)edit.Target;
            }

            if (null == image || null == edit)
            {
                return;
            }

            //印刷物から対象ロジカルページを獲得し、EditInfoContainerにセットする。
            PageCollectionInfo.PageCollectionInfo getInfo = new PageCollectionInfo.PageCollectionInfo();
            getInfo.PageInfo = obj as PageInfo;
            edit.OwnerLogicalPage = getInfo.GetLogicalPageFromImageInfo(image);

            //元に戻す処理
            Rect srcClip = new Rect(edit.SrcClip[PointDefine.LEFT_TOP_INDEX], edit.SrcClip[PointDefine.RIGHT_BOTTOM_INDEX]);

            // Corners go in the same order GetNewClip returns them: top-left, top-right,
            // bottom-right, bottom-left. Rect normalizes the two saved corners, so their order in
            // SrcClip does not matter.
            image.Clip = new Point[]
            {
                srcClip.TopLeft,
                srcClip.TopRight,
                srcClip.BottomRight,
                srcClip.BottomLeft
            };

            this.ImageBaseFitToImage(image, null);
            if (edit.PageRect.Width != 0 && edit.PageRect.Height != 0)
            {
                EditLimitation.KeepObjectInPrintPage(edit.PageRect, image);
            }
            else
            {
                EditLimitation.KeepObjectInLogicalPage(edit.OwnerLogicalPage, image);
            }
            // Position is restored last, so the saved position wins over any move made by the
            // limit call above.
            image.Left = edit.SrcPos.X;
            image.Top = edit.SrcPos.Y;
        }

        /// <summary>
        /// When the allowed range's width equals the minimum trim length exactly, the requested
        /// width is replaced by that width, and height is handled the same way. Rect is a value
        /// type, so the caller must use the returned copy. Only exact equality triggers the change.
        /// </summary>
        protected Rect CorrectTrimSize(Rect objectRect, Rect editRect)
        {
            //幅が0.5cmになった場合、高さを切抜き前の値に戻す
            if (objectRect.Width == EditLimitationDefine.TRIMMING_LENGTH_MIN)
            {
                editRect.Width = objectRect.Width;
            }

            //高さが0.5cmになった場合、幅を切抜き前の値に戻す
            if (objectRect.Height == EditLimitationDefine.TRIMMING_LENGTH_MIN)
            {
                editRect.Height = objectRect.Height;
            }

            return editRect;
        }

        /// <summary>
        /// This replaces the value rather than clamping it. A value outside the inclusive range
        /// becomes correctVal, whichever side it fell out on. Example: target 120, range 0 to 100
        /// and correction 0 give 0, not 100.
        /// </summary>
        protected double ValueToCorrectRange(double targetVal, double minVal, double maxVal, double correctVal)
        {
            if (targetVal < minVal || maxVal < targetVal)
            {
                targetVal = correctVal;
            }

            return targetVal;
        }

        /// <summary>
        /// Returns the four corners in clip order, or null on null input or when the requested
        /// rectangle does not meet the allowed range.
        /// </summary>
        protected virtual Point[] GetNewClip(ImageInfo obj, EditInfoContainer edit)
        {
            if (obj == null || edit == null)
            {
                return null;
            }
            Point ltPoint = edit.DstClip[PointDefine.LEFT_TOP_INDEX];
            Point rbPoint = edit.DstClip[PointDefine.RIGHT_BOTTOM_INDEX];

            Thickness margin = edit.PrinterMargin;

            Point rangeltPoint;
            Point rangerbPoint;
            // With IsCutDriverMargin set, the allowed range is the original image shrunk by the
            // printer margins. Example: 1000 by 800 with margins of 10 gives corners (10,10) and
            // (990,790).
            if (obj.IsCutDriverMargin)
            {
                //「＼」というよりは「↘」
                rangeltPoint = new Point(margin.Left, margin.Top);
                rangerbPoint = new Point(obj.OrgWidth - (margin.Right), obj.OrgHeight - (margin.Bottom));
            }
            else
            {
                rangeltPoint = new Point(0, 0);
                rangerbPoint = new Point(obj.OrgWidth, obj.OrgHeight);
            }

            Rect imgrect = new Rect(rangeltPoint, rangerbPoint);
            Rect newrect = new Rect(ltPoint, rbPoint);
            // WPF counts touching edges as intersecting, so only a rectangle fully apart from the
            // range yields null.
            if (!imgrect.IntersectsWith(newrect))
            {
                return null;
            }

            //切抜き後のサイズの調整
            newrect = this.CorrectTrimSize(imgrect, newrect);
            // Rect has normalized the corners, so ltPoint holds the smaller coordinates. Each
            // coordinate outside the range is then replaced by the range edge on its own side.
            // Example: with range 0 to 1000, a left of -20 becomes 0 and a right of 1200 becomes
            // 1000.
            ltPoint = newrect.TopLeft;
            rbPoint = newrect.BottomRight;

            //画像からはみ出ないよう調整
            ltPoint.X = ValueToCorrectRange(ltPoint.X, imgrect.Left, imgrect.Right, imgrect.Left);
            ltPoint.Y = ValueToCorrectRange(ltPoint.Y, imgrect.Top, imgrect.Bottom, imgrect.Top);

            rbPoint.X = ValueToCorrectRange(rbPoint.X, imgrect.Left, imgrect.Right, imgrect.Right);
            rbPoint.Y = ValueToCorrectRange(rbPoint.Y, imgrect.Top, imgrect.Bottom, imgrect.Bottom);

            // The minimum is divided by ScaleRate, so a larger scale gives a smaller minimum in
            // clip coordinates. Example: a ScaleRate of 2 halves it.
            double trim_min = EditLimitationDefine.TRIMMING_LENGTH_MIN / (double)obj.ScaleRate;

            // A short side is lengthened by moving the right or bottom edge, with the top-left
            // corner fixed. This runs after the range correction and is not checked against the
            // range again.
            if (rbPoint.X - ltPoint.X < trim_min)
            {
                rbPoint.X = ltPoint.X + trim_min;
            }
            if (rbPoint.Y - ltPoint.Y < trim_min)
            {
                rbPoint.Y = ltPoint.Y + trim_min;
            }

            newrect = new Rect(ltPoint, rbPoint);

            // Clockwise from top-left, the same order UndoDetail builds.
            return new Point[]
            {
                newrect.TopLeft,
                newrect.TopRight,
                newrect.BottomRight,
                newrect.BottomLeft
            };
        }
    }
}
