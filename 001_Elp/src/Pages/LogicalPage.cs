/*
 * A logical page is a page element that holds an ordered, observable list of child elements, which
 * may themselves be logical pages. It passes loading, unloading, view scale and disposal down to
 * those children. Every change to the list, including each move made while sorting, is reported
 * through the single ObjectCollectionChanged event with no detail. The copy constructor
 * deep-copies the children, and RestoreInfo saves and restores them with the page's own flags and
 * geometry.
 */
using Elp.Command;
using Elp.Common;
using Elp.Config;
using Elp.Defines;
using Elp.Pages.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Elp.Pages
{
	/// <summary>
	/// 論理ページ
	/// </summary>
	public class LogicalPage : PageElement, IPageElementContainer, IRestorable
	{
		/// <summary>
		/// LogicalPageクラスのインスタンスを生成します。
		/// </summary>
		public LogicalPage()
		{
			this.ObjectCollection = new ObservableCollection<PageElement>();
			this.ObjectCollection.CollectionChanged += this.OnObjectCollectionChanged;
		}

		/// <summary>
		/// LogicalPageクラスのインスタンスを生成します。
		/// </summary>
		public LogicalPage(LogicalPage logicalPage)
			: base(logicalPage)
		{
			// This constructor chains to the base copy constructor rather than the parameterless
			// one, so it must create the collection itself. A null source has already hit the
			// debug assertion in the base and leaves an empty list.
			if (logicalPage is null)
			{
				this.ObjectCollection = new ObservableCollection<PageElement>();
			}
			else
			{
				//	新規に LogicalPage/ImageInfo を生成する
				IEnumerable<PageElement> list = from i in logicalPage.ObjectCollection
												select (i is LogicalPage)
													? (PageElement)new LogicalPage(i as LogicalPage)
													: (i is LineInfo)
														? (PageElement)new LineInfo(i as LineInfo)
														: new ImageInfo(i as ImageInfo);

				// The query above runs here, when the new collection enumerates it. Child
				// LogicalPages are copied recursively through this constructor, LineInfos through
				// their own copy constructor, and every other child goes through the ImageInfo copy
				// constructor, so the copy holds new instances rather than shared ones.
				this.ObjectCollection = new ObservableCollection<PageElement>(list);
				this.ObjectCollection.CollectionChanged += this.OnObjectCollectionChanged;
				this.IsVisibleGlue = logicalPage.IsVisibleGlue;
				this.IsVisibleCut = logicalPage.IsVisibleCut;
				this.IsVisibleGlueBottom = logicalPage.IsVisibleGlueBottom;
				this.IsVisibleCutTop = logicalPage.IsVisibleCutTop;
			}
		}

		/// <summary>
		/// 論理ページ クラスのインスタンスを生成します。
		/// </summary>
		public LogicalPage(RestoreInfo info)
			: this()
		{
			this.IsVisibleGlue = info.GetValue<bool>(nameof(IsVisibleGlue), false);
			this.IsVisibleGlueBottom = info.GetValue<bool>(nameof(IsVisibleGlueBottom), false);
			this.IsVisibleCut = info.GetValue<bool>(nameof(IsVisibleCut), false);
			this.IsVisibleCutTop = info.GetValue<bool>(nameof(IsVisibleCutTop), false);

			this.Clip = info.GetValue<Point[]>(nameof(Clip), null);
			this.Matrix = info.GetValue<System.Windows.Media.Transform>(nameof(Matrix), null);
			this.OrgHeight = info.GetValue<double>(nameof(OrgHeight), 0.0);
			this.OrgPageNum = info.GetValue<int>(nameof(OrgPageNum), 0);
			this.OrgWidth = info.GetValue<double>(nameof(OrgWidth), 0.0);
			this.Points = info.GetValue<Point[]>(nameof(Points), null);
			this.TrimRect = info.GetValue<Rect>(nameof(TrimRect), new Rect());
			this.FrameBorder = info.GetValue<Defines.FrameBorder>(nameof(FrameBorder), Defines.FrameBorder.CobNo);
			this.FrameRect = info.GetValue<Rect>(nameof(FrameRect), new Rect());
			this.ObjectNum = info.GetValue<int>(nameof(ObjectNum), 0);

			this.RenderTransform = info.GetValue<System.Windows.Media.Transform>(nameof(RenderTransform), null);
			this.ZOrderIndex = info.GetValue<int>(nameof(ZOrderIndex), 0);

			// Children come back as IRestorable values. Only those that are PageElements are
			// added, in stored order, and each Add passes through the handler wired in the
			// parameterless constructor.
			if (info.TryGetValue(nameof(this.ObjectCollection), out IEnumerable<IRestorable> objectCollection))
			{
				foreach (var item in objectCollection)
				{
					if (item is PageElement pe)
					{
						this.ObjectCollection.Add(pe);
					}
				}
			}
		}


		/// <summary>
		/// オブジェクトコレクションクラスの変更時に発生するイベント
		/// </summary>
		public event EventHandler ObjectCollectionChanged;

		/// <summary>
		/// Imageコレクションを取得します。
		/// </summary>
		public ObservableCollection<PageElement> ObjectCollection { get; private set; }

		/// <summary>
		/// 画面の拡大率を持つコレクションから拡大率を取得・設定します。
		/// </summary>
		public override double ViewScaleRate
		{
			// The first child's rate stands for the whole page, since the setter gives every child
			// the same value. The restore constructor reads no rate for the page itself, so it
			// comes from the children.
			get => this.ObjectCollection?.FirstOrDefault()?.ViewScaleRate ?? 0.0;
			// Passes the rate to each child, so nested logical pages spread it through their own
			// children.
			set => this.ObjectCollection?.ToList().ForEach(o => o.ViewScaleRate = value);
		}

		/// <summary>
		/// 論理ページの糊を印刷するかしないか
		/// TRUE:印刷する
		/// FALSE:印刷しない　印刷状態はユーザーが切り替え可能
		/// </summary>
		public bool IsVisibleGlue { get; set; }

		/// <summary>
		/// 論理ページの糊を印刷するかしないか
		/// TRUE:印刷する
		/// FALSE:印刷しない　印刷状態はユーザーが切り替え可能
		/// </summary>
		public bool IsVisibleGlueBottom { get; set; }

		/// <summary>
		/// 論理ページのカット線を印刷するかしないか
		/// TRUE:印刷する
		/// FALSE:印刷しない　印刷状態はユーザーが切り替え可能
		/// </summary>
		public bool IsVisibleCut { get; set; }

		/// <summary>
		/// 元データの上部にカット部を生成するかどうか
		/// </summary>
		public bool IsVisibleCutTop { get; set; }


		public override void LoadContent(bool useThumbnail = false, bool refresh = false, double viewScaleRate = 0)
		{
			// Loads each child in turn with the same arguments. ToList takes a snapshot, so the
			// loop keeps going even if loading changes this collection.
			this.ObjectCollection.ToList().ForEach(o => o.LoadContent(useThumbnail, refresh, viewScaleRate));
		}

		/// <summary>
		/// 画像の読み込みを解除します。
		/// </summary>
		public override void UnloadContent()
		{
			this.ObjectCollection?.ToList().ForEach(o => o?.UnloadContent());
		}

		/// <summary>
		/// 指定ページをコレクションに追加します。
		/// </summary>
		/// <param name="pageElement">ページ</param>
		public void Add(PageElement pageElement)
		{
			this.ObjectCollection.Add(pageElement);
		}

		/// <summary>
		/// 指定したオブジェクトをコレクションの指定したインデックスに挿入します。
		/// </summary>
		/// <param name="pageElement">指定したオブジェクト</param>
		/// <param name="index">コレクションの指定したインデックス。</param>
		public void InsertAt(PageElement pageElement, int index)
		{
			this.ObjectCollection.Insert(index, pageElement);
		}

		/// <summary>
		/// 指定ページをコレクションから削除します。
		/// </summary>
		/// <param name="pageElement">ページ</param>
		public void Remove(PageElement pageElement)
		{
			// Removes only the first equal element and does not dispose it. If the element is
			// absent, nothing changes and no event is raised.
			this.ObjectCollection.Remove(pageElement);
		}

		/// <summary>
		/// 指定したインデックスの要素をコレクションから削除します。
		/// </summary>
		/// <param name="index">次の要素が含まれているインデックスから始まる、削除する範囲の、0 から始まるインデックス。</param>
		public void RemoveAt(int index)
		{
			this.ObjectCollection.RemoveAt(index);
		}


		/// <summary>
		/// オブジェクトコレクションをソートします。
		/// </summary>
		/// <param name="arrangeType">配置の種類クラス</param>
		public void SortImageInfoCollection(AutoArrangeBase arrangeType)
		{
			//	昇順で位置を特定する。ここで必要となるのは、順序情報のみ。
			var indexes = Elp.Command.AutoArrangeUtil.GetIndexedCollection(this.ObjectCollection, arrangeType);

			//	挿入ソートで、指定した順序になるようにソートする
			for (int i = 0; i < this.ObjectCollection.Count; i++)
			{
				// Each element records its 1-based current position in BeforeObjectNum and its
				// target number from indexes[i] in ObjectNum and AfterObjectNum; indexes must line
				// up with the collection by position. Example: for A, B, C with target numbers 3,
				// 1, 2, A gets Before 1 and After 3, and sorting by ObjectNum gives B, C, A.
				this.ObjectCollection[i].BeforeObjectNum = i + 1;			//	初期配置順
				this.ObjectCollection[i].ObjectNum = indexes[i].ObjectNum;	//	更新後配置順
				this.ObjectCollection[i].AfterObjectNum = indexes[i].ObjectNum;
			}
			this.Sort((pe) => pe.ObjectNum);

			for (int i = 0; i < this.ObjectCollection.Count; i++)
			{
				// ObjectNum serves only as the sort key and is reset to 0 afterwards.
				// AfterObjectNum keeps the new order and BeforeObjectNum keeps the old one.
				this.ObjectCollection[i].ObjectNum = 0;				//	配置順を戻す。
			}
		}

		/// <summary>
		/// コレクションをソートします。
		/// </summary>
		/// <param name="compareTarget">比較対象を取得する処理</param>
		public void Sort(Func<PageElement, double> compareTarget)
		{
			// Sorts the whole list by ascending key. With zero or one element the range is empty
			// and nothing moves.
			this.InsertSort(this.ObjectCollection, 0, this.ObjectCollection.Count - 1, compareTarget);
		}

		/// <summary>
		/// LogicalPageのRestoreInfoを取得します。
		/// </summary>
		/// <returns>LogicalPageのRestoreInfoを返します。</returns>
		public RestoreInfo GetRestoreInfo()
		{
			RestoreInfo result = new RestoreInfo(nameof(LogicalPage), 1, 0);

			//	LogicalPage用の項目
			result.AddValue(nameof(this.IsVisibleGlue), this.IsVisibleGlue);
			result.AddValue(nameof(this.IsVisibleGlueBottom), this.IsVisibleGlueBottom);
			result.AddValue(nameof(this.IsVisibleCut), this.IsVisibleCut);
			result.AddValue(nameof(this.IsVisibleCutTop), this.IsVisibleCutTop);

			//	PagElement用の項目
			result.AddValue(nameof(this.Clip), this.Clip);
			result.AddValue(nameof(this.Matrix), this.Matrix);
			result.AddValue(nameof(this.OrgHeight), this.OrgHeight);
			result.AddValue(nameof(this.OrgPageNum), this.OrgPageNum);
			result.AddValue(nameof(this.OrgWidth), this.OrgWidth);
			result.AddValue(nameof(this.Points), this.Points);
			result.AddValue(nameof(this.TrimRect), this.TrimRect);
			result.AddValue(nameof(this.FrameBorder), this.FrameBorder);
			result.AddValue(nameof(this.FrameRect), this.FrameRect);
			result.AddValue(nameof(this.ObjectNum), this.ObjectNum);

			result.AddValue(nameof(this.RenderTransform), this.RenderTransform);
			result.AddValue(nameof(this.ZOrderIndex), this.ZOrderIndex);

			// Children are written as one IRestorable sequence, and children that do not implement
			// IRestorable are dropped. ViewScaleRate is not written, because the page reads it
			// from its children.
			result.AddValue(nameof(this.ObjectCollection), this.ObjectCollection?.OfType<IRestorable>());

			return result;
		}


		/// <summary>
		/// 現在のインスタンスによって使用されているすべてのリソースを解放します。
		/// </summary>
		/// <param name="disposing">
		/// マネージ リソースとアンマネージ リソースを共に解放する場合は true。アンマネージ リソースだけを解放する場合は false。
		/// </param>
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
				this.ObjectCollection.CollectionChanged -= this.OnObjectCollectionChanged;
				this.ObjectCollection?.ToList().ForEach(i => i?.Dispose());
				this.ObjectCollection?.Clear();
				this.ObjectCollection = null;

				if (this.ObjectCollectionChanged is null)
				{
				}
				else
				{
					//	イベントハンドラを解除する
					foreach (var item in this.ObjectCollectionChanged.GetInvocationList())
					{
						// GetInvocationList returns an array copy, so each subscriber can be
						// removed while looping over it; afterwards the event has no handlers.
						this.ObjectCollectionChanged -= item as EventHandler;
					}
				}
			}

			//	親
			base.Dispose(disposing);
		}


		/// <summary>
		/// ObjectCollectionChanged イベントを強制的に発生させます。 
		/// </summary>
		protected void InvokeObjectCollectionChanged()
		{
			this.ObjectCollectionChanged?.Invoke(this, new EventArgs());
		}


		/// <summary>
		/// オブジェクトコレクションクラスの変更時に発生するイベントの処理を行います。
		/// </summary>
		/// <param name="sender">コレクション</param>
		/// <param name="e">NotifyCollectionChangedEventArgsクラスのインスタンス</param>
		private void OnObjectCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Every kind of change is forwarded, including the Move calls made by InsertSort, so a
			// sort raises one event per step moved.
			this.InvokeObjectCollectionChanged();
		}

		/// <summary>
		/// 挿入ソート
		/// </summary>
		/// <param name="target">ターゲット</param>
		/// <param name="first">最初</param>
		/// <param name="last">最後</param>
		/// <param name="compareTarget">比較処理</param>
		private void InsertSort(ObservableCollection<PageElement> target, int first, int last, Func<PageElement, double> compareTarget)
		{
			for (int i = first + 1; i <= last; i++)
			{
				// This is a stable insertion sort: an element moves one place left while its left
				// neighbour's key is strictly greater, so equal keys keep their order. For
				// example, keys 3, 1, 2 become 1, 3, 2 after one move and 1, 2, 3 after a second.
				for (int j = i; j > first && (compareTarget(target[j - 1]) > compareTarget(target[j])); j--)
				{
					target.Move(j, j - 1);
				}
			}
		}
	}
}
