/*
 * Computes the fit-to-screen zoom for the two-line order. Only the page-area width is replaced,
 * with two sheets side by side and one horizontal gap. The page-area height and the rest of the
 * calculation come from ScalingRateCalculator.
 */
using System.Collections.Generic;
using System.Windows;

using Elp.Pages;
using Elp.Pages.Interfaces;

using EasyLayoutPrint.Views.Defines;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.Calculators
{
    /// <summary>
	/// 2列表示時の表示倍率計算処理クラスです。
	/// </summary>
	class ScalingRateCalculatorTwoLine : ScalingRateCalculator
    {
        //追加印紙面は考慮しない
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="physicalPages">出力対象の物理面の集合</param>
        /// <param name="scrollViewerSize">画面エリアのサイズ</param>
        /// <param name="isDisplayScrollBar">各スクロールバーの表示状態</param>
        /// <param name="isShowPageIndex">ページ番号の表示状態</param>
        public ScalingRateCalculatorTwoLine(
            IEnumerable<IOperationInfo> physicalPages,
            Size scrollViewerSize,
            DirectionValue<bool> isDisplayScrollBar,
            bool isShowPageIndex)
            : base(physicalPages, scrollViewerSize, isDisplayScrollBar, isShowPageIndex)
        {
        }
        #endregion

        #region プロテクトメソッド
        /// <summary>
        /// 領域の幅を取得します。
        /// </summary>
        /// <returns>領域の幅</returns>
        protected override double GetPageAreaWidth()
        {
            // This is two sheet widths and one gap, so a width of 200 and a gap of 10 give 410. It
            // matches the base ruler width for 2 columns.
            return this.PhysicalPageWidth * 2 + PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY;
        }
        #endregion
    }
}
