/*
 * Sizes the ruler for the two-line order: two columns, or one when there is only a single sheet,
 * with rows filled two at a time.
 */
using System.Collections.Generic;
using System.Windows;
using Elp.Pages;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.Calculators
{
    /// <summary>
    /// 2列表示する順序の場合の、印紙面表示可能横数、縦数を計算するクラスです。
    /// </summary>
    class RulerSizeCalculatorTwoLine : RulerSizeCalculatorBase
    {
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="physicalPages">印紙面リスト</param>
        /// <param name="scrollViewerViewportSize">ビュー用ScrollViewer表示サイズ</param>
        /// <param name="viewScalingRate">表示倍率</param>
        /// <param name="isShowPageIndex">印紙面番号表示有無</param>
        public RulerSizeCalculatorTwoLine(IList<PhysicalPage> physicalPages, Size scrollViewerViewportSize, double viewScalingRate, bool isShowPageIndex)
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
            // With 0 or 1 sheets a single column is used, so the ruler width has no gap.
            if (this.PhysicalPageCount < 2)
            {
                return 1;
            }
            return 2;
        }

        /// <summary>
        /// 印紙面の行数を計算します。
        /// </summary>
        /// <returns>行数</returns>
        public override int CalcPhysicalPageRowCount()
        {
            // This is the row count rounded up to whole rows: 5 sheets give 2+1 = 3 rows, 4 sheets
            // give 2 rows, and 0 sheets give 1 row, as with the column count, so the ruler height has no gap.
            if (this.PhysicalPageCount < 1)
            {
                return 1;
            }
            return (this.PhysicalPageCount / 2) + (this.PhysicalPageCount % 2);
        }

        #endregion

    }
}
