/*
 * Sizes the ruler for the Z order when printing on both sides. In this layout the gap after every
 * odd position (the 1st, 3rd and so on) is the DUPLEX_BACK constant, and the gap after every even
 * position is the DUPLEX constant. Columns are fitted to the viewport two at a time, so the column
 * count is always even unless it is clamped to an odd sheet count. Both ruler sizes are overridden
 * because the gaps alternate and the vertical spacing uses the duplex gap.
 */
using EasyLayoutPrint.Views.Defines;
using Elp.Pages;
using System;
using System.Collections.Generic;
using System.Windows;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.Calculators
{
    /// <summary>
    /// Z順で表示する順序の場合で、且つ両面の場合の、印紙面表示可能横数、縦数を計算するクラスです。
    /// </summary>
    class RulerSizeCalculatorZOrderDuplex : RulerSizeCalculatorBase
    {
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="physicalPages">印紙面リスト</param>
        /// <param name="scrollViewerViewportSize">ビュー用ScrollViewer表示サイズ</param>
        /// <param name="viewScalingRate">表示倍率</param>
        /// <param name="isShowPageIndex">印紙面番号表示有無</param>
        public RulerSizeCalculatorZOrderDuplex(IList<PhysicalPage> physicalPages, Size scrollViewerViewportSize, double viewScalingRate, bool isShowPageIndex) 
            : base(physicalPages, scrollViewerViewportSize, viewScalingRate, isShowPageIndex)
        { }
        #endregion


        #region publicメソッド

        /// <summary>
        /// 定規の幅を計算します。
        /// </summary>
        /// <returns>定規の幅</returns>
        public override double CalcRulerWidth()
        {
            // Stays 0 if the calculation throws.
            double rulerWidth = 0;
            try
            {
                double physicalPageWidth = this.PhysicalPageWidth;
                // This span is a sheet followed by the DUPLEX_BACK gap; spaceBackWidth below is a
                // sheet followed by the DUPLEX gap.
                double spaceFrontWidth = physicalPageWidth + PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY_DUPLEX_BACK;
                double spaceBackWidth = physicalPageWidth + PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY_DUPLEX;
                int columnCount = this.CalcPhysicalPageColumnCount();
                // The number of each kind of span depends on whether the count is odd or even.
                // ScalingRateCalculator.CalcWidthScalingRate uses the same split, so any change
                // must be made in both places.
                if(columnCount % 2 == 0)
                {
                    // With an even count, the last gap would be a DUPLEX gap and is left out. For
                    // example, 4 columns give (w+B)*2 + (w+D)*1 + w = 4w+2B+D.
                    rulerWidth = spaceFrontWidth * (columnCount / 2) + spaceBackWidth * ((columnCount / 2) - 1) + (physicalPageWidth * 1);
                }
                else
                {
                    // With an odd count both kinds of span appear equally. For example, 3 columns
                    // give (w+B) + (w+D) + w = 3w+B+D.
                    rulerWidth = spaceFrontWidth * (columnCount / 2) + spaceBackWidth * (columnCount / 2) + (physicalPageWidth * 1);
                }
            }
            catch (System.Exception) { }

            // Any exception is swallowed and 0 is returned.
            return rulerWidth;
        }

        /// <summary>
        /// 定規の高さを計算します。
        /// </summary>
        /// <returns>定規の高さ</returns>
        public override double CalcRulerHeight()
        {
            // Stays 0 if the calculation throws.
            double rulerHeight = 0;
            try
            {
                double physicalPageHeight = this.PhysicalPageHeight;
                // Rows are separated by the DUPLEX gap here, not by the bottom gap the base class
                // uses.
                double spaceHeight = physicalPageHeight + PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY_DUPLEX;
                //印紙面番号表示の場合は印紙面番号表示サイズを加算
                if (this.IsShowPageIndex && ViewScalingRate > 0)
                {
                    spaceHeight += PageLayoutDefine.PHYSICAL_PAGE_INDEX_LABEL_HEIGHT / ViewScalingRate;
                }

                // When the sheet count is even, the last row's height is increased by the
                // DUPLEX_BACK gap before the rows are added up. For example, a height of 150, a
                // spacing of 170, 2 rows and an even count give 170 + 150 + B.
                int rowCount = this.CalcPhysicalPageRowCount();
                // 偶数枚数の場合、裏面との間隔分を加算する
                if (this.PhysicalPageCount % 2 == 0) physicalPageHeight += PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY_DUPLEX_BACK;
                rulerHeight = spaceHeight * (rowCount - 1) + physicalPageHeight;
            }
            catch (System.Exception) { }

            return rulerHeight;
        }

        /// <summary>
        /// 印紙面の列数を計算します。
        /// </summary>
        /// <returns>列数</returns>
        public override int CalcPhysicalPageColumnCount()
        {
            // With no sheets, one column is returned so that the row count below never divides by
            // zero.
            if (this.PhysicalPageCount < 1)
            {
                return 1;
            }

            // One step in the fit is a pair of sheets with both gaps. The first pair needs only
            // two widths and the gap between them. For example, with a viewport of 1000, a margin
            // of 20, a width of 200, D of 10, B of 5 and a rate of 1: (1000-40-405)/415 = 1.33,
            // which truncates to 1, plus 1 gives 2 pairs, or 4 columns. That is clamped to at most
            // the sheet count, so 3 sheets give 3 columns.
            double physicalPageWidth = this.PhysicalPageWidth;
            // 1列あたりの表示幅(画面割合に補正しているためViewScalingRateを乗算する)
            double columnWidth = (physicalPageWidth * 2 + PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY_DUPLEX + PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY_DUPLEX_BACK) * ViewScalingRate;

            // 印紙面そのものの幅(画面割合に補正しているためViewScalingRateを乗算する)
            double physicalPageDispWidth = (physicalPageWidth * 2 + PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY_DUPLEX_BACK) * ViewScalingRate;

            // 印紙面表示エリア余白は左右共通なので左余白分のみを取得
            double pageMargin = PageLayoutDefine.EDIT_PAGE_MARGIN_UNIT;

            // Viewer幅から印紙面表示エリア余白、2枚目以降の印紙面幅を減算した値が
            // 3枚目以降に加える印紙面数となる
            return Math.Min(
                    Math.Max(
                        ((int)((this.ScrollViewerViewportSize.Width - pageMargin * 2 - physicalPageDispWidth) / columnWidth) + 1) * 2,
                    1),
                    this.PhysicalPageCount);
        }

        /// <summary>
        /// 印紙面の行数を計算します。
        /// </summary>
        /// <returns>行数</returns>
        public override int CalcPhysicalPageRowCount()
        {
            // There is no empty-list guard here. The column count is 1 for no sheets, so 0/1 gives
            // 0 and the Max below raises it to 1.
            int columnCount = this.CalcPhysicalPageColumnCount();
            int rowCount = this.PhysicalPageCount / columnCount;
            if (this.PhysicalPageCount % columnCount > 0)
            {
                rowCount++;
            }
            rowCount = Math.Max(rowCount, 1);
            return rowCount;
        }

        #endregion
    }
}
