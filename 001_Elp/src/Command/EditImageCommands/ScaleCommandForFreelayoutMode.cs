/*
 * Scales in free layout mode and also sets, and on Undo restores, the image's IsScalChangeByDialog
 * flag around the base ScaleCommand. Do saves the image's current flag on the command, applies
 * DstIsScalChangeByDialog and then scales. Undo first reverses the scale and then puts the saved
 * flag back, so it relies on a Do having run on this instance.
 */
using System.Collections.Generic;
using Elp.Pages;
using Elp.Pages.Interfaces;
using Elp.Util;

namespace Elp.Command.EditImageCommands
{
    /// <summary>
    /// 拡大／縮小コマンド(自在レイアウトモード)
    /// </summary>
    public class ScaleCommandForFreelayoutMode : ScaleCommand
    {
        /// <summary>
        /// 生成
        /// </summary>
        /// <param name="snapShot"></param>
        public ScaleCommandForFreelayoutMode(EditSnapShot snapShot) : base(snapShot) { }

        // 複数編集
        public ScaleCommandForFreelayoutMode(IEnumerable<EditSnapShot> snapShot) : base(snapShot) { }

        /// <summary>
        /// The flag value each snapshot's image had before the last Do; only DoDetail fills it.
        /// </summary>
        Dictionary<EditSnapShot, bool> SrcIsScalChangeByDialog { get; } = new Dictionary<EditSnapShot, bool>();
        public bool DstIsScalChangeByDialog { get; set; }

        protected override void DoDetail(EditSnapShot snapShot)
        {
            var e = snapShot.EditContainer;
            ImageInfo ii = null;
            if (e.EditObjectCollention != null)
            {
                ii = e.EditObjectCollention[e.EditObjectIndex];
            }
            else if (e.Target != null)
            {
                ii = (ImageInfo)e.Target;
            }
            if (ii == null || e == null) return;

            // IsScalChangeByDialog対して処理
            this.SrcIsScalChangeByDialog[snapShot] = ii.IsScalChangeByDialog;
            ii.IsScalChangeByDialog = this.DstIsScalChangeByDialog;

            // The flag changes before scaling in Do, and only after the scale is reversed in Undo,
            // so both scaling passes see the destination value on the image.
            base.DoDetail(snapShot);
        }

        protected override void UndoDetail(EditSnapShot snapShot)
        {
            base.UndoDetail(snapShot);

            var e = snapShot.EditContainer;
            ImageInfo ii = null;
            if (e.EditObjectCollention != null)
            {
                ii = e.EditObjectCollention[e.EditObjectIndex];
            }
            else if (e.Target != null)
            {
                ii = (ImageInfo)e.Target;
            }
            if (ii == null || e == null) return;

            // IsScalChangeByDialog対して処理
            ii.IsScalChangeByDialog = this.SrcIsScalChangeByDialog[snapShot];
        }
    }
}
