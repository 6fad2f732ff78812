/*
 * Finds the horizontal and vertical extent of all images across the grid of cut sheets, in preview
 * coordinates. Sheet i sits in column i % columnCount and row i / columnCount. Its offset is one
 * sheet width (or height) plus the gap, multiplied by that column (or row) index; for rows the
 * page-index label height is added too, converted by the view scaling rate. Each sheet's image
 * bounds are taken from its first logical page, shifted by the logical page position and the sheet
 * offset. The smallest start and the largest end over all sheets are returned through the ref
 * parameters.
 */
using Elp.Pages;
using Elp.Util;
using System.Collections.Generic;
using System.Linq;
using EasyLayoutPrint.Views.Defines;
using EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.Calculators;
using System;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.Calculators
{
    /// <summary>
    /// 各印紙面表示位置計算クラスです。
    /// </summary>
    class DisplayPositionCalculator
    {
        #region プロパティ
        /// <summary>
        /// 印紙面リストを取得・保持します。
        /// </summary>
        protected IList<PhysicalPage> PhysicalPages { get; private set; }

        /// <summary>
        /// 表示倍率を取得・保持します。
        /// </summary>
        protected double ViewScalingRate { get; private set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="physicalPages">印紙面リスト</param>
        /// <param name="viewScalingRate">表示倍率</param>
        public DisplayPositionCalculator(IList<PhysicalPage> physicalPages, double viewScalingRate)
        {
            // The list reference is stored, not copied, so later changes to the list are seen by
            // the next calculation.
            this.PhysicalPages = physicalPages;
            this.ViewScalingRate = viewScalingRate;
        }
        #endregion


        #region publicメソッド
        
        /// <summary>
        /// 水平方向の画像の表示位置を計算します。
        /// </summary>
        /// <param name="columnCount">列数</param>
        /// <param name="minLeftPos">表示位置の最小値(left)</param>
        /// <param name="maxRightPos">表示位置の最大値(right)</param>
        public void CalcImageHorizontalPosition(int columnCount, ref double minLeftPos, ref double maxRightPos)
        {
            // 最小位置、最大値を初期化
            minLeftPos = 0;
            // Both bounds start at 0. The minimum therefore never goes above 0 and the maximum
            // never goes below 0, and with no images both stay 0.
            maxRightPos = 0;

            // The index counts added sheets too, so a skipped AddPhysicalPage still takes up its
            // grid cell and pushes later sheets along. columnCount must be at least 1, or the
            // modulo throws. Every sheet that is not an added sheet must contain a LogicalPage,
            // because the first one found is dereferenced without a null check.
            for (var i = 0; i < this.PhysicalPages.Count; i++) 
            {
                // 印紙面を取得する
                var physicalPage = this.PhysicalPages[i];

                // 印紙面が追加印紙面の場合は集計対象としない
                if (!(physicalPage is AddPhysicalPage))
                {
                    // 表示位置を算出
                    double left =
                        (physicalPage.Points[Elp.Defines.PointDefine.RIGHT_BOTTOM_INDEX].X - physicalPage.Left +
                         PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY)
                        * (i % columnCount);

                    // 論理面を取得
                    var logicalPage = physicalPage.PageElementCollection
                        .Where((pe) => pe is LogicalPage)
                        .Select((pe) => (LogicalPage)pe)
                        .FirstOrDefault();
                    // 便宜的に先頭のみをサポート

                    // オブジェクトリストを画像に絞り込み取得
                    var objects = logicalPage.ObjectCollection
                        .Where((pe) => pe is ImageInfo)
                        .Select((pe) => (ImageInfo)pe);

                    // オブジェクトがあるときのみ、値を計算
                    if (objects.Count() > 0)
                    {
                        // 画像開始位置の最小値
                        double imgMinLeft = objects.Min((objInfo) => objInfo.Left);
                        // 画像終了位置の最大値
                        double imgMaxLeft = objects.Max(objInfo => objInfo.Left + objInfo.Width);

                        // 画像開始位置の絶対位置
                        double absoluteMinLeft = left + logicalPage.Left + imgMinLeft;
                        // 画像終了位置の絶対位置
                        double absoluteMaxRight = left + logicalPage.Left + imgMaxLeft;

                        // The sheet offset is the sheet width plus the gap constant, times the
                        // column index. For example, if width plus gap is 220 and columnCount is
                        // 3, sheet i=4 is in column 1 and is offset by 220. An image at Left 30 on
                        // a logical page at Left 10 then starts at 260.
                        if (absoluteMinLeft.SafeLessThan(minLeftPos))
                        {
                            // Keeps the smallest absolute image start seen so far across all
                            // sheets.
                            minLeftPos = absoluteMinLeft;
                        }
                        if (absoluteMaxRight.SafeMoreThan(maxRightPos))
                        {
                            // Keeps the largest absolute image end, which is the image Left plus
                            // Width, seen so far.
                            maxRightPos = absoluteMaxRight;
                        }
                    }
                }

            }

        }

        /// <summary>
        /// 垂直方向の画像の表示位置を計算します。
        /// </summary>
        /// <param name="columnCount">列数</param>
        /// <param name="minTopPos">表示位置の最小値(top)</param>
        /// <param name="maxBottomPos">表示位置の最大値(bottom)</param>
        public void CalcImageVerticalPosition(int columnCount, ref double minTopPos, ref double maxBottomPos)
        {
            // 最小位置、最大値を初期化
            minTopPos = 0;
            // Like the horizontal bounds, both start at 0, so they stay 0 when no sheet has an
            // image.
            maxBottomPos = 0;

            // The row is i / columnCount, using integer division, so with 3 columns sheets 0–2 are
            // in row 0 and sheets 3–5 are in row 1. The label height is divided by ViewScalingRate
            // so that a fixed on-screen label becomes model units: a label of 20 at rate 0.5 adds
            // 40 per row. A rate of 0 makes that term infinite.
            for (var i = 0; i < this.PhysicalPages.Count; i++)
            {
                // 印紙面を取得する
                var physicalPage = this.PhysicalPages[i];

                // 印紙面が追加印紙面の場合は集計対象としない
                if (!(physicalPage is AddPhysicalPage))
                {
                    // 表示位置を算出
                    double top =
                    (physicalPage.Points[Elp.Defines.PointDefine.RIGHT_BOTTOM_INDEX].Y - physicalPage.Top +
                     PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY_BOTTOM
                     + (PageLayoutDefine.PHYSICAL_PAGE_INDEX_LABEL_HEIGHT / this.ViewScalingRate))
                    * (i / columnCount);

                    // 論理面を取得
                    var logicalPage = physicalPage.PageElementCollection
                        .Where((pe) => pe is LogicalPage)
                        .Select((pe) => (LogicalPage)pe)
                        .FirstOrDefault();
                    // 便宜的に先頭のみをサポート

                    // オブジェクトリストを画像に絞り込み取得
                    var objects = logicalPage.ObjectCollection
                        .Where((pe) => pe is ImageInfo)
                        .Select((pe) => (ImageInfo)pe);

                    // オブジェクトがあるときのみ、値を計算
                    if (objects.Count() > 0)
                    {
                        // 画像開始位置の最小値
                        double imgMinTop = objects.Min((objInfo) => objInfo.Top);
                        // 画像終了位置の最大値
                        double imgMaxBottom = objects.Max(objInfo => objInfo.Top + objInfo.Height);

                        // 画像開始位置の絶対位置
                        double absoluteMinTop = top + logicalPage.Top + imgMinTop;
                        // 画像終了位置の絶対位置
                        double absoluteMaxBottom = top + logicalPage.Top + imgMaxBottom;

                        // Keeps the smallest absolute image top over all sheets.
                        if (absoluteMinTop.SafeLessThan(minTopPos))
                        {
                            minTopPos = absoluteMinTop;
                        }
                        if (absoluteMaxBottom.SafeMoreThan(maxBottomPos))
                        {
                            // Keeps the largest absolute image bottom, which is the image Top plus
                            // Height.
                            maxBottomPos = absoluteMaxBottom;
                        }
                    }
                }

            }
        }

        #endregion

    }
}
