/*
 * Supplies the default visible or collapsed state for each toolbar button and print setting of the
 * main window, with one virtual method per control. The layout-mode classes derive from it and
 * override only the controls that differ, so a control a mode leaves alone keeps the value chosen
 * here. Every method returns a constant and holds no state, so the methods can be called in any
 * order and as often as needed. Collapsed removes the control from the layout entirely, while
 * Visible shows it.
 */
using System.Windows;
using Elp.ContentsVisibilities.Interfaces;

namespace Elp.ContentsVisibilities
{
    /// <summary>
    /// MainWindow.xamlで利用できるContent表示・非表示状態取得の基底クラス
    /// </summary>
    public class ContentsVisibilitiesBase : IContentsVisibility
    {
        /// <summary>
        /// 配置ボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetArrangeBtnVisibility()
        {
            // Visible by default; only the Nothing mode collapses it.
            return Visibility.Visible;
        }

        /// <summary>
        /// クリップボードボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetClipBoardBtnVisibility()
        {
            // Only the Nothing mode hides the clipboard button; Free layout keeps it.
            return Visibility.Visible;
        }

        /// <summary>
        /// フィットの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetFitBtnVisibility()
        {
            // Shown in Free layout, collapsed in the Nothing mode.
            return Visibility.Visible;
        }

