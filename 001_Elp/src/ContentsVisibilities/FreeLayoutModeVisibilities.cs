/*
 * Control rules for Free layout mode: it keeps every base toolbar button and the general print
 * settings, and hides the settings tied to page sequences, such as white page insertion, print
 * range, page imposition, poster split, page spacing, glue width, total size, the gutter frame and
 * borderless. It is also the one shown mode that shows printing placement information, which the
 * base hides.
 */
using System.Windows;

namespace Elp.ContentsVisibilities
{
    /// <summary>
    /// Free レイアウトモード のMainWindow.xamlで利用できるContent表示・非表示状態取得クラス
    /// </summary>
    public class FreeLayoutModeVisibilities : ContentsVisibilitiesBase
    {
        /// <summary>
        /// 白いページ挿入ボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetWhitePageInsertBtnVisibility()
        {
            // Collapsed here, though the Nothing mode leaves it visible.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// ガイド印刷の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetGuidePrintVisibility()
        {
            // Collapsed, matching the Nothing mode.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 印刷範囲の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetPrintRangeVisibility()
        {
            // The print range is hidden in this mode.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 印刷配置情報の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetPrintingInfoVisibility()
        {
            // The only override in this class that shows a control; the base returns Collapsed.
            return Visibility.Visible;
        }

        /// <summary>
        /// 印刷する際のノド枠の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetGutterVisibility()
        {
            // Only the gutter frame is hidden; the gutter and edge setting keeps the base Visible.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 分割枚数の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetPosterSplitCountVisibility()
        {
            // Poster split count is collapsed.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// ページ間余白の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetWhiteSpaceVisibility()
        {
            // Spacing between pages is hidden, as in the Nothing mode.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 袋綴じノリ代の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetGlueWidthVisibility()
        {
            // Glue width is collapsed.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 全体サイズの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetTotalSizeVisibility()
        {
            // Collapsed together with the separator below.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 全体サイズセパレーターの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetTotalSizeSeparatorVisibility()
        {
            // Collapsed along with total size, so the separator never shows alone.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// ページ割付モードの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetNin1ModeVisibility()
        {
            // All three imposition controls are collapsed here, starting with the mode.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// ページ割付順序の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetNin1PageOrderVisibility()
        {
            // Page order is collapsed along with the imposition mode.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 拡張枠の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetNin1FrameBorderVisibility()
        {
            // The extended frame is collapsed as well.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// ふち無しの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetBorderlessVisibility()
        {
            // Borderless is collapsed, while the frame border setting stays visible from the base.
            return Visibility.Collapsed;
        }
    }
}
