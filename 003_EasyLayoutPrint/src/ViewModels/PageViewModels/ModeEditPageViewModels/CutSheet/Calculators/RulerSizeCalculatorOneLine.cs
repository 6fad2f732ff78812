/*
 * Sizes the ruler for the one-line order, where all sheets are stacked in a single column: one
 * column, and one row per sheet, including added sheets.
 */
using EasyLayoutPrint.ViewModels.Defines;
using Elp.Pages;
using System;
using System.Collections.Generic;
using System.Windows;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.Calculators
{
    /// <summary>
    /// 縦に表示する順序の場合の、印紙面表示可能横数、縦数を計算するクラスです。
    /// </summary>
    class RulerSizeCalculatorOneLine : RulerSizeCalculatorBase
    {
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="physicalPages">印紙面リスト</param>
        /// <param name="scrollViewerViewportSize">ビュー用ScrollViewer表示サイズ</param>
        /// <param name="viewScalingRate">表示倍率</param>
        /// <param name="isShowPageIndex">印紙面番号表示有無</param>
        public RulerSizeCalculatorOneLine(IList<PhysicalPage> physicalPages, Size scrollViewerViewportSize, double viewScalingRate, bool isShowPageIndex) 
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
            // Always one column, whatever the viewport width or sheet count.
            return 1;
        }

        /// <summary>
        /// 印紙面の行数を計算します。
        /// </summary>
        /// <returns>行数</returns>
        public override int CalcPhysicalPageRowCount()
        {
            // One row per sheet, and at least one row, as with the column count, so an empty list
            // keeps the base height from going negative.
            return Math.Max(1, this.PhysicalPageCount);
        }

        #endregion

    }
}
