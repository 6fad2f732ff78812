/*
 * Gives the common ruler-size formula for laying sheets out in a grid: the width covers the
 * columns with a gap between neighbours, and the height covers the rows with a gap and,
 * optionally, the page-index label height. Subclasses only supply the column and row counts for
 * their preview order; the duplex subclass also replaces both size formulas. The sheet size is
 * taken from the first sheet, which assumes all sheets are the same size.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using EasyLayoutPrint.Views.Defines;
using Elp.Pages;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.Calculators
{
    /// <summary>
    /// 定規サイズ計算クラスです。
    /// </summary>
    abstract class RulerSizeCalculatorBase : IRulerSizeCalculator
    {
        #region プロパティ
        /// <summary>
        /// 印紙面リストを取得・保持します。
        /// </summary>
        protected IList<PhysicalPage> PhysicalPages { get; private set; }

        /// <summary>
        /// ビュー用ScrollViewer表示サイズを取得・保持します。
        /// </summary>
        protected Size ScrollViewerViewportSize { get; private set; }

        /// <summary>
        /// 表示倍率を取得・保持します。
        /// </summary>
        protected double ViewScalingRate { get; private set; }

        /// <summary>
        /// 印紙面番号表示有無を取得・保持します。
        /// </summary>
        protected bool IsShowPageIndex { get; private set; }

        /// <summary>
        /// 印紙面数を取得します。
        /// </summary>
        protected int PhysicalPageCount
        {
            get
            {
                // Counts every entry, including added sheets.
                return this.PhysicalPages.Count;
            }
        }

        /// <summary>
        /// 印紙面幅を取得します。
        /// </summary>
        protected double PhysicalPageWidth
        {
            get
            {
                // An empty list gives width 0 instead of throwing.
                return (this.PhysicalPages.FirstOrDefault()?.OrgWidth ?? 0);
            }
        }

        /// <summary>
        /// 印紙面高さを取得します。
        /// </summary>
        protected double PhysicalPageHeight
        {
            get
            {
                // An empty list gives height 0.
                return (this.PhysicalPages.FirstOrDefault()?.OrgHeight ?? 0);
            }
        }

        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="physicalPages">印紙面リスト</param>
        /// <param name="scrollViewerViewportSize">ビュー用ScrollViewer表示サイズ</param>
        /// <param name="viewScalingRate">表示倍率</param>
        /// <param name="isShowPageIndex">印紙面番号表示有無</param>
        public RulerSizeCalculatorBase(IList<PhysicalPage> physicalPages, Size scrollViewerViewportSize, double viewScalingRate, bool isShowPageIndex)
        {
            this.PhysicalPages = physicalPages;
            this.ScrollViewerViewportSize = scrollViewerViewportSize;
            this.ViewScalingRate = viewScalingRate;
            this.IsShowPageIndex = isShowPageIndex;
        }
        #endregion


        #region publicメソッド

        /// <summary>
        /// 定規の幅を計算します。
        /// </summary>
        /// <returns>定規幅</returns>
        public virtual double CalcRulerWidth()
        {
            // Stays 0 if the calculation below throws.
            double rulerWidth = 0;
            try
            {
                double physicalPageWidth = this.PhysicalPageWidth;
                // Each column except the last takes up one sheet width plus the horizontal gap.
                double spaceWidth = physicalPageWidth + PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY;

                int columnCount = this.CalcPhysicalPageColumnCount();
                // n columns need n sheets and n-1 gaps. For example, a width of 100, a gap of 10
                // and 3 columns give 110*2+100 = 320.
                rulerWidth = spaceWidth * (columnCount - 1) + physicalPageWidth;
            }
            catch (System.Exception) { }

            // Any exception during the calculation, including one from a subclass count, is
            // swallowed and 0 is returned.
            return rulerWidth;
        }

        /// <summary>
        /// 定規の高さを計算します。
        /// </summary>
        /// <returns>定規高</returns>
        public virtual double CalcRulerHeight()
        {
            // Stays 0 if the calculation below throws.
            double rulerHeight = 0;
            try
            {
                double physicalPageHeight = this.PhysicalPageHeight;
                // The vertical gap uses the bottom gap constant, not the horizontal one.
                double spaceHeight = physicalPageHeight + PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY_BOTTOM;
                //印紙面番号表示の場合は印紙面番号表示サイズを加算
                if (this.IsShowPageIndex && this.ViewScalingRate > 0)
                {
                    // The label has a fixed on-screen height, so dividing by the scaling rate
                    // converts it to model units. The guard above keeps a zero or negative rate
                    // from dividing.
                    spaceHeight += PageLayoutDefine.PHYSICAL_PAGE_INDEX_LABEL_HEIGHT / ViewScalingRate;
                }

                int rowCount = this.CalcPhysicalPageRowCount();
                // Only the spaces between rows include the gap and the label. For example, a
                // height of 150, a spacing of 170 and 3 rows give 170*2+150 = 490.
                rulerHeight = spaceHeight * (rowCount - 1) + physicalPageHeight;
            }
            catch (System.Exception) { }

            return rulerHeight;
        }

        #endregion

        #region 派生先でオーバーライドして使用するメソッド

        /// <summary>
        /// 印紙面の列数を計算します。
        /// </summary>
        /// <returns>列数</returns>
        public abstract int CalcPhysicalPageColumnCount();

        /// <summary>
        /// 印紙面の行数を計算します。
        /// </summary>
        /// <returns>行数</returns>
        public abstract int CalcPhysicalPageRowCount();

        #endregion
    }
}
