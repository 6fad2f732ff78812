/*
 * Computes preview zoom rates by dividing the usable viewport size by a page-area size in model
 * units. The usable size is the viewport minus a fixed scroll-bar size and the edit-page margins,
 * and, for height, minus the page-index label when it is shown. Subclasses change only
 * GetPageAreaWidth and GetPageAreaHeight; the overall fit takes the smaller of the width and
 * height rates. CalcWidthScalingRate instead fits a given number of columns, using the same gap
 * pattern as the ruler calculators.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;

using Elp.Pages;
using Elp.Pages.Interfaces;
using Elp.Util;

using EasyLayoutPrint.Views.Defines;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.Calculators
{
    /// <summary>
	/// 表示倍率計算処理クラスです。
	/// </summary>
	class ScalingRateCalculator : IScalingRateCalculator
    {
        #region プロパティ
        /// <summary>
        /// 出力対象の物理面の集合を取得します。
        /// </summary>
        protected IEnumerable<IOperationInfo> PhysicalPages { get; private set; }

        /// <summary>
        /// 　画面エリアのサイズを取得します。
        /// </summary>
        protected Size ScrollViewerSize { get; private set; }

        /// <summary>
        /// 各スクロールバーの表示状態を取得します。
        /// </summary>
        protected DirectionValue<bool> IsDisplayScrollBar { get; private set; }

        /// <summary>
        /// ページ番号の表示状態を取得します。
        /// true:表示、false:非表示
        /// </summary>
        protected bool IsShowPageIndex { get; private set; }

        /// <summary>
        /// 印紙面の高さを取得します。
        /// </summary>
        protected double PhysicalPageHeight
        {
            get
            {
                // Only the first entry is read, so all sheets are assumed to share its size. An
                // empty set gives 0.
                var page = this.PhysicalPages.FirstOrDefault();
                if (page == null)
                    return 0;
                return page.OrgHeight;
            }
        }

        /// <summary>
        /// 印紙面の幅を取得します。
        /// </summary>
        protected double PhysicalPageWidth
        {
            get
            {
                // An empty set gives 0, which later becomes the divisor of the zoom calculation.
                var page = this.PhysicalPages.FirstOrDefault();
                if (page == null)
                    return 0;
                return page.OrgWidth;
            }
        }
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="physicalPages">出力対象の物理面の集合</param>
        /// <param name="scrollViewerSize">画面エリアのサイズ</param>
        /// <param name="isDisplayScrollBar">各スクロールバーの表示状態</param>
        /// <param name="isShowPageIndex">ページ番号の表示状態</param>
        public ScalingRateCalculator(
            IEnumerable<IOperationInfo> physicalPages,
            Size scrollViewerSize,
            DirectionValue<bool> isDisplayScrollBar,
            bool isShowPageIndex)
        {
            // The sequence is stored and read again by FirstOrDefault on every size access, so a
            // lazy sequence is enumerated each time.
            this.PhysicalPages = physicalPages;
            this.ScrollViewerSize = scrollViewerSize;
            this.IsDisplayScrollBar = isDisplayScrollBar;
            this.IsShowPageIndex = isShowPageIndex;
        }

        #endregion

        #region publicメソッド
        /// <summary>
        /// 全体表示時の倍率を計算します。
        /// </summary>
        /// <returns>倍率</returns>
        public double CalcOverallScalingRate()
        {
            // CalcOverallWidthScalingRate and CalcOverallHeightScalingRate are independent and can
            // be called in either order.
            double scalingWidth = this.CalcOverallWidthScalingRate();
            double scalingHeight = this.CalcOverallHeightScalingRate();
            // The smaller rate makes the page area fit in both directions. For example, a width
            // rate of 0.8 and a height rate of 0.6 give 0.6.
            return Math.Min(scalingWidth, scalingHeight);
        }

        /// <summary>   
        /// 全体表示(高さ最大を画面に合わせ)時の倍率を取得します。
        /// </summary>
        /// <returns>倍率</returns>
        public double CalcOverallHeightScalingRate()
        {
            // エリアの高さを取得する
            double areaHeight = this.GetScrollViewerPreviewAreaSize(this.ScrollViewerSize.Height, true);

            // Both the top and bottom margins are subtracted from the viewport height.
            areaHeight -= PageLayoutDefine.EDIT_PAGE_MARGIN.SumVerticalThickness();

            // 印紙面番号表示の場合は印紙面番号表示サイズを減算して倍率を算出
            if (IsShowPageIndex)
            {
                // The label height is subtracted in screen units here, while the ruler calculators
                // add it divided by the rate in model units.
                areaHeight -= PageLayoutDefine.PHYSICAL_PAGE_INDEX_LABEL_HEIGHT;
            }

            // ページ分割有・両面印刷の場合は用紙１枚分の高さを加算する
            double pageAreaHeight = GetPageAreaHeight();

            // An empty page set makes the divisor 0; double division then gives infinity or NaN
            // instead of throwing.
            return areaHeight / pageAreaHeight;
        }

        /// <summary>
        /// 全体表示(幅最大を画面に合わせ)時の倍率を取得します。
        /// </summary>
        /// <returns>倍率</returns>
        public double CalcOverallWidthScalingRate()
        {
            // エリアの幅を取得する
            double areaWidth = 
                this.GetScrollViewerPreviewAreaSize(this.ScrollViewerSize.Width, true) -
                PageLayoutDefine.EDIT_PAGE_MARGIN.SumHorizontalThickness();

            // The horizontal margins and the scroll-bar size are already subtracted from the area
            // width above.
            double pageAreaWidth = GetPageAreaWidth();
            return areaWidth / pageAreaWidth;
        }

        /// <summary>
        /// 指定した横列数の時の、横方向に画像をフィットする時の表示倍率を取得する
        /// </summary>
        /// <param name="column">横列数</param>
        /// <param name="isDuplex">両面による横列数制限の有無</param>
        /// <returns>横倍率</returns>
        public double CalcWidthScalingRate(int column, bool isDuplex)
        {
            // エリアの幅を取得する
            double areaWidth = this.GetScrollViewerPreviewAreaSize(this.ScrollViewerSize.Width, true);

            areaWidth -= PageLayoutDefine.EDIT_PAGE_MARGIN.SumHorizontalThickness();

            // Unlike the overall methods, this one returns 0 instead of dividing when there are no
            // pages.
            var page = this.PhysicalPages.FirstOrDefault();
            if (page == null)
                return 0;
            // 縦・横は変わらないので横のみ
            double width = page.OrgWidth;

            // 全紙サイズを計算する
            double orgDocSizeWidth = 0;
            //両面の場合
            if(isDuplex)
            {
                // The duplex total uses the same alternating DUPLEX_BACK and DUPLEX gaps as
                // RulerSizeCalculatorZOrderDuplex. For example, 4 columns give 4w+2B+D and 3
                // columns give 3w+B+D.
                if(column % 2 == 0)
                {
                    //偶数の場合
                    orgDocSizeWidth = width * column + PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY_DUPLEX_BACK * (column / 2) + PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY_DUPLEX * (column / 2 - 1);
                }
                else
                {
                    //奇数の場合
                    orgDocSizeWidth = width * column + PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY_DUPLEX_BACK * (column / 2) + PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY_DUPLEX * (column / 2);
                }
            }
            else
            {
                //片面の場合
                orgDocSizeWidth = width * column + PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY * (column - 1);
            }

            // In the simplex case, 3 columns of width 200 with a gap of 10 need 620, so a usable
            // width of 930 gives a rate of 1.5. A column count of 0 gives a non-positive divisor.
            return areaWidth / orgDocSizeWidth;
        }
        #endregion

        #region プライベートメソッド

        /// <summary>
        /// ページ領域の幅を取得します。
        /// </summary>
        /// <returns>ページ領域の幅</returns>
        protected virtual double GetPageAreaWidth()
        {
            // The default page area is a single sheet. It is also used for the one-line order and
            // for the simplex Z order.
            return this.PhysicalPageWidth;
        }

        /// <summary>
        /// ページ領域の高さを取得します。
        /// </summary>
        /// <returns>ページ領域の高さ</returns>
        protected virtual double GetPageAreaHeight()
        {
            // The default height is a single sheet, which the two-line calculator also inherits.
            return this.PhysicalPageHeight;
        }

        /// <summary>
        /// プレビュー領域(ScrollViewer)のサイズを取得します。
        /// </summary>
        /// <param name="scrollViewerSize">スクロールビュアサイズ</param>
        /// <param name="isDisplayScrollBar">スクロールバー表示状態</param>
        /// <returns>プレビュー領域</returns>
        private double GetScrollViewerPreviewAreaSize(double scrollViewerSize, bool isDisplayScrollBar)
        {
            // Every caller passes true, so the scroll-bar size is always subtracted, whatever
            // IsDisplayScrollBar holds.
            double previewSize = scrollViewerSize;
            if (isDisplayScrollBar)
            {
                previewSize -= PageLayoutDefine.SCROLL_BAR_SIZE;
            }
            return previewSize;
        }
        #endregion
    }
}
