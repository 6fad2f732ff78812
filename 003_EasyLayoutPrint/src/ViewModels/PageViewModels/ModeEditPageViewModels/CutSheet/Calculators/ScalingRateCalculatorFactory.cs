/*
 * Chooses the zoom-rate calculator that matches the preview order. The simplex Z order and the
 * one-line order share the base single-sheet calculator, and only the Z order distinguishes duplex
 * printing.
 */
using System.Collections.Generic;
using System.Windows;

using Elp;
using Elp.Defines;
using Elp.Pages;
using Elp.Pages.Interfaces;

using EasyLayoutPrint.ViewModels.Defines;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.Calculators
{
    /// <summary>
	/// 表示倍率計算処理クラスのファクトリークラスです。
	/// </summary>
	class ScalingRateCalculatorFactory
    {
        #region publicメソッド
        /// <summary>
        /// 表示倍率計算クラスを生成します。
        /// </summary>
        /// <param name="physicalPages">出力対象の物理面の集合</param>
        /// <param name="scrollViewerSize">画面エリアのサイズ</param>
        /// <param name="isDisplayScrollBar">各スクロールバーの表示状態</param>
        /// <param name="isShowPageIndex">ページ番号の表示状態</param>
        /// <param name="previewOrderType">プレビュー順序</param>
        /// <param name="isDuplex">両面有無</param>
        /// <returns>表示倍率計算処理クラスのインスタンスを生成します。</returns>
        public static IScalingRateCalculator Create(
            IEnumerable<IOperationInfo> physicalPages,
            Size scrollViewerSize,
            DirectionValue<bool> isDisplayScrollBar,
            bool isShowPageIndex,
            PreviewOrderType previewOrderType,
            bool isDuplex)
        {
            IScalingRateCalculator calculator = null;
            // Only the Z order checks isDuplex; the one-line and two-line orders are the same for
            // simplex and duplex.
            if (previewOrderType == PreviewOrderType.Z)
            {
                //両面の場合
                if(isDuplex)
                {
                    // A front and back pair has to fit on screen, so the duplex Z order uses the
                    // pair-sized page area.
                    calculator = new ScalingRateCalculatorZOrderDuplex(physicalPages, scrollViewerSize, isDisplayScrollBar, isShowPageIndex);
                }
                //片面の場合
                else
                {
                    // The simplex Z order fits a single sheet; the columns it shows are worked out
                    // separately by the ruler calculator.
                    calculator = new ScalingRateCalculator(physicalPages, scrollViewerSize, isDisplayScrollBar, isShowPageIndex);
                }
            }
            else if (previewOrderType == PreviewOrderType.OneLine)
            {
                // The one-line order also fits a single sheet, the same as the simplex Z order.
                calculator = new ScalingRateCalculator(physicalPages, scrollViewerSize, isDisplayScrollBar, isShowPageIndex); ;
            }
            else if (previewOrderType == PreviewOrderType.TwoLine)
            {
                calculator = new ScalingRateCalculatorTwoLine(physicalPages, scrollViewerSize, isDisplayScrollBar, isShowPageIndex); ;
            }
            // Any other order value returns null.
            return calculator;
        }
        #endregion
    }
}
