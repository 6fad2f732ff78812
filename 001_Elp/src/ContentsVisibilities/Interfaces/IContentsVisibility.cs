/*
 * Visible or collapsed state of each toolbar button and print setting for one layout mode, as the
 * main window asks for it. ContentsVisibilitiesBase implements it.
 */
using System.Windows;

namespace Elp.ContentsVisibilities.Interfaces
{
    /// <summary>
    /// Every member is a parameterless getter returning System.Windows.Visibility, so each answer
    /// depends only on which implementing object the caller holds; showing different controls for
    /// another layout mode means holding another object. The first fifteen members cover toolbar
    /// buttons, from arrange to object size change, and the other twenty-three cover print
    /// settings, from media to page orientation. Visibility also has Hidden, which keeps a
    /// control's space where Collapsed frees it, so returning Hidden leaves a gap. Adding a member
    /// here obliges every implementation to supply it.
    /// </summary>
    public interface IContentsVisibility
    {
        /// <summary>配置ボタンの表示・非表示状態を取得</summary>
        Visibility GetArrangeBtnVisibility();

        /// <summary>クリップボードボタンの表示・非表示状態を取得</summary>
        Visibility GetClipBoardBtnVisibility();

        /// <summary>フィットの表示・非表示状態を取得</summary>
        Visibility GetFitBtnVisibility();

        /// <summary>内接ボタンの表示・非表示状態を取得</summary>
        Visibility GetInscribedBtnVisibility();

        /// <summary>外接ボタンの表示・非表示状態を取得</summary>
        Visibility GetCircumscribedBtnVisibility();

        /// <summary>選択時ボタンの表示・非表示状態を取得</summary>
        Visibility GetObjectSelectedBtnVisibility();

        /// <summary>グリッドボタンの表示・非表示状態を取得</summary>
        Visibility GetGridBtnVisibility();

        /// <summary>オブジェクト回転ボタンの表示・非表示状態を取得</summary>
        Visibility GetObjectTurnBtnVisibility();

        /// <summary>余白カットボタンの表示・非表示状態を取得</summary>
        Visibility GetMarginCutBtnVisibility();

        /// <summary>アンドゥーリドゥーボタンの表示・非表示状態を取得</summary>
        Visibility GetUndoRedoBtnVisibility();

        /// <summary>トリミングボタンの表示・非表示状態を取得</summary>
        Visibility GetTrimmingBtnVisibility();

        /// <summary>拡大縮小ボタンの表示・非表示状態を取得</summary>
        Visibility GetViewScaleBtnVisibility();

        /// <summary>白いページ挿入ボタンの表示・非表示状態を取得</summary>
        Visibility GetWhitePageInsertBtnVisibility();

        /// <summary>けい線の表示・非表示状態を取得</summary>
        Visibility GetViewLineBtnVisibility();

        /// <summary>オブジェクトサイズ変更ボタンの表示・非表示状態を取得</summary>
        Visibility GetChangeObjectSizeBtnVisibility();

        /// <summary>メディアの表示・非表示状態を取得</summary>
        Visibility GetMediaVisibility();

        /// <summary>カラーの表示・非表示状態を取得</summary>
        Visibility GetColorVisibility();

        /// <summary>印刷品質の表示・非表示状態を取得</summary>
        Visibility GetQualityVisibility();

        /// <summary>用紙送り方向の表示・非表示状態を取得</summary>
        Visibility GetPaperFeedVisibility();

        /// <summary>丁合印刷の表示・非表示状態を取得</summary>
        Visibility GetCollateVisibility();

        /// <summary>ガイド印刷の表示・非表示状態を取得</summary>
        Visibility GetGuidePrintVisibility();

        /// <summary>印刷部数の表示・非表示状態を取得</summary>
        Visibility GetCopyCountVisibility();

        /// <summary>印刷配置情報の表示・非表示状態を取得</summary>
        Visibility GetPrintingInfoVisibility();

        /// <summary>枠ノド＆小口設定の表示・非表示状態を取得</summary>
        Visibility GetGutterEdgeVisibility();

        /// <summary>印刷する際のノド枠の表示・非表示状態を取得</summary>
        Visibility GetGutterVisibility();

        /// <summary>ふち無しの表示・非表示状態を取得</summary>
        Visibility GetBorderlessVisibility();

        /// <summary>印刷切り枠の表示・非表示状態を取得</summary>
        Visibility GetFrameBorderVisibility();

        /// <summary>分割枚数の表示・非表示状態を取得</summary>
        Visibility GetPosterSplitCountVisibility();

        /// <summary>袋綴じノリ代の表示・非表示状態を取得</summary>
        Visibility GetGlueWidthVisibility();

        /// <summary>全体サイズの表示・非表示状態を取得</summary>
        Visibility GetTotalSizeVisibility();

        /// <summary>全体サイズセパレーターの表示・非表示状態を取得</summary>
        Visibility GetTotalSizeSeparatorVisibility();

        /// <summary>ページ割付モードの表示・非表示状態を取得</summary>
        Visibility GetNin1ModeVisibility();

        /// <summary>ページ割付順序の表示・非表示状態を取得</summary>
        Visibility GetNin1PageOrderVisibility();

        /// <summary>拡張枠の表示・非表示状態を取得</summary>
        Visibility GetNin1FrameBorderVisibility();

        /// <summary>印刷範囲の表示・非表示状態を取得</summary>
        Visibility GetPrintRangeVisibility();

        /// <summary>両面印刷の表示・非表示状態を取得</summary>
        Visibility GetDuplexVisibility();

        /// <summary>用紙サイズの表示・非表示状態を取得</summary>
        Visibility GetPaperSizeVisibility();

        /// <summary>用紙方向の表示・非表示状態を取得</summary>
        Visibility GetPageOrientationVisibility();
    }
}
