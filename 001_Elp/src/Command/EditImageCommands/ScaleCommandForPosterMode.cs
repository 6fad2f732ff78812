/*
 * Restores an image's scale in poster mode when undone. The saved Scale is written to ScaleRate,
 * the content is reloaded and fitted with ImageBaseFitToImage, and the position and size are then
 * set from PostRect, overriding whatever the fit produced.
 */
using System.Collections.Generic;
using Elp.Pages;
using Elp.Util;
using Elp.Defines;
using System.Windows;

namespace Elp.Command.EditImageCommands
{
    #region ３０％・１００％ボタン用コマンドクラス３０％⇔１００％切替による画像（サイズに紐づく各パラメータ）サイズ変更コマンドクラス(ポスターモード)


    public class ScaleCommandForPosterMode : OperationCommandBase
    {
        // イメージクラス生成
        public ScaleCommandForPosterMode(EditSnapShot snapShot)
            : base(snapShot) { }

        public ScaleCommandForPosterMode(IEnumerable<EditSnapShot> snapShot)
            : base(snapShot) { }
        protected override void DoDetail(EditSnapShot snapShot)
        {

        }

        protected override void UndoDetail(EditSnapShot snapShot)
        {
            EditInfoContainer edit = snapShot.EditContainer;

            ImageInfo info = null;

            if (edit.Target != null)
            {
                info = (ImageInfo)edit.Target;
            }
            if (info == null) return;
            if (edit == null) return;

            //イメージのスケールを引数のスケールに変更する
            info.ScaleRate = edit.Scale;

            // 画像は表示文は再度読み込み
            info.LoadContent(false, true, 0);

            // 画像をクリップ領域フィットに合わせる
            this.ImageBaseFitToImage(info);

            // These assignments come after the fit, so the recorded PostRect bounds are what
            // remain.
            info.Top = edit.PostRect.Top;
            info.Left = edit.PostRect.Left;
            info.Height = edit.PostRect.Height;
            info.Width = edit.PostRect.Width;
        }
    }
    #endregion
}
