/*
 * Chooses the ruler-size calculator that matches the preview order. Only the Z order has a
 * separate duplex variant; the one-line and two-line orders ignore the duplex flag.
 */
using System.Collections.Generic;
using System.Windows;
using Elp.Defines;
using Elp.Pages;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.Calculators
{
    /// <summary>
    /// 定規計算モジュール生成クラスです。
    /// </summary>
    class RulerSizeCalculatorFactory
    {
        #region publicメソッド
        /// <summary>
        /// 定規計算モジュールを生成します。
        /// </summary>
        /// <param name="previewOrder">プレビュー順序</param>
        /// <param name="isDuplex">両面有無</param>
        /// <param name="physicalPages">印紙面リスト</param>
        /// <param name="scrollViewerViewportSize">ビュー用ScrollViewer表示サイズ</param>
        /// <param name="viewScalingRate">表示倍率</param>
        /// <param name="isShowPageIndex">印紙面番号表示有無</param>
        /// <returns>定規計算モジュールインスタンス</returns>
        public static IRulerSizeCalculator Create(
            PreviewOrderType previewOrder,
            bool isDuplex,
            IList<PhysicalPage> physicalPages,
            Size scrollViewerViewportSize,
            double viewScalingRate,
            bool isShowPageIndex)
        {
            IRulerSizeCalculator calculator = null;

            // Z order is the only order whose column count depends on the viewport width, which is
            // why duplex pairs need their own calculator here.
            if (previewOrder == PreviewOrderType.Z)
            {
                //両面の場合
                if(isDuplex)
                {
                    calculator = new RulerSizeCalculatorZOrderDuplex(physicalPages, scrollViewerViewportSize, viewScalingRate, isShowPageIndex);
                }
                //片面の場合
                else
                {
                    calculator = new RulerSizeCalculatorZOrder(physicalPages, scrollViewerViewportSize, viewScalingRate, isShowPageIndex);
                }
            }
            else if (previewOrder == PreviewOrderType.OneLine)
            {
                // A single vertical column, the same for simplex and duplex.
                calculator = new RulerSizeCalculatorOneLine(physicalPages, scrollViewerViewportSize, viewScalingRate, isShowPageIndex);
            }
            else if(previewOrder == PreviewOrderType.TwoLine)
            {
                // Two columns, the same for simplex and duplex.
                calculator = new RulerSizeCalculatorTwoLine(physicalPages, scrollViewerViewportSize, viewScalingRate, isShowPageIndex);
            }
            // Any other preview order value leaves this null, so callers must handle a null
            // calculator.
            return calculator;
        }
        #endregion
    }
}
