/*
 * Holds the print pages of a document together with selection lists of images, physical pages and
 * logical pages. Adding, removing or reordering print pages is reported through the single
 * PrintPageCollectionChanged event, and so is any change in the physical-page collection of an
 * added print page. ClearAllCollections and Dispose dispose the print pages but only empty the
 * selection lists.
 */
using Elp.Common;
using Elp.Util;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Elp.Pages
{
	/// <summary>
	/// ページ情報です。
	/// </summary>
	public class PageInfo : BindableBase
	{
		/// <summary>
		/// PageInfo クラスのインスタンスを生成します。
		/// </summary>
		public PageInfo()
		{
			this.PrintPageCollection = new ObservableCollection<PrintPage>();
			this.PrintPageCollection.CollectionChanged += this.OnPrintPageCollectionChanged;

			this.SelectedImageInfoCollection = new ObservableCollection<ImageInfo>();
			this.SelectedPhysicalPageCollection = new ObservableCollection<PhysicalPage>();
			this.SelectedLogicalPageCollection = new ObservableCollection<LogicalPage>();
		}

		/// <summary>
		/// 印刷ページコレクション クラスの変更時に発生するイベント
		/// </summary>
		public event EventHandler PrintPageCollectionChanged;


		/// <summary>
		/// 印刷ページコレクションを取得または設定します。
		/// </summary>
		public ObservableCollection<PrintPage> PrintPageCollection { get; private set; }

		/// <summary>
		/// 選択された画像コレクションクラスを取得します。
		/// </summary>
		public ObservableCollection<ImageInfo> SelectedImageInfoCollection { get; private set; }

		/// <summary>
		/// 編集用の物理（折り本）ページコレクションを取得します。
		/// </summary>
		public ObservableCollection<PhysicalPage> SelectedPhysicalPageCollection { get; private set; }

		/// <summary>
		/// 選択された論理ページコレクションクラスを取得します。
		///  現状では、最上位の論理ページだけ。
		/// </summary>
		public ObservableCollection<LogicalPage> SelectedLogicalPageCollection { get; private set; }


		/// <summary>
		/// ページ情報のコレクションをクリアします。
		/// </summary>
		public void ClearAllCollections()
		{
			// The pages are disposed before Clear, because afterwards they can no longer be
			// reached from here. The handler stays attached, so Clear still raises
			// PrintPageCollectionChanged.
			this.PrintPageCollection.ToList().ForEach(i => i?.Dispose());
			this.PrintPageCollection.Clear();
			this.SelectedImageInfoCollection.Clear();
			this.SelectedPhysicalPageCollection.Clear();
			this.SelectedLogicalPageCollection.Clear();
		}


		/// <summary>
		/// 現在のインスタンスによって使用されているすべてのリソースを解放します。
		/// </summary>
		/// <param name="disposing">マネージ リソースとアンマネージ リソースを共に解放する場合は true。アンマネージ リソースだけを解放する場合は false。</param>
		protected override void Dispose(bool disposing)
		{
			if (this.Disposed)
			{
				return;
			}

			if (disposing)
			{
				//	インスタンスでGCされない参照型のメンバを解除する。
				//	イベントハンドラを解除する
				this.PrintPageCollection.CollectionChanged -= this.OnPrintPageCollectionChanged;
				this.PrintPageCollection.ToList().ForEach(i => i?.Dispose());
				this.PrintPageCollection.Clear();
				this.PrintPageCollection = null;
				this.SelectedImageInfoCollection.Clear();
				this.SelectedPhysicalPageCollection.Clear();
				this.SelectedLogicalPageCollection.Clear();

				if (this.PrintPageCollectionChanged is null)
				{
				}
				else
				{
					//	イベントハンドラを解除する
					foreach (var item in this.PrintPageCollectionChanged?.GetInvocationList())
					{
						// GetInvocationList returns a copy, so each subscriber can be removed
						// inside the loop.
						this.PrintPageCollectionChanged -= item as EventHandler;
					}
				}

			}

			//	親
			base.Dispose(disposing);
		}


		/// <summary>
		/// PrintPageCollectionChanged イベントを強制的に発生させます。 
		/// </summary>
		protected void InvokePrintPageCollectionChanged()
		{
			this.PrintPageCollectionChanged?.Invoke(this, new EventArgs());
		}


		/// <summary>
		/// PrintPageCollection.コレクションの変更時に発生するイベントの処理を行います。
		/// </summary>
		/// <param name="sender">印刷ページ</param>
		/// <param name="e">NotifyCollectionChangedEventArgsクラスのインスタンス</param>
		private void OnPrintPageCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			e.OldItemsAction<PrintPage>(pp =>
			{
				pp.PhysicalPageCollectionChanged -= this.OnPhysicalPageCollectionChanged;
			});
			e.NewItemsAction<PrintPage>(pp =>
			{
				// Each print page handed over by NewItemsAction gets a handler that relays its
				// physical-page changes. A page added twice is subscribed twice and so raises the
				// event twice per change.
				pp.PhysicalPageCollectionChanged += this.OnPhysicalPageCollectionChanged;
			});
			// Raised once for every change to the print page list itself, after any new pages have
			// been wired.
			this.InvokePrintPageCollectionChanged();
		}

		/// <summary>
		/// 印刷ページの物理ページコレクションの変更を中継します。
		/// </summary>
		private void OnPhysicalPageCollectionChanged(object sender, EventArgs e)
		{
			this.InvokePrintPageCollectionChanged();
		}
	}
}
