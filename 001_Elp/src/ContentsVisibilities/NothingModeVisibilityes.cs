/*
 * Control rules for the mode in which the main window offers almost nothing: it collapses every
 * editing button and nearly every print setting. Only the controls it leaves to the base stay
 * visible: white page insertion, the ruled-line control, object resizing, copy count, duplex,
 * paper size and page orientation. The inscribed, circumscribed and selection buttons stay
 * collapsed, as in the base. A new virtual method added to the base is visible here unless this
 * class overrides it too.
 */
using System.Windows;

namespace Elp.ContentsVisibilities
{
    /// <summary>
    /// 自動取得失敗 のMainWindow.xamlで利用できるContent表示・非表示状態取得クラス
    /// </summary>
    public class NothingModeVisibilityes : ContentsVisibilitiesBase
    {
        /// <summary>
        /// 配置ボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetArrangeBtnVisibility()
        {
            // Collapsed here; Free layout keeps the base Visible.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// クリップボードボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetClipBoardBtnVisibility()
        {
            // Clipboard actions are hidden in this mode.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// フィットの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetFitBtnVisibility()
        {
            // Collapsed, unlike Free layout.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// グリッドボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetGridBtnVisibility()
        {
            // The grid button is hidden along with the other editing buttons.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// オブジェクト回転ボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetObjectTurnBtnVisibility()
        {
            // Rotation is collapsed, although object resizing stays visible from the base.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 余白カットボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetMarginCutBtnVisibility()
        {
            // Collapsed here only; Free layout shows it.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// アンドゥーリドゥーボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetUndoRedoBtnVisibility()
        {
            // Undo and redo are hidden in this mode.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// トリミングボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetTrimmingBtnVisibility()
        {
            // Collapsed like the other editing buttons.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 拡大縮小ボタンの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetViewScaleBtnVisibility()
        {
            // The scaling button is collapsed as well.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// メディアの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetMediaVisibility()
        {
            // Media selection is hidden, while paper size stays visible from the base.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// カラーの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetColorVisibility()
        {
            // Collapsed; Free layout inherits the base Visible.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 印刷品質の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetQualityVisibility()
        {
            // Print quality is hidden only in this mode.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 用紙送り方向の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetPaperFeedVisibility()
        {
            // Collapsed in this mode alone.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 丁合印刷の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetCollateVisibility()
        {
            // Collate printing is hidden, while copy count stays visible from the base.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// ガイド印刷の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetGuidePrintVisibility()
        {
            // The same Collapsed value as Free layout.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 印刷範囲の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetPrintRangeVisibility()
        {
            // The print range is collapsed, as in Free layout.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 印刷配置情報の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetPrintingInfoVisibility()
        {
            // Repeats the base Collapsed value, so this mode does not follow Free layout's
            // Visible.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 枠ノド＆小口設定の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetGutterEdgeVisibility()
        {
            // Collapsed here, whereas Free layout keeps the gutter and edge setting.
            return Visibility.Collapsed;
        }
        
        /// <summary>
        /// 印刷する際のノド枠の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetGutterVisibility()
        {
            // The gutter frame is hidden too, as in Free layout.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// ふち無しの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetBorderlessVisibility()
        {
            // Collapsed, the same as Free layout.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 印刷切り枠の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetFrameBorderVisibility()
        {
            // Only this mode hides the frame border setting.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 分割枚数の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetPosterSplitCountVisibility()
        {
            // Poster split count is collapsed in both shown modes.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// ロール指定の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetRollPaperLengthVisibility()
        {
            // Roll length is hidden only in this mode; Free layout keeps it.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// ページ間余白の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetWhiteSpaceVisibility()
        {
            // Spacing between pages is collapsed.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 袋綴じノリ代の表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetGlueWidthVisibility()
        {
            // Collapsed, matching Free layout.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 全体サイズの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetTotalSizeVisibility()
        {
            // Total size and its separator are both collapsed, so neither shows alone.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 全体サイズセパレーターの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetTotalSizeSeparatorVisibility()
        {
            // Kept Collapsed together with total size.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// ページ割付モードの表示・非表示状態を取得
        /// </summary>
        /// <returns></returns>
        public override Visibility GetNin1ModeVisibility()
        {
            // All three imposition controls are collapsed, starting with the mode.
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
            // The extended frame is the last imposition control collapsed here.
            return Visibility.Collapsed;
        }
    }
}
