/*
 * Computes the fit-to-screen zoom for the Z order on both sides. Both page-area dimensions are
 * replaced so that a whole front and back pair, with the gap between them, fits on screen.
 */
using System.Collections.Generic;
using System.Windows;

using Elp.Pages;
using Elp.Pages.Interfaces;

using EasyLayoutPrint.Views.Defines;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.Calculators
{
    /// <summary>
	/// Z順かつ両面表示時の表示倍率計算処理クラスです。
	/// </summary>
    class ScalingRateCalculatorZOrderDuplex : ScalingRateCalculator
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
        public ScalingRateCalculatorZOrderDuplex(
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
            // This is one pair: two sheet widths joined by the DUPLEX_BACK gap, which is the same
            // span the duplex ruler uses for its first two columns.
            return this.PhysicalPageWidth * 2 + PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY_DUPLEX_BACK;
        }
        /// <summary>
        /// 領域の高さを取得します。
        /// </summary>
        /// <returns>領域の高さ</returns>
        protected override double GetPageAreaHeight()
        {
            // The DUPLEX_BACK gap is added to the height as well, matching the extra height the
            // duplex ruler adds to the last row when the sheet count is even.
            return this.PhysicalPageHeight + PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY_DUPLEX_BACK;
        }
        #endregion
    }
}
