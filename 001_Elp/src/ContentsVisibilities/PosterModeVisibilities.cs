/*
 * Supplies the poster layout mode's fixed answers to the visibility members of
 * ContentsVisibilitiesBase. Each override returns a constant, so views may query them in any order
 * and as often as they like. Poster mode shows the inscribed, circumscribed and object-selection
 * buttons. It collapses arranging, clipboard, grid, fit, rotation, blank-page insertion,
 * perforation line, print information, object size, gutter, frame border, photo white space,
 * N-in-1 and duplex controls. Members not overridden keep whatever the base class returns.
 */
using System.Windows;

namespace Elp.ContentsVisibilities
{
    /// <summary>
    /// Stateless like the photo-document variant, but the set of overridden members differs, so a
    /// control can be governed by this mode's override and by the base default in the other mode.
    /// </summary>
    public class PosterModeVisibilities
        : ContentsVisibilitiesBase
    {
        /// <summary>
        /// 整列ボタンのVisibility
        /// </summary>
        /// <returns>整列ボタン用のVisibility</returns>
        public override Visibility GetArrangeBtnVisibility()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// クリップボードボタンのVisibility
        /// </summary>
        /// <returns>クリップボードボタン用のVisibility</returns>
        public override Visibility GetClipBoardBtnVisibility()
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
        /// 用紙フィットボタンのVisibility
        /// </summary>
        /// <returns>用紙フィットボタン用のVisibility</returns>
        public override Visibility GetFitBtnVisibility()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// オブジェクトの回転ボタンのVisibility
        /// </summary>
        /// <returns>回転ボタン用のVisibility</returns>
        public override Visibility GetObjectTurnBtnVisibility()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 白紙ページ挿入ボタンのVisibility
        /// </summary>
        /// <returns>白紙ページ挿入ボタン用のVisibility</returns>
        public override Visibility GetWhitePageInsertBtnVisibility()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 目打線ボタンのVisibility
        /// </summary>
        /// <returns>目打線ボタン用のVisibility</returns>
        public override Visibility GetViewLineBtnVisibility()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 印刷可能範囲ボタンのVisibility
        /// </summary>
        /// <returns>印刷可能範囲ボタン用のVisibility</returns>
        public override Visibility GetInscribedBtnVisibility()
        {
            // Visible, where most members in this class are collapsed; the inscribed and
            // circumscribed buttons are always offered together in this mode.
            return Visibility.Visible;
        }

        /// <summary>
        /// 印刷可能範囲ボタンのVisibility
        /// </summary>
        /// <returns>印刷可能範囲ボタン用のVisibility</returns>
        public override Visibility GetCircumscribedBtnVisibility()
        {
            return Visibility.Visible;
        }

        /// <summary>
        /// オブジェクト選択ボタンのVisibility
        /// </summary>
        /// <returns>印刷オブジェクト選択ボタン用のVisibility</returns>
        public override Visibility GetObjectSelectedBtnVisibility()
        {
            // Also Visible, which keeps object selection available while other object tools such
            // as rotation and size change are collapsed.
            return Visibility.Visible;
        }

        /// <summary>
        /// 印刷情報エリアのビジビリティを取得する
        /// </summary>
        /// <returns>ビジビリティ</returns>
        public override Visibility GetPrintingInfoVisibility()
        {
            // This is the opposite of the photo-document mode, which makes the print information
            // area Visible.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 印刷情報エリアのオブジェクトのサイズ変更ボタンおよびボタンの右側の区切り線のVisibility
        /// </summary>
        /// <returns>オブジェクトサイズのビジビリティ</returns>
        public override Visibility GetChangeObjectSizeBtnVisibility()
        {
            // One value covers both the size-change button and its right-hand separator.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 「のり代エッジ表示」ボタンのVisibility
        /// </summary>
        /// <returns>Visibility</returns>
        public override Visibility GetGutterEdgeVisibility()
        {
            // The gutter edge and gutter buttons are both collapsed, so neither glue-margin
            // display toggle is offered in poster mode.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 「のり代表示」ボタンのVisibility
        /// </summary>
        /// <returns>Visibility</returns>
        public override Visibility GetGutterVisibility()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 枠線表示ボタンのVisibilityを設定
        /// </summary>
        /// <returns>Visibility</returns>
        public override Visibility GetFrameBorderVisibility()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 写真の余白のVisibilityを設定
        /// </summary>
        /// <returns>Visibility</returns>
        public override Visibility GetWhiteSpaceVisibility()
        {
            // Collapsed, so photo white-space settings do not appear in this mode.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 「面付モード」ボタンのVisibility
        /// </summary>
        /// <returns>Visibility</returns>
        public override Visibility GetNin1ModeVisibility()
        {
            // The three N-in-1 members (mode, page order and frame border) all return Collapsed,
            // so no part of that group is shown.
            return Visibility.Collapsed;
        }
        /// <summary>
        /// 「面付ページ順序」ボタンのVisibility
        /// </summary>
        /// <returns>Visibility</returns>
        public override Visibility GetNin1PageOrderVisibility()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// 「面付枠線表示」ボタンのVisibility
        /// </summary>
        /// <returns>Visibility</returns>
        public override Visibility GetNin1FrameBorderVisibility()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Visibility of the "duplex" visibility. In the Poster print mode, 
        /// this visibility is always collapsed.
        /// </summary>
        /// <returns>Visibility of the group box which contains the "duplex" button.</returns>
        public override Visibility GetDuplexVisibility() => Visibility.Collapsed;

    }
}
