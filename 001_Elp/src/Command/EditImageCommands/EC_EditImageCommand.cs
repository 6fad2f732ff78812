/*
 * Undoable page-editing commands built on OperationCommandBase. Each command overrides DoDetail
 * and UndoDetail for one EditSnapShot, reading DoParam (a PageInfo or PrintPage) and an
 * EditInfoContainer that carries the target, the saved index, the containers and the positions.
 * Adding a page or image records its position in container.Index, and the matching undo uses that
 * index to remove exactly what was inserted. Whenever the physical page list changes, ZOrderIndex
 * is renumbered so earlier pages stack above later ones. Fit resets gap data and then hands off to
 * ScaleCommand, and move shifts an image by a scale-corrected drag delta and clamps it to its
 * page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Elp.Pages;
using Elp.Pages.Interfaces;
using Elp.Util;
using System.Windows;

namespace Elp.Command.EditImageCommands
{
	/// <summary>
	/// Dispatches on the pair (DoParam type, Target type), giving four cases: a physical page into
	/// a PageInfo, an image into a logical page, a physical page into a PrintPage, and a logical
	/// page into the last physical page of a PrintPage.
	/// </summary>
	public class AddImageCommand : OperationCommandBase
	{
		public AddImageCommand(EditSnapShot snapShot)
			: base(snapShot)
		{
		}

		public AddImageCommand(IEnumerable<EditSnapShot> snapShotList)
			: base(snapShotList)
		{
		}

		/// <summary>
		/// Stays true until the first Do selects the new image; both PageInfo undo branches set it
		/// back to true, so a redo after an undo selects the image again.
		/// </summary>
		public bool firstDo = true;

		protected override void DoDetail(EditSnapShot snapShot)
		{
			object doParam = snapShot.DoParam;
			EditInfoContainer container = snapShot.EditContainer;
			if (doParam == null || container == null)
			{
				return;
			}

			IOperationInfo item = container.Target;
			//PrintPage 単位で追加
			if (doParam is PageInfo && item is PhysicalPage)
			{
				PageInfo pageInfo = (PageInfo)doParam;
				// 片面ポスターに対応
				PrintPage printPage = pageInfo.PrintPageCollection.First();
				// Inserting at Count - 1 puts the new page just before the current last page. With
				// 3 pages, the new page takes index 2 and the old last page moves to 3. The index
				// is kept for the undo.
				container.Index = printPage.PhysicalPageCollection.Count - 1;
				printPage.PhysicalPageCollection.Insert(container.Index, (PhysicalPage)item);

				int pagecount = printPage.PhysicalPageCollection.Count;

				// Renumbers from the top: with 4 pages the ZOrderIndex values become 4, 3, 2, 1,
				// so the first page is highest.
				for (int i = 0; i < printPage.PhysicalPageCollection.Count; i++)
				{
					printPage.PhysicalPageCollection[i].ZOrderIndex = pagecount - i;
				}

				if (firstDo)
				{
					pageInfo.SelectedImageInfoCollection.Clear();
					// The inserted page must already hold a logical page whose first object is an
					// ImageInfo, because that image becomes the only selection.
					ImageInfo newImage = ((PhysicalPage)item).PageElementCollection[0]
																.AsLogicalPage
																.ObjectCollection
																.First() as ImageInfo;
					pageInfo.SelectedImageInfoCollection.Add(newImage);
					firstDo = false;
				}
			}
			// LogicalPageに追加
			else if (doParam is PageInfo && item is ImageInfo)
			{
				PageInfo pageInfo = (PageInfo)doParam;
				ImageInfo imageInfo = (ImageInfo)item;
				LogicalPage logical = null;
				// container.Index must already name the physical page; its first element is taken
				// as the logical page that receives the image.
				logical = pageInfo.PrintPageCollection[0].PhysicalPageCollection[container.Index].PageElementCollection[0] as LogicalPage;

				if (logical != null)
				{
					// The image's ZOrderIndex is set to the count before the add, which places it
					// last. A page holding 2 objects gives the new image index 2.
					int n = logical.ObjectCollection.Count();
					imageInfo.ZOrderIndex = n;
					logical.ObjectCollection.Add(imageInfo);
				}

				PrintPage printPage = pageInfo.PrintPageCollection[0];
				int pagecount = printPage.PhysicalPageCollection.Count;

				for (int i = 0; i < printPage.PhysicalPageCollection.Count; i++)
				{
					printPage.PhysicalPageCollection[i].ZOrderIndex = pagecount - i;
				}

				if (firstDo)
				{

					pageInfo.SelectedImageInfoCollection.Clear();
					firstDo = false;
					//　追加した画像を選択状態になる
					pageInfo.SelectedImageInfoCollection.Add(imageInfo);
				}
			}
			else if (doParam is PrintPage && item is PhysicalPage)
			{
				PrintPage printPage = doParam as PrintPage;
				item = (PhysicalPage)container.Target;
				printPage.PhysicalPageCollection.Add(item as PhysicalPage);
				// The page is appended, so the recorded index is the last position.
				container.Index = printPage.PhysicalPageCollection.IndexOf(item as PhysicalPage);
			}
			else if (doParam is PrintPage && item is LogicalPage)
			{
				PhysicalPage physicalPage = null;
				LogicalPage logicalPage = null;
				PrintPage printPage = (PrintPage)doParam;
				physicalPage = ((PrintPage)doParam).PhysicalPageCollection?.Last();
				logicalPage = (LogicalPage)container.Target;
				physicalPage?.PageElementCollection?.Add(logicalPage);
				// The index recorded is that of the last physical page, which the matching undo
				// reads back.
				container.Index = printPage.PhysicalPageCollection.IndexOf(physicalPage);
			}
		}
		protected override void UndoDetail(EditSnapShot snapShot)
		{
			object doParam = snapShot.DoParam;
			EditInfoContainer container = snapShot.EditContainer;
			if (doParam == null || container == null)
			{
				return;
			}
			IOperationInfo item = container.Target;

			//PrintPage単位で追加されたPhysicalPageの取消処理
			if (doParam is PageInfo && item is PhysicalPage)
			{
				// Reset so the next redo selects the image again.
				firstDo = true;
				PageInfo pageInfo = (PageInfo)doParam;
				PrintPage printPage = pageInfo.PrintPageCollection.First();
				if (!printPage.PhysicalPageCollection.Count.Equals(0))
				{
					// 取り消す該当物理ページ
					PhysicalPage physical = printPage.PhysicalPageCollection[container.Index];
					LogicalPage logical = physical.PageElementCollection.Last() as LogicalPage;
					ImageInfo imageInfo = logical.ObjectCollection.Last() as ImageInfo;

					printPage.PhysicalPageCollection.Remove(physical);

					// 追加した物理ページをRemove、アンドゥ＿物理ページに画像を追加する
					if (((PhysicalPage)item).PageElementCollection.Count == 0)
					{
						logical.Add(imageInfo);
						container.Target = physical;
						((PhysicalPage)container.Target).Add(logical);
					}
					physical.UnloadContent();
				}
				// Renumbers the remaining pages with the same count - i scheme that Do uses.
				int pagecount = printPage.PhysicalPageCollection.Count;
				for (int i = 0; i < printPage.PhysicalPageCollection.Count; i++)
				{
					printPage.PhysicalPageCollection[i].ZOrderIndex = pagecount - i;
				}
			}
			// LogicalPageに追加したimegeの取消処理
			else if (doParam is PageInfo && item is ImageInfo)
			{
				firstDo = true;
				PageInfo pageInfo = (PageInfo)doParam;
				// Removes the last object, matching Do's append. This holds only if nothing else
				// was added to that logical page afterwards.
				LogicalPage logical = pageInfo.PrintPageCollection[0].PhysicalPageCollection[container.Index].PageElementCollection[0] as LogicalPage;
				PageElement obj = logical.ObjectCollection.Last();
				if (logical != null)
				{
					logical.ObjectCollection.Remove(obj);
				}			
				obj.UnloadContent();
				PrintPage printPage = pageInfo.PrintPageCollection[0];
				int pagecount = printPage.PhysicalPageCollection.Count;

				for (int i = 0; i < printPage.PhysicalPageCollection.Count; i++)
				{
					printPage.PhysicalPageCollection[i].ZOrderIndex = pagecount - i;
				}
			}
			// 片面の場合、PrintPageに対して画像を追加した場合の取消処理
			// 両面印刷ポスターに対応
			else if (doParam is PrintPage && item is PhysicalPage)
			{
				PrintPage printPage = (PrintPage)doParam;
				if (!printPage.PhysicalPageCollection.Count.Equals(0))
				{
					// The objects are copied into a list before the page is removed and unloaded,
					// and are then handed back to Target so a redo has content to insert.
					PhysicalPage physical = printPage.PhysicalPageCollection.ElementAt(container.Index);
					LogicalPage logical = physical.PageElementCollection.Last() as LogicalPage;
					List<PageElement> list = new List<PageElement>() { };
					list.AddRange(logical.ObjectCollection);

					printPage.PhysicalPageCollection.Remove(physical);
					physical.UnloadContent();

					// When Target is empty, the removed logical page itself is attached to it.
					// Otherwise the objects are appended to Target's first logical page.
					if (((PhysicalPage)item).PageElementCollection.Count == 0)
					{
						// 追加したPhysicalPageをRemove、画像をアンドゥ+物理ページに追加する
						list.ForEach(obj => logical.ObjectCollection.Add(obj));
						((PhysicalPage)item).PageElementCollection.Add(logical);
					}
					else
					{
						// 画像をアンドゥ+物理ページに追加する
						LogicalPage itemLP = ((PhysicalPage)item).PageElementCollection.First() as LogicalPage;
						list.ForEach(obj => itemLP.ObjectCollection.Add(obj));
					}
				}
			}
			// 両面の場合、PrintPageに対して画像を追加した場合の取消処理
			else if (doParam is PrintPage && item is LogicalPage)
			{
				LogicalPage logicalPage = null;
				PrintPage printPage = (PrintPage)doParam;
				// Undoes the logical-page add at the saved index. The last logical page is
				// detached and unloaded, and its last object goes back into Target only when
				// Target is empty.
				PhysicalPage physicalPage = printPage.PhysicalPageCollection.ElementAt(container.Index);
				logicalPage = (LogicalPage)physicalPage.PageElementCollection.Last();
				PageElement imageInfo = logicalPage.ObjectCollection.Last();
				physicalPage.PageElementCollection.Remove(logicalPage);
				logicalPage.UnloadContent();

				if (((LogicalPage)item).ObjectCollection.Count == 0)
                {
					((LogicalPage)container.Target).ObjectCollection.Add(imageInfo);
				}
			}
		}
	}

	/// <summary>
	/// PhysicalPageの削除
	/// </summary>
	public class DeletePhysicalPageCommand : OperationCommandBase
	{
		public DeletePhysicalPageCommand(EditSnapShot snapShot) : base(snapShot)
		{
		}

		public DeletePhysicalPageCommand(IEnumerable<EditSnapShot> snapShotList) : base(snapShotList)
		{
		}

		protected override void DoDetail(EditSnapShot snapShot)
		{
			object doParam = snapShot.DoParam;
			EditInfoContainer container = snapShot.EditContainer;
			if (doParam == null || container == null)
			{
				return;
			}

			var pi = (PageInfo)doParam;
			//remove()するとgetがnullになり以後のindex指定と不整合の為RemoveAtを使用
			pi.PrintPageCollection[0].PhysicalPageCollection.RemoveAt(container.Index);
			SetPhysicalPageZOrderIndex(pi);
		}

		protected override void UndoDetail(EditSnapShot snapShot)
		{
			object doParam = snapShot.DoParam;
			EditInfoContainer container = snapShot.EditContainer;
			if (doParam == null || container == null)
			{
				return;
			}
			// Undo does not reinsert the removed object. It builds a new physical page from the
			// size and orientation of OwnerPhysicalPage and a single logical page from the
			// position and size of OwnerLogicalPage, applies PrinterMargin, and inserts the result
			// at the saved index.
			var pi = (PageInfo)doParam;
			var thickness = container.PrinterMargin;
			var pp = container.OwnerPhysicalPage;
			var lp = container.OwnerLogicalPage;
			var index = container.Index;
			PhysicalPage newPhysicalPhage = null;
			// Nothing is restored when either owner page is null or the index is negative.
			if (pp != null && lp != null && index >= 0)
			{
				newPhysicalPhage = new PhysicalPage() {
								OrgHeight = pp.OrgHeight,
								OrgWidth = pp.OrgWidth,
								PageOrientation = pp.PageOrientation,
				};

				LogicalPage newLogicalPage = new LogicalPage()
				{
					Left = lp.Left,
					Top = lp.Top,
					OrgWidth = lp.OrgWidth,
					OrgHeight = lp.OrgHeight
				};

				newPhysicalPhage.InitClip();
				newPhysicalPhage.Margin = thickness;
				newPhysicalPhage.Add(newLogicalPage);
				pi.PrintPageCollection[0].PhysicalPageCollection.Insert(index, newPhysicalPhage);

				SetPhysicalPageZOrderIndex(pi);
			}
		}

		/// <summary>
		/// Renumbers ZOrderIndex for PrintPageCollection[0] as count - i, so index 0 is highest.
		/// Both Do and Undo use it.
		/// </summary>
		private void SetPhysicalPageZOrderIndex(PageInfo pageInfo)
        {
			var count = pageInfo.PrintPageCollection[0].PhysicalPageCollection.Count;

			for (int i = 0; i < count; i++)
			{
				pageInfo.PrintPageCollection[0].PhysicalPageCollection[i].ZOrderIndex = count - i;
			}
		}
	}

	/// <summary>
	/// ページにフィットをかけるコマンドクラス。
	/// </summary>
	public class FitCommand : ScaleCommand
	{
		public FitCommand(EditSnapShot snapShot) : base(snapShot)
		{
		}

		public FitCommand(IEnumerable<EditSnapShot> snapShot) : base(snapShot)
		{
		}

		/// <summary>
		/// Takes the image at EditObjectIndex from EditObjectCollention when that list is set;
		/// otherwise takes Target as an image and moves it to 0,0.
		/// </summary>
		protected override void DoDetail(EditSnapShot snapShot)
		{
			var container = snapShot.EditContainer;
			ImageInfo imgInfo = null;
			if (container.EditObjectCollention != null)
			{
				imgInfo = container.EditObjectCollention[container.EditObjectIndex];
			}
			else if (container.Target != null)
			{
				imgInfo = (ImageInfo)((container).Target);
				//リサイズ機能はスケールを基準点に行うため
				imgInfo.Top = 0 ;
				imgInfo.Left = 0;
			}
			if (imgInfo == null || container == null)
			{
				return;
			}
			// 毎回初期化してから実行する
			imgInfo.SetGapsInfo(0,
						new ObservableCollection<Point>(),
						0);

			// ScaleCommand performs the actual resizing using the snapshot.
			base.DoDetail(snapShot);
		}
	}


	/// <summary>
	/// ブリードの変更を表すクラス。
	/// </summary>
	public class GlueWidthChangeCommand : OperationCommandBase
	{

		public double SrcPixelGlueWidth { get; private set; }

		public double DstPixelGlueWidth { get; private set; }

		/// <summary>
		/// Source and destination widths are captured only when the container is a
		/// PosterEditInfoContainer; otherwise both stay 0.
		/// </summary>
		public GlueWidthChangeCommand(EditSnapShot snapShot) : base(snapShot)
		{
			if (snapShot.EditContainer is PosterEditInfoContainer)
			{
				var container = (PosterEditInfoContainer)snapShot.EditContainer;
				SrcPixelGlueWidth = container.SrcPixelGlueWidth;
				DstPixelGlueWidth = container.DstPixelGlueWidth;
			}
		}

		protected override void DoDetail(EditSnapShot snapShot)
		{



		}

		protected override void UndoDetail(EditSnapShot snapShot)
		{


		}

	}

	/// <summary>
	/// ガターの変更を表すクラス
	/// </summary>
	public class GutterChangeCommand : OperationCommandBase
	{

		public double SrcPixelGutter { get; private set; }

		public double DstPixelGutter { get; private set; }

		/// <summary>
		/// Widths are read from any non-null container; with a null container both stay 0.
		/// </summary>
		public GutterChangeCommand(EditSnapShot snapShot) : base(snapShot)
		{
			if (snapShot.EditContainer != null)
            {
				var container = snapShot.EditContainer;
				SrcPixelGutter = container.SrcPixelGutter;
				DstPixelGutter = container.DstPixelGutter;
			}
		}

		protected override void DoDetail(EditSnapShot snapShot)
		{


		}

		protected override void UndoDetail(EditSnapShot snapShot)
		{


		}

    }

    /// <summary>
    /// 画像を移動させるコマンド。
    /// </summary>
    public class ImageMoveCommand : OperationCommandBase
    {
        public ImageMoveCommand(IEnumerable<EditSnapShot> snapShotList)
            : base(snapShotList)
        {
        }

        /// <summary>
        /// The image is chosen the same way as in FitCommand: the collection entry first, then
        /// Target.
        /// </summary>
        protected override void DoDetail(EditSnapShot snapShot)
        {
            var container = snapShot.EditContainer;
            ImageInfo imgInfo = null;
            if (container.EditObjectCollention != null)
            {
                imgInfo = container.EditObjectCollention[container.EditObjectIndex];
            }
            else if (container.Target != null)
            {
                imgInfo = (ImageInfo)((container).Target);
            }
            if (imgInfo == null || container == null)
            {
                return;
            }

            IPageElementContainer src = container.SrcContainer;
            IPageElementContainer dst = container.DstContainer;
            System.Windows.Point start = container.DragStartPos;
            System.Windows.Point end = container.DragEndPos;

            if (src == null || dst == null)
                return;

            // When the image changes container, it is removed from the source and appended to the
            // destination. When that is a LogicalPage, its ZOrderIndex becomes the last slot
            // there.
            if (!src.Equals(dst))
            {
				src.Remove(imgInfo);
				dst.Add(imgInfo);
                // ZIndex（ZOrder）を追加したレイヤーの末尾に変更する
                if (dst is LogicalPage)
                {
                    int ZIndex = (dst as LogicalPage).ObjectCollection.Count - 1;
                    imgInfo.ZOrderIndex = ZIndex;
                }
            }

            // The drag delta is divided by Scale to convert view units to page units. A 100-unit
            // drag right at scale 2 adds 50 to Left.
            double height = (end.Y - start.Y) / container.Scale;
            double width = (end.X - start.X) / container.Scale;
            imgInfo.Top += height;
            imgInfo.Left += width;

            // A non-zero PageRect means the edit happened in the print-page view, so the image is
            // clamped to that rectangle; otherwise it is clamped to the destination logical page.
            if (container.PageRect.Width != 0 && container.PageRect.Height != 0)
                // 印刷ページビューの画像編集
                EditLimitation.KeepObjectInPrintPage(container.PageRect, imgInfo);
            else
                // ポスタービューの画像編集
                EditLimitation.KeepObjectInLogicalPage((LogicalPage)dst, imgInfo);
        }

        /// <summary>
        /// Undo restores the absolute position SrcPos rather than subtracting the drag delta, so it
        /// does not depend on how Do clamped the image.
        /// </summary>
        protected override void UndoDetail(EditSnapShot snapShot)
        {
            var container = snapShot.EditContainer;
            ImageInfo imgInfo = null;
            if (container.EditObjectCollention != null)
            {
                imgInfo = container.EditObjectCollention[container.EditObjectIndex];
            }
            else if (container.Target != null)
            {
                imgInfo = (ImageInfo)((container).Target);
            }
            if (imgInfo == null || container == null)
            {
                return;
            }

            IPageElementContainer src = container.SrcContainer;
            IPageElementContainer dst = container.DstContainer;
            System.Windows.Point start = container.SrcPos;

			// A physical page destination is replaced by its first element, so the removal acts on
			// that logical page rather than the physical page.
			if (dst is Pages.PhysicalPage && ((PhysicalPage)dst).PageElementCollection.Count != 0)
            {
                // アンドゥ時にLogicalPageへ戻す
                dst = ((PhysicalPage)dst).PageElementCollection[0] as IPageElementContainer;
            }

            if (!src.Equals(dst))
            {
                dst.Remove(imgInfo);
                src.Add(imgInfo);
            }

            imgInfo.Top = start.Y;
            imgInfo.Left = start.X;
            // The same view test as in Do applies, but in the poster view the clamp is against the
            // source logical page, where the image now lives.
            if (container.PageRect.Width != 0 && container.PageRect.Height != 0)
                // 印刷ページビューの画像編集
                EditLimitation.KeepObjectInPrintPage(container.PageRect, imgInfo);
            else
                // ポスタービューの画像編集
                EditLimitation.KeepObjectInLogicalPage((LogicalPage)src, imgInfo);
        }
	}
}
