/*
 * Sizes the ruler for the Z order on simplex sheets. Here the number of columns is however many
 * sheets fit across the viewport at the current scaling rate, and the rows are the sheet count
 * divided by that, rounded up.
 */
using EasyLayoutPrint.Views.Defines;
using Elp.Pages;
using System;
using System.Collections.Generic;
using System.Windows;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.Calculators
{
    /// <summary>
    /// Z順で表示する順序の場合の、印紙面表示可能横数、縦数を計算するクラスです。
    /// 且つ、片面の場合です。
    /// </summary>
    class RulerSizeCalculatorZOrder : RulerSizeCalculatorBase
    {
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="physicalPages">印紙面リスト</param>
        /// <param name="scrollViewerViewportSize">ビュー用ScrollViewer表示サイズ</param>
        /// <param name="viewScalingRate">表示倍率</param>
        /// <param name="isShowPageIndex">印紙面番号表示有無</param>
        public RulerSizeCalculatorZOrder(IList<PhysicalPage> physicalPages, Size scrollViewerViewportSize, double viewScalingRate, bool isShowPageIndex) 
            : base(physicalPages, scrollViewerViewportSize, viewScalingRate, isShowPageIndex)
        { }
        #endregion


        #region publicメソッド

        /// <summary>
        /// 印紙面の列数を計算します。
        /// </summary>
        /// <returns>列数</returns>
        public override int CalcPhysicalPageColumnCount()
        {
            // With no sheets, one column is returned so that callers never divide by zero.
            if (this.PhysicalPageCount < 1)
            {
                return 1;
            }
            // The first sheet takes only its own width. Each further column needs a width plus a
            // gap, all in screen units, and margins come off both sides. For example, with a
            // viewport of 1000, a margin of 20, a sheet width of 200, a gap of 10 and a rate of 1:
            // (1000-40-200)/210 = 3.6, which truncates to 3, plus 1 gives 4. The result is then
            // clamped to between 1 and the sheet count.
            double physicalPageWidth = this.PhysicalPageWidth;
            // 1列あたりの表示幅(画面割合に補正しているためViewScalingRateを乗算する)
            double columnWidth = (physicalPageWidth + PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY) * ViewScalingRate;
            // 印紙面そのものの幅(画面割合に補正しているためViewScalingRateを乗算する)
            double physicalPageDispWidth = physicalPageWidth * ViewScalingRate;
            
            // 印紙面表示エリア余白は左右共通なので左余白分のみを取得
            double pageMargin = PageLayoutDefine.EDIT_PAGE_MARGIN_UNIT;

            // Viewer幅から印紙面表示エリア余白、2枚目以降の印紙面幅を減算した値が
            // 3枚目以降に加える印紙面数となる
            return Math.Min(
                    Math.Max(
                        (int)((this.ScrollViewerViewportSize.Width - pageMargin * 2 - physicalPageDispWidth) / columnWidth) + 1,
                    1),
                    this.PhysicalPageCount);
        }

        /// <summary>
        /// 印紙面の行数を計算します。
        /// </summary>
        /// <returns>行数</returns>
        public override int CalcPhysicalPageRowCount()
        {
            if (this.PhysicalPageCount < 1)
            {
                return 1;
            }
            // The row count is rounded up. For example, 7 sheets in 3 columns give 2 rows plus 1
            // for the remainder, which is 3 rows.
            int columnCount = this.CalcPhysicalPageColumnCount();
            int rowCount = this.PhysicalPageCount / columnCount;
            if (this.PhysicalPageCount % columnCount > 0)
            {
                rowCount++;
            }
            // Always at least one row. The guard above already makes the count positive here.
            return Math.Max(rowCount, 1);
        }

        #endregion
    }
}
