/*
 * Changes how a paper-size change for several-pages-per-sheet printing measures the gap between a
 * logical page's frame and its image. It overrides one step of PaperSizeCommand, which passes in
 * the image size and receives both differences through the out parameters.
 */
using System;
using System.Collections.Generic;
using Elp.Defines;
using Elp.Pages;
using Elp.Pages.Interfaces;
using Elp.Util;

namespace Elp.Command.EditImageCommands
{
    /// <summary>
    /// Nin1印刷の用紙設定Command PaperSizeCommandの拡張メソッドを実行する
    /// </summary>
    public class PaperSizeCommandForNin1 : PaperSizeCommand
    {

        public PaperSizeCommandForNin1(IEnumerable<EditSnapShot> editSnapShotList)
            : base(editSnapShotList)
        {
        }
        /// <summary>
        /// [エラー回避処理]論理レイアウトサイズを決める画像サイズに差分が出るのでDoの方なら画像サイズが小さくなる
        /// </summary>
        /// <param name="edit"></param>
        /// <param name="lp"></param>
        /// <param name="imageWidth"></param>
        /// <param name="imageHeight"></param>
        /// <param name="pageDiffWidth"></param>
        /// <param name="pageDiffHeight"></param>
        protected override void GetPageDiffSizeOfEditedImageInfo(EditInfoContainer edit, LogicalPage lp, double imageWidth, double imageHeight, out double pageDiffWidth, out double pageDiffHeight)
        {
            // A borderless source keeps the raw difference, which can be negative: a frame 100
            // wide with an image 104 wide gives -4. With margins the same case gives 0, because
            // the result is clamped so it is never below zero.
            if (edit.SrcIsBorderless)
            {
                pageDiffWidth = lp.FrameRect.Width - imageWidth;
                pageDiffHeight = lp.FrameRect.Height - imageHeight;
            }
            else
            {
                // 行ずれの説明として、元の用紙が余白有りの場合、用紙設定後の用紙が縁無しであれば、画像が行ずれする現象になる為
                // 差分が負の値にならないように値を調整
                pageDiffWidth = Math.Max(lp.FrameRect.Width - imageWidth, 0);
                pageDiffHeight = Math.Max(lp.FrameRect.Height - imageHeight, 0);
            }
        }
    }
}
