/*
 * Switches the paper between portrait and landscape as an undoable step. It swaps the width and
 * height of every physical page of the first print page and of each element on it. Do and Undo
 * each call PageOrientation, one with the target orientation and one with the original. The swap
 * is its own inverse, so an Undo after a Do returns every size to what it was.
 */
using System.Collections.Generic;
using Elp.Defines;
using Elp.Pages;
using Elp.Pages.Interfaces;
using Elp.Util;

namespace Elp.Command.EditImageCommands
{
    public class PaperOrientationCommand : OperationCommandBase
    {
        public PaperOrientationCommand(IEnumerable<EditSnapShot> editSnapShotList)
            : base(editSnapShotList)
        {
        }
                
        protected override void DoDetail(EditSnapShot snapShot)
        {
            var doParam = snapShot.DoParam;
            var editinfo = snapShot.EditContainer;

            if (doParam == null || editinfo == null) 
            {
                return;
            }

            var pageInfo = (PageInfo)doParam;

            PageOrientation(pageInfo, editinfo.DstOrientation);

        }


        protected override void UndoDetail(EditSnapShot snapShot)
        {
            var doParam = snapShot.DoParam;
            var editinfo = snapShot.EditContainer;

            if (doParam == null || editinfo == null)
            {
                return;
            }

            var pageInfo = (PageInfo)doParam;

            PageOrientation(pageInfo, editinfo.SrcOrientation);

        }


        /// <summary>
        /// 縦横変更
        /// </summary>
        /// <param name="pageInfo"></param>
        /// <param name="pageOrientation"></param>
        protected void PageOrientation(PageInfo pageInfo, string pageOrientation)
        {
            // Only the first print page is changed. A 210 by 297 physical page becomes 297 by 210,
            // and a 100 by 50 element on it becomes 50 by 100. Left and Top of the elements are
            // not moved.
            foreach (var physicalPage in pageInfo.PrintPageCollection[0].PhysicalPageCollection)
            {
                // 物理ページ上の要素の縦横を入れ替え
                foreach (var element in physicalPage.PageElementCollection)
                {
                    var tmp = element.OrgHeight;
                    element.OrgHeight = element.OrgWidth;
                    element.OrgWidth = tmp;
                }

                // 物理ページの縦横を入れ替え
                var tmpPhysicalPageRect = physicalPage.OrgHeight;
                physicalPage.OrgHeight = physicalPage.OrgWidth;
                physicalPage.OrgWidth = tmpPhysicalPageRect;
            }
        }



    }
}