        /// <summary>
        /// 内接ボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetInscribedBtnVisibility()
        {
            // Collapsed by default, and neither shown mode overrides it, so it stays hidden in
            // both.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 外接ボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetCircumscribedBtnVisibility()
        {
            // Hidden by default, like the inscribed button; no shown mode turns it on.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 選択時ボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetObjectSelectedBtnVisibility()
        {
            // Collapsed here and left as is by both shown modes.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// グリッドボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetGridBtnVisibility()
        {
            // Visible by default; the Nothing mode hides it.
            return Visibility.Visible;
        }

        /// <summary>
        /// オブジェクト回転ボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetObjectTurnBtnVisibility()
        {
            // Free layout inherits this Visible value; the Nothing mode collapses it.
            return Visibility.Visible;
        }

        /// <summary>
        /// 余白カットボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetMarginCutBtnVisibility()
        {
            // Collapsed only by the Nothing mode.
            return Visibility.Visible;
        }

        /// <summary>
        /// アンドゥーリドゥーボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetUndoRedoBtnVisibility()
        {
            // Kept visible in Free layout, hidden in the Nothing mode.
            return Visibility.Visible;
        }

        /// <summary>
        /// トリミングボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetTrimmingBtnVisibility()
        {
            // Only the Nothing mode overrides this, with Collapsed.
            return Visibility.Visible;
        }

        /// <summary>
        /// 拡大縮小ボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetViewScaleBtnVisibility()
        {
            // Visible in Free layout; the Nothing mode collapses it.
            return Visibility.Visible;
        }

        /// <summary>
        /// 白いページ挿入ボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetWhitePageInsertBtnVisibility()
        {
            // Free layout collapses it, while the Nothing mode inherits this Visible value.
            return Visibility.Visible;
        }

        /// <summary>
        /// けい線の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetViewLineBtnVisibility()
        {
            // Neither shown mode overrides this, so it stays visible in both.
            return Visibility.Visible;
        }

        /// <summary>
        /// オブジェクトサイズ変更ボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetChangeObjectSizeBtnVisibility()
        {
            // Not overridden by either shown mode, so it stays visible even in the Nothing mode.
            return Visibility.Visible;
        }

        /// <summary>
        /// メディアの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetMediaVisibility()
        {
            // Collapsed by the Nothing mode only.
            return Visibility.Visible;
        }

        /// <summary>
        /// カラーの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetColorVisibility()
        {
            // Free layout keeps this; the Nothing mode hides it.
            return Visibility.Visible;
        }

        /// <summary>
        /// 印刷品質の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetQualityVisibility()
        {
            // Hidden only in the Nothing mode.
            return Visibility.Visible;
        }

        /// <summary>
        /// 用紙送り方向の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetPaperFeedVisibility()
        {
            // Visible in Free layout, collapsed in the Nothing mode.
            return Visibility.Visible;
        }

        /// <summary>
        /// 丁合印刷の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetCollateVisibility()
        {
            // Only the Nothing mode collapses collate printing.
            return Visibility.Visible;
        }

        /// <summary>
        /// ガイド印刷の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetGuidePrintVisibility()
        {
            // Both shown modes collapse guide printing, so neither of them uses this default.
            return Visibility.Visible;
        }

        /// <summary>
        /// 印刷部数の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetCopyCountVisibility()
        {
            // Copy count stays visible in both shown modes.
            return Visibility.Visible;
        }

        /// <summary>
        /// 印刷配置情報の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetPrintingInfoVisibility()
        {
            // Collapsed by default; Free layout is the one shown mode that turns it on, and the
            // Nothing mode repeats Collapsed.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 枠ノド＆小口設定の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetGutterEdgeVisibility()
        {
            // Free layout keeps this while hiding the gutter frame below; the Nothing mode hides
            // both.
            return Visibility.Visible;
        }

        /// <summary>
        /// 印刷する際のノド枠の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetGutterVisibility()
        {
            // Collapsed by both shown modes.
            return Visibility.Visible;
        }

        /// <summary>
        /// ふち無しの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetBorderlessVisibility()
        {
            // Both shown modes override this with Collapsed.
            return Visibility.Visible;
        }

        /// <summary>
        /// 印刷切り枠の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetFrameBorderVisibility()
        {
            // Only the Nothing mode hides the frame border setting.
            return Visibility.Visible;
        }

        /// <summary>
        /// 分割枚数の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetPosterSplitCountVisibility()
        {
            // Collapsed in both shown modes.
            return Visibility.Visible;
        }

        /// <summary>
        /// ロール指定の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetRollPaperLengthVisibility()
        {
            // Only the Nothing mode collapses the roll length setting.
            return Visibility.Visible;
        }

        /// <summary>
        /// ページ間余白の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetWhiteSpaceVisibility()
        {
            // Both shown modes collapse the spacing between pages.
            return Visibility.Visible;
        }

        /// <summary>
        /// 袋綴じノリ代の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetGlueWidthVisibility()
        {
            // Collapsed by both shown modes.
            return Visibility.Visible;
        }

        /// <summary>
        /// 全体サイズの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetTotalSizeVisibility()
        {
            // Every shown mode hides total size together with its separator below.
            return Visibility.Visible;
        }

        /// <summary>
        /// 全体サイズセパレーターの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetTotalSizeSeparatorVisibility()
        {
            // Always overridden together with total size in the shown modes, so the separator
            // never shows alone.
            return Visibility.Visible;
        }

        /// <summary>
        /// ページ割付モードの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetNin1ModeVisibility()
        {
            // Both shown modes collapse the page imposition mode.
            return Visibility.Visible;
        }

        /// <summary>
        /// ページ割付順序の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetNin1PageOrderVisibility()
        {
            // Collapsed together with the imposition mode in both shown modes.
            return Visibility.Visible;
        }

        /// <summary>
        /// 拡張枠の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetNin1FrameBorderVisibility()
        {
            // The last of the three imposition controls that both shown modes collapse.
            return Visibility.Visible;
        }

        /// <summary>
        /// 印刷範囲の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetPrintRangeVisibility()
        {
            // Both shown modes collapse the print range.
            return Visibility.Visible;
        }

        /// <summary>
        /// 両面印刷の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetDuplexVisibility()
        {
            // Neither shown mode overrides duplex, so it stays visible.
            return Visibility.Visible;
        }

        /// <summary>
        /// 用紙サイズの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetPaperSizeVisibility()
        {
            // Left visible by both shown modes.
            return Visibility.Visible;
        }

        /// <summary>
        /// 用紙方向の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public virtual Visibility GetPageOrientationVisibility()
        {
            // Not overridden anywhere shown, so it stays visible.
            return Visibility.Visible;
        }
    }
}
