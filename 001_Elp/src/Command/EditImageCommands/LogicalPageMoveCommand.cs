/*
 * Moves and resizes a logical page on its physical page as an undoable step. Each snapshot carries
 * the print page as DoParam and an edit container that holds the page's indices and its rectangle
 * before and after the edit. Do copies the destination rectangle onto the page and Undo copies the
 * source rectangle back. A snapshot with no DoParam or no container is skipped.
 */
using System.Collections.Generic;
using Elp.Pages;
using Elp.Pages.Interfaces;

namespace Elp.Command.EditImageCommands
{
    /// <summary>
    /// 論理ページ移動コマンド
    /// </summary> 
    public class LogicalPageMoveCommand:OperationCommandBase
    {   
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="snapShotList"></param>
        public LogicalPageMoveCommand(IEnumerable<EditSnapShot> snapShotList)
            : base(snapShotList)
        {
        }

        /// <summary>
        /// 実際に「Do」操作をする箇所
        /// </summary>
        /// <param name="snapShot"></param>
        protected override void DoDetail(EditSnapShot snapShot)
        {
            var doParam = snapShot.DoParam;
            var editinfo = snapShot.EditContainer;

            if (doParam == null || editinfo == null)
            {
                return ;
            }

            var printPage = (PrintPage)doParam;
            // Both directions find the page by the source indices, so this command only changes
            // position and size and never moves the page to another physical page.
            var lp = printPage.PhysicalPageCollection[editinfo.SrcIndexofPP].PageElementCollection[editinfo.SrcIndexofLP] as LogicalPage;
            
            // The rectangle's width and height go to OrgWidth and OrgHeight: a destination rect
            // (10, 20, 100, 150) puts the page at left 10, top 20, 100 wide and 150 high.
            lp.Left = editinfo.DstLogicalPageRect.Left;
            lp.Top = editinfo.DstLogicalPageRect.Top;
            lp.OrgHeight = editinfo.DstLogicalPageRect.Height;
            lp.OrgWidth = editinfo.DstLogicalPageRect.Width;
        }

        /// <summary>
        /// 実際に「Undo」操作をする箇所
        /// </summary>
        /// <param name="snapShot"></param>
        protected override void UndoDetail(EditSnapShot snapShot)
        {
            var doParam = snapShot.DoParam;
            var editinfo = snapShot.EditContainer;

            if (doParam == null || editinfo == null)
            {
                return;
            }

            var printPage = (PrintPage)doParam;
            var lp = printPage.PhysicalPageCollection[editinfo.SrcIndexofPP].PageElementCollection[editinfo.SrcIndexofLP] as LogicalPage;
            
            lp.Left = editinfo.SrcLogicalPageRect.Left;
            lp.Top = editinfo.SrcLogicalPageRect.Top;
            lp.OrgHeight = editinfo.SrcLogicalPageRect.Height;
            lp.OrgWidth = editinfo.SrcLogicalPageRect.Width;
        }
    }
}
