/*
 * Inserts a blank physical page, copying the size, orientation, margin and single logical page
 * frame of an existing page, at EditContainer.Index in the first print page, then renumbers the Z
 * order. Undo removes the page at that same index and renumbers again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Elp.Command.Scaling;
using Elp.Config;
using Elp.Pages;
using Elp.Pages.Interfaces;
using Elp.Util;

namespace Elp.Command.EditImageCommands
{
	/// <summary>
	/// 空の配置領域の追加 Command
	/// </summary>
	public class AddEmptyPhysicalPageCommand : OperationCommandBase
	{
		public AddEmptyPhysicalPageCommand(EditSnapShot snapShot) : base(snapShot) { }
        public AddEmptyPhysicalPageCommand(IEnumerable<EditSnapShot> snapShotList) : base(snapShotList) { }

        protected override void DoDetail(EditSnapShot snapShot)
		{
			var doParam = snapShot.DoParam;
			var editContainer = snapShot.EditContainer;
			// Without a PageInfo parameter or a container there is nothing to act on, so the
			// snapshot is skipped.
			if (doParam == null || editContainer == null)
				return;

			//空の配置領域を先に登録された配置領域と同じ位置、大きさで新規作成し、指定された配置領域の前に挿入
			var parentList = (PageInfo)doParam;
			var plateMargin = editContainer.PrinterMargin;
			var originPhysicalPage = editContainer.OwnerPhysicalPage;
			var originLogicalPage = editContainer.OwnerLogicalPage;
			var originPhysicalPageIndex = editContainer.Index;
			PhysicalPage physicalPage = null;

			// Nothing is inserted unless both owner pages are set and Index is a real position.
			// Index defaults to -1, so a container that never had it set is skipped here.
			if (originPhysicalPage != null && originLogicalPage != null && originPhysicalPageIndex >= 0)
			{
				physicalPage = new PhysicalPage
				{
					OrgHeight = originPhysicalPage.OrgHeight,
					OrgWidth = originPhysicalPage.OrgWidth,
					PageOrientation = originPhysicalPage.PageOrientation
				};

				// Copies only the logical page's position and size, so the new sheet holds no
				// objects.
				LogicalPage logicalPage = new LogicalPage { Left = originLogicalPage.Left, Top = originLogicalPage.Top, OrgWidth = originLogicalPage.OrgWidth, OrgHeight = originLogicalPage.OrgHeight };

				physicalPage.InitClip();

				physicalPage.Margin = plateMargin;
				physicalPage.Add(logicalPage);
				// Inserting at Index puts the blank page in front of the page that was there, and
				// every later page shifts back by one.
				parentList.PrintPageCollection[0].PhysicalPageCollection.Insert(originPhysicalPageIndex, physicalPage);
				SetPhysicalPageZOrderIndex(parentList);
			}
		}

        protected override void UndoDetail(EditSnapShot snapShot)
		{
			var doParam = snapShot.DoParam;
			var editContainer = snapShot.EditContainer;
			if (doParam == null || editContainer == null)
				return;

			// Do inserted nothing in this case, so there is nothing to remove.
			if (editContainer.OwnerPhysicalPage == null || editContainer.OwnerLogicalPage == null || editContainer.Index < 0)
				return;

			//指定された配置領域を削除
			var parentList = (PageInfo)doParam;
			// Removes at the same Index that Do used. This undoes the insertion only if the
			// collection is in the state Do left it in.
			parentList.PrintPageCollection[0].PhysicalPageCollection.RemoveAt(editContainer.Index);
			SetPhysicalPageZOrderIndex(parentList);
		}

		/// <summary>
		/// PhysicalPageコレクション順にZOrderを設定
		/// </summary>
		/// <param name="pageInfo"></param>
		private void SetPhysicalPageZOrderIndex(PageInfo pageInfo)
		{
			var count = pageInfo.PrintPageCollection[0].PhysicalPageCollection.Count;
			for (int i = 0; i < count; i++)
			{
				// Gives the first page the highest value. With 3 pages the ZOrderIndex values run
				// 3, 2, 1.
				pageInfo.PrintPageCollection[0].PhysicalPageCollection[i].ZOrderIndex = count - i;
			}
		}
	}
}
