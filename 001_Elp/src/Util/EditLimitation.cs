/*
 * Adjusts an ImageInfo's Left and Top, never its size, to hold it within a region. The two Keep
 * methods clamp the object so that its right edge stays at least OBJECT_OVERLAP_LOGICALPAGE_MIN
 * past the left bound and its left edge at least that much before the right bound. The same
 * applies vertically, and the checks run left, right, top, bottom in that order. FitObjectLeftTop
 * instead moves the object to a default position when any edge crosses the logical page.
 * Logical-page checks measure from the page's top-left corner, while KeepObjectInPrintPage uses
 * the given rectangle's coordinates as they are.
 */
using System;
using System.Windows;
using Elp.Defines;
using Elp.Pages;
using Elp.Pages.Interfaces;

namespace Elp.Util
{
    public static class EditLimitation
    {
        /// <summary>
        /// オブジェクトを論理ページ内にとどめます
        /// </summary>
        /// <param name="pageElementCntr">論理ページ</param>
        /// <param name="ii">対象のオブジェクト</param>
        public static void KeepObjectInLogicalPage(IPageElementContainer pageElementCntr, ImageInfo ii)
        {
            // Any other container leaves the object untouched.
            if (pageElementCntr is LogicalPage)
            {
                var logicalPage = (LogicalPage)pageElementCntr;

                // A point minus itself, so this is always the zero vector, which makes the left
                // and top bounds 0.
                Vector logicalPosL = logicalPage.Points[PointDefine.LEFT_TOP_INDEX] - logicalPage.Points[PointDefine.LEFT_TOP_INDEX];
                // Page width and height, taken as a vector from the page's top-left corner.
                Vector logicalPosR = logicalPage.Points[PointDefine.RIGHT_BOTTOM_INDEX] - logicalPage.Points[PointDefine.LEFT_TOP_INDEX];

                // 左　左端-オブジェクト右端
                if (logicalPosL.X + EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN > (ii.Left + ii.Width))
                {
                    // Places the right edge exactly on the margin by setting Left to margin minus
                    // Width.
                    ii.Left = (logicalPosL.X + EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN) - ii.Width;
                }

                // 右　右端-オブジェクト左端
                if (logicalPosR.X - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN < ii.Left)
                {
                    // Runs after the left rule, so when page width plus object width is less than
                    // twice the margin, this right-side position wins.
                    ii.Left = logicalPosR.X - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN;
                }

                // 上　上端-オブジェクト下端
                if (logicalPosL.Y + EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN > (ii.Top + ii.Height))
                {
                    // The same rule applied vertically: the bottom edge lands exactly on the
                    // margin below the top bound.
                    ii.Top = (logicalPosL.Y + EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN) - ii.Height;
                }

                // 下　下端-オブジェクト上端
                if (logicalPosR.Y - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN < ii.Top)
                {
                    // Runs after the top rule and overrides it when both rules apply.
                    ii.Top = logicalPosR.Y - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN;
                }
            }
        }

        /// <summary>
        /// オブジェクトを印刷可能領域内にとどめます
        /// </summary>
        /// <param name="pageEnableRect">キャンパスの寸法制限</param>
        /// <param name="ii">対象のオブジェクト</param>
        public static void KeepObjectInPrintPage(Rect pageEnableRect, ImageInfo ii)
        {
            // Bounds come straight from the rectangle, with no shift to page-relative coordinates.
            Point pagePosL = pageEnableRect.TopLeft;
            Point pagePosR = pageEnableRect.BottomRight;

            // 左　左端-オブジェクト右端
            if (pagePosL.X + EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN > (ii.Left + ii.Width))
            {
                // Applies the same four rules in the same order as KeepObjectInLogicalPage, here
                // against the rectangle's edges.
                ii.Left = (pagePosL.X + EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN) - ii.Width;
            }

            // 右　右端-オブジェクト左端
            if (pagePosR.X - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN < ii.Left)
            {
                ii.Left = pagePosR.X - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN;
            }

            // 上　上端-オブジェクト下端
            if (pagePosL.Y + EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN > (ii.Top + ii.Height))
            {
                ii.Top = (pagePosL.Y + EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN) - ii.Height;
            }

            // 下　下端-オブジェクト上端
            if (pagePosR.Y - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN < ii.Top)
            {
                ii.Top = pagePosR.Y - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN;
            }
        }

        /// <summary>
        /// 論理ページの左上にオブジェクトを補正する
        /// </summary>
        /// <param name="pageElementCntr">論理ページ</param>
        /// <param name="ii">対象のオブジェクト</param>
        public static void FitObjectLeftTop(IPageElementContainer pageElementCntr, ImageInfo ii)
        {
            if (pageElementCntr is LogicalPage)
            {
                // オブジェクトが論理ページからはみ出した場合
                if (ValidateObjectProtrude((LogicalPage)pageElementCntr, ii))
                {
                    // Only the position changes, so an object larger than the page still crosses
                    // its edges afterward.
                    ResetObjectPos(ii);
                }
            }
        }

        /// <summary>
        /// 2点からRectを作ります
        /// </summary>
        /// <param name="pos1">座標1</param>
        /// <param name="pos2">座標2</param>
        /// <returns>座標</returns>
        public static Rect Rect(Point pos1, Point pos2)
        {
            // Taking the min and max on each axis lets the two points be any pair of opposite
            // corners: (5,8) and (2,3) give left 2, top 3, width 3 and height 5.
            double left = Math.Min(pos1.X, pos2.X);
            double top = Math.Min(pos1.Y, pos2.Y);
            double right = Math.Max(pos1.X, pos2.X);
            double bottom = Math.Max(pos1.Y, pos2.Y);

            return new Rect(new Point(left, top), new Point(right, bottom));
        }

        /// <summary>
        /// オブジェクトが論理ページ内に存在するかをチェックします
        /// </summary>
        /// <param name="logicalPage">チェック対象の論理ページ</param>
        /// <param name="imageInfo">チェック対象のオブジェクト情報</param>
        /// <returns>校正が必要な場合はture</returns>
        private static bool ValidateObjectProtrude(LogicalPage logicalPage, ImageInfo imageInfo)
        {
            bool isReset = false;

            // Again the zero vector, so the left and top bounds are 0.
            Vector logicalPos = logicalPage.Points[PointDefine.LEFT_TOP_INDEX] - logicalPage.Points[PointDefine.LEFT_TOP_INDEX];
            Vector logicalSize = logicalPage.Points[PointDefine.RIGHT_BOTTOM_INDEX] - logicalPage.Points[PointDefine.LEFT_TOP_INDEX];

            // Edges lying exactly on a bound count as inside; only a strict overrun on any side
            // triggers the reset.
            if (logicalPos.X > imageInfo.Left
                || logicalSize.X < imageInfo.Left + imageInfo.Width
                || logicalPos.Y > imageInfo.Top
                || logicalSize.Y < imageInfo.Top + imageInfo.Height)
            {
                // 左上に移動させる
                isReset = true;
            }

            return isReset;
        }

        /// <summary>
        /// オブジェクトの座標を初期化（0, 0）をします
        /// </summary>
        /// <param name="imageInfo">対象のオブジェクト情報</param>
        private static void ResetObjectPos(ImageInfo imageInfo)
        {
            imageInfo.Left = EditLimitationDefine.OBJECT_DEFOULT_POS.X;
            imageInfo.Top = EditLimitationDefine.OBJECT_DEFOULT_POS.Y;
        }
    }
}
