/*
 * Supplies the photo-document layout mode's answers to the per-control visibility questions
 * declared on ContentsVisibilitiesBase by overriding a subset of them with fixed values. Every
 * override returns a constant, so the result never depends on editor state or on call order. The
 * print information area is the only one switched to Visible. Arranging, fitting, grid,
 * margin-cut, trimming, guide, print-range, frame, poster-split, glue-width, total-size and
 * borderless controls are all collapsed. Any visibility member not overridden here keeps the base
 * class behaviour.
 */
using System.Windows;

namespace Elp.ContentsVisibilities
{
    /// <summary>
    /// Instances hold no fields, so one object can serve any number of bindings or views at once.
    /// </summary>
    public class PicDocModeVisibilities
        : ContentsVisibilitiesBase
    {
        /// <summary>
        /// 整列ボタンのVisibility
        /// </summary>
        /// <returns>整列ボタン用のVisibility</returns>
        public override Visibility GetArrangeBtnVisibility()
        {
            // Collapsed rather than Hidden, so WPF reserves no layout space and the neighbouring
            // toolbar buttons close up around the missing one.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 用紙フィットボタンのVisibility
        /// </summary>
        /// <returns>用紙フィットボタン用のVisibility</returns>
        public override Visibility GetFitBtnVisibility()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 罫線ボタンのVisibility
        /// </summary>
        /// <returns>罫線ボタン用のVisibility</returns>
        public override Visibility GetGridBtnVisibility()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// マージンカットボタンのVisibility
        /// </summary>
        /// <returns>マージンカットボタン用のVisibility</returns>
        public override Visibility GetMarginCutBtnVisibility()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// トリミング設定ボタンおよびボタンの右側の区切り線のVisibility
        /// </summary>
        /// <returns>設定ボタンおよびボタンの右側の区切り線のVisibility</returns>
        public override Visibility GetTrimmingBtnVisibility()
        {
            // One value drives both the trimming button and the separator to its right, so they
            // always appear or disappear together.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// オブジェクトサイズ変更ボタンの右側の区切り線のVisibility
        /// </summary>
        /// <returns>区切り線のVisibility</returns>
        public override Visibility GetChangeObjectSizeBtnVisibility()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 印刷ガイド表示ボタンのVisibility
        /// </summary>
        /// <returns>ビジビリティ</returns>
        public override Visibility GetGuidePrintVisibility()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 印刷範囲設定ボタンのVisibility
        /// </summary>
        /// <returns>ビジビリティ</returns>
        public override Visibility GetPrintRangeVisibility()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 印刷情報エリアのビジビリティを取得する
        /// </summary>
        /// <returns>ビジビリティ</returns>
        public override Visibility GetPrintingInfoVisibility()
        {
            // This is the single Visible result in this mode; the poster mode returns Collapsed
            // for the same member.
            return Visibility.Visible;
        }

        /// <summary>
        /// オブジェクト枠線エリアのビジビリティを取得する
        /// </summary>
        /// <returns>ビジビリティ</returns>
        public override Visibility GetFrameBorderVisibility()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 分割枚数指定エリアのビジビリティを取得する
        /// </summary>
        /// <returns>ビジビリティ</returns>
        public override Visibility GetPosterSplitCountVisibility()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 糊代・余白指定エリアのビジビリティを取得する
        /// </summary>
        /// <returns>ビジビリティ</returns>
        public override Visibility GetGlueWidthVisibility()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// ページ/ポスター全体サイズは正味印刷サイズ(寸法)エリアのビジビリティを取得する
        /// </summary>
        /// <returns>ビジビリティ</returns>
        public override Visibility GetTotalSizeVisibility()
        {
            // Collapsed together with its separator below, so no separator is left standing
            // without the size area it divides.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// ページ/ポスター全体サイズは、正味印刷サイズ(寸法)のセパレータのビジビリティを取得する
        /// </summary>
        /// <returns>ビジビリティ</returns>
        public override Visibility GetTotalSizeSeparatorVisibility()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 無余白ボタンのVisibility
        /// </summary>
        /// <returns>Visibility</returns>
        public override Visibility GetBorderlessVisibility()
        {
            return Visibility.Collapsed;
        }
    }
}
