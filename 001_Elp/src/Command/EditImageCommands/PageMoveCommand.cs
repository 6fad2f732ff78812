/*
 * Reorders a print page's physical pages. Do moves the page at SrcPage to DstPage, and Undo moves
 * it back by swapping the two indexes. Redo uses the base default, which calls DoDetail.
 */
using Elp.Pages;

namespace Elp.Command.EditImageCommands
{
    /// <summary>
    /// 物理ページの入れ替え処理を行う。
    /// </summary>
    public class PageMoveCommand : OperationCommandBase
    {
        public PageMoveCommand(EditSnapShot snapShot) : base(snapShot) { }


        protected override void DoDetail(EditSnapShot snapShot) => SwitchDetail(snapShot, true);
        protected override void UndoDetail(EditSnapShot snapShot) => SwitchDetail(snapShot, false);



        /// <summary>
        /// 物理ページの位置を交換する。
        /// </summary>
        /// <param name="snapShot">変更情報</param>
        /// <param name="isDo">Do処理かどうか</param>
        private void SwitchDetail(EditSnapShot snapShot, bool isDo)
        {
            object obj = snapShot.DoParam;
            EditInfoContainer editContainer = snapShot.EditContainer;

            // Nothing happens unless DoParam is a PrintPage and the container is set.
            if (obj is PrintPage && editContainer != null)
            {
                PrintPage printPage = (PrintPage)obj;
                EditInfoContainer container = editContainer;
                // The indexes are swapped for Undo, so a move from 0 to 2 is reversed by a move
                // from 2 to 0.
                int src = isDo ? container.SrcPage : container.DstPage;
                int dst = isDo ? container.DstPage : container.SrcPage;
                printPage.PhysicalPageCollection.Move(src, dst);
            }
        }
    }
}
