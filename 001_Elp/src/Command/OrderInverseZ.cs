/*
 * Implements the layout order that fills rows right to left, top to bottom. Each row starts at the
 * page's right edge, each image goes just left of the previous one, and a full row wraps back to
 * the right edge on a new line. The class also finds where to resume after objects already on a
 * logical page. For indexing, it supplies the band line and the right-to-left order
 * AutoArrangeUtil uses to number elements. Positions are top-left corners in page coordinates,
 * with Y growing downward.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Elp.Defines;
using Elp.Pages;
using Elp.Util;

namespace Elp.Command
{
    /// <summary>
    /// 自動配置『▼へ』
    /// 用紙の右上から左方向へ配置し、
    /// 配置できなくなったら次の行の右端から配置する
    /// </summary>
    public class OrderInverseZ : AutoArrangeBase
    {
        /// <summary>
        /// ラベル右上の配置開始位置取得
        /// </summary>
        /// <param name="logicalPageRect">論理ページの領域と座標情報</param>
        /// <param name="objSize">画像情報のサイズ(角度は使わない)</param>
        /// <returns></returns>
        public override Point GetPaperTopPos(Rect logicalPageRect, Size objSize)
            => new Point(logicalPageRect.Right - objSize.Width, 0);

        /// <summary>
        /// 指定した列の最終配置画像情報から
        /// 最初の配置候補点を返却する。
        /// </summary>
        /// <param name="lp">論理ページ情報</param>
        /// <param name="objSize">配置候補点</param>
        /// <returns>配置候補の座標</returns>
        public override Point GetPartialReArrangeTopPos(LogicalPage lp, Size objSize)
        {
            // Starts from the object GetLastObject picks using each element's bottom Y. The
            // rectangle from the page's left X to that object's bottom-left corner spans its row
            // to its left, and the lambda yields the smallest bottom-left X among the items
            // GetIntersectItemsLine passes it.
            var preColumnObj = GetLastObject(lp, (pageElement)
                => pageElement.Points[PointDefine.RIGHT_BOTTOM_INDEX].Y);
            var nowColumnRect = new Rect(
                new Point(lp.Points[PointDefine.LEFT_TOP_INDEX].X,
                    preColumnObj.Points[PointDefine.LEFT_TOP_INDEX].Y),
                preColumnObj.Points[PointDefine.LEFT_BOTTOM_INDEX]);

            // 一番左の座標
            var bodyMinLeft = GetIntersectItemsLine(lp, nowColumnRect, list =>
            {
                var cast = list.Cast<PageElement>();
                if (cast == null)
                {
                    return default(double?);
                }
                else
                {
                    return cast.Min(imageinfo => imageinfo.Points[PointDefine.LEFT_BOTTOM_INDEX].X);
                }
            });

            // 配置対象の画像情報から左端の値を返却
            var retRightMostPos = preColumnObj.Points[PointDefine.LEFT_TOP_INDEX].Y;
            // When that search yields NaN, the last object's own left edge is used. The new image
            // goes just left of that edge, on the object's top line.
            var retLeftMostTop = !double.IsNaN(bodyMinLeft) ? bodyMinLeft : preColumnObj.Points[PointDefine.LEFT_BOTTOM_INDEX].X;

            // 誤差含めて0で判定
            if (retLeftMostTop.SafeEquals(objSize.Width, 1E-05))
            {
                // Snapping to 0 when the remaining space equals the image width within 1E-05 keeps
                // a tiny floating difference from leaving the image slightly off the left edge.
                // Otherwise the image's width is subtracted, e.g. a leftmost 120 and width 50 give
                // 70.
                retLeftMostTop = 0;
            }
            else
            {
                retLeftMostTop -= objSize.Width;
            }

            return new Point(retLeftMostTop, retRightMostPos);
        }

        /// <summary>
        /// ラベルに面付けし続けられるラインを取得する
        /// </summary>
        /// <param name="candidatePos">候補座標</param>
        /// <returns></returns>
        public override double GetPartialReArrangeLine(Point candidatePos)
            => candidatePos.Y;

        /// <summary>
        /// 指定した列の確定オブジェクトから、
        /// 次の配置候補行を取得する。
        /// </summary>
        /// <param name="lp">論理ページ情報</param>
        /// <returns></returns>
        public override double GetPartialReArrangeNextLine(LogicalPage lp)
            => lp.ObjectCollection.Cast<ImageInfo>().Max(obj =>
               obj.Points[PointDefine.RIGHT_BOTTOM_INDEX].Y + (obj.GapCount * obj.GapLength * obj.ScaleRate));

        /// <summary>
        /// 直前の画像情報から横軸方向の
        /// 第一候補とするラベルコーナー点を
        /// 取得する。
        /// </summary>
        /// <param name="preObjArea">直前の画像情報</param>
        /// <param name="objSize">配置候補の座標</param>
        /// <param name="objLine">画像情報</param>
        /// <returns></returns>
        public override Point GetFirstCandidatePoint(Rect preObjArea, Size objSize, double objLine)
        {
            // This uses the same snapping as the resume case. A previous left of 100 and width 50
            // give 50, and a previous left within 1E-05 of 50 gives exactly 0. Y stays on the
            // current row line.
            var x = preObjArea.Left;
            // 誤差含めて0で判定
            if (x.SafeEquals(objSize.Width, 1E-05))
            {
                x = 0;
            }
            else
            {
                x -= objSize.Width;
            }

            return new Point(x, objLine);
        }

        /// <summary>
        /// 直前の列情報を踏まえて
        /// 横軸方向の第二候補、改行動作時の
        /// 配置候補点を取得する
        /// </summary>
        /// <param name="logicalPageRect">論理ページの領域と座標情報</param>
        /// <param name="objSize">配置候補の座標</param>
        /// <param name="objLine">画像情報</param>
        /// <returns></returns>
        public override Point GetSecondCandidatePoint(Rect logicalPageRect, Size objSize, double objLine)
            => new Point(logicalPageRect.Right - objSize.Width, objLine);

        /// <summary>
        /// これ以上配置候補点が取れない場合の
        /// 最終配置位置を返却する
        /// </summary>
        /// <param name="logicalPageRect">論理ページの領域と座標情報</param>
        /// <param name="objWidth">画像領域の横幅</param>
        /// <returns></returns>
        public override Point GetPaperLastPos(Rect logicalPageRect, double objWidth = 0)
        {
            // nLimit is 100 mm converted to pixels. The returned point puts the image's right edge
            // nLimit to the right of the page's left edge and its top nLimit above the page
            // bottom.
            var nLimit = SizeUnitConvertUtil.ConvertToPixel(100, SizeUnitTypes.Millimeter);
            return new Point(logicalPageRect.Left + nLimit - objWidth,
                logicalPageRect.Bottom - nLimit);
        }

        /// <summary>
        /// 自動配置時の座標補正
        /// </summary>
        /// <param name="arrangeMargin">自動配置時の間隔</param>
        /// <param name="targetPos">候補座標</param>
        /// <param name="logicalPageRect">論理ページの領域と座標情報</param>
        /// <param name="objSize">画像情報のサイズ</param>
        /// <returns></returns>
        public override Point CalcInterval(double arrangeMargin, Point targetPos,
            Rect logicalPageRect, Size objSize)
        {
            // The margin is subtracted only when the image would not touch the page's right edge,
            // so a row's first image stays flush right. With page right 200, width 50 and margin
            // 2, x 150 stays 150 and x 100 becomes 98.
            targetPos.X = targetPos.X - ((targetPos.X + objSize.Width).SafeEquals(logicalPageRect.Right, 1E-05)
                ? 0 : arrangeMargin);
            return targetPos;
        }

        /// <summary>
        /// インデックスを振り分けるべきオブジェクトを抜き出すための
        /// 判定ライン値を取得する
        /// </summary>
        /// <param name="collection">オブジェクトコレクション</param>
        /// <returns></returns>
        public override double GetObjectNumJudgeLine(ObservableCollection<PageElement> collection)
        {
            var minLine = 0.0;
            var noIndexedCollection = collection.Where(ii => ii.ObjectNum == 0);
            // Takes the first unnumbered element with the smallest Top and uses its vertical
            // midpoint. Returns 0 when nothing is unnumbered.
            var leftTopObj = noIndexedCollection
                .Where(ii => ii.Top == noIndexedCollection.Min(i => i.Top)).FirstOrDefault();
            if (leftTopObj != null)
            {
                var edgeObjMidLine =
                    (leftTopObj.Points[PointDefine.LEFT_BOTTOM_INDEX].Y
                     + leftTopObj.Points[PointDefine.LEFT_TOP_INDEX].Y) / 2;

                // Among unnumbered elements whose Top is at or above that midpoint, the largest
                // right X is found. The first unnumbered element with that right X supplies the
                // returned midpoint, and AddIndex then numbers unnumbered elements whose Top is at
                // or above it.
                var edgeRightMaxTopObj = noIndexedCollection
                    .Where(ii => ii.Points[PointDefine.RIGHT_TOP_INDEX].X
                        == noIndexedCollection
                        .Where(i => i.Top <= edgeObjMidLine)
                        .Max(i => i.Points[PointDefine.RIGHT_TOP_INDEX].X))
                        .FirstOrDefault();
                if (edgeRightMaxTopObj != null)
                {
                    minLine = (edgeRightMaxTopObj.Points[PointDefine.LEFT_TOP_INDEX].Y
                            + edgeRightMaxTopObj.Points[PointDefine.LEFT_BOTTOM_INDEX].Y) / 2;
                }
            }

            return minLine;
        }

        /// <summary>
        /// インデックスを付与する順にオブジェクトを並べ替える
        /// </summary>
        /// <param name="targetCollection">オブジェクトのコレクション</param>
        /// <returns></returns>
        public override IEnumerable<PageElement> IndexingItemsReorder(IEnumerable<PageElement> targetCollection)
            => targetCollection.OfType<ImageInfo>().OrderByDescending(ii => ii.Points[PointDefine.LEFT_BOTTOM_INDEX].X).ThenBy(ii => ii.PngFilePath);
    }
}
