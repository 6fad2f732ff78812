/*
 * Places images at new positions as an undoable arrangement step. For each snapshot whose Target
 * is set, Do sets the image's Left and Top from DstPos and Undo sets them from SrcPos. Size,
 * container and Z order stay as they are, and a snapshot without a Target is skipped.
 */
using System.Collections.Generic;
using Elp.Pages;
using Elp.Pages.Interfaces;

namespace Elp.Command.EditImageCommands
{
    /// <summary>
    /// 並び替え(配置)コマンド
    /// </summary>
    public class ArrangeCommand : OperationCommandBase
    {
        /// <summary>
        /// 生成
        /// </summary>
        /// <param name="snapShotList"></param>
        public ArrangeCommand(IEnumerable<EditSnapShot> snapShotList) : base(snapShotList) { }

        /// <summary>
        /// 実際に「Do」操作をする箇所
        /// </summary>
        /// <param name="snapShot"></param>
        protected override void DoDetail(EditSnapShot snapShot)
        {            
            var e = snapShot.EditContainer;
            ImageInfo ii = null;
            if (e.Target != null)
            {
                ii = (ImageInfo)e.Target;
            }
            if (ii == null || e == null) return;

            // Only the top-left corner moves: a DstPos of (120, 80) gives Left 120 and Top 80.
            ii.Left = e.DstPos.X;
            ii.Top = e.DstPos.Y;
        }


        /// <summary>
        /// 実際に「Undo」操作をする箇所
        /// </summary>
        /// <param name="snapShot"></param>
        protected override void UndoDetail(EditSnapShot snapShot)
        {
            var e = snapShot.EditContainer;
            ImageInfo ii = null;
            if (e.Target != null)
            {
                ii = (ImageInfo)e.Target;
            }
            if (ii == null || e == null) return;

            ii.Left = e.SrcPos.X;
            ii.Top = e.SrcPos.Y;
        }
    }
}
