/*
 * Base page that keeps edit-page selection state in two layers: a private list of selected
 * ListBoxItem objects, and three typed collections of image infos, physical pages and logical
 * pages taken from the view model when the DataContext becomes an EditPageViewModelBase.
 * Subclasses call the protected AddSelectedListBoxItem overload with an item type, which marks the
 * ListBoxItem, records it and adds its DataContext to the matching typed collection. Removal
 * offers the DataContext to all three collections. The typed collections stay null until such a
 * DataContext arrives, so selection calls need that assignment first.
 */
namespace EasyLayoutPrint.Views.Controls.EditPage
{
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Automation.Peers;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;
	using EasyLayoutPrint.ViewModels.PageViewModels;
	using Elp.Pages;


	/// <summary>
	/// EditPageの基底となるクラスです。
	/// </summary>
	public abstract class EditPageBase
		: Page
	{
		#region public属性

		/// <summary>
		/// 選択されたイメージ情報のコレクションを表す
		/// DependencyPropertyKey識別子を取得します。
		/// </summary>
		public static readonly DependencyPropertyKey SelectedImageInfoCollectionPropertyKey
			= DependencyProperty.RegisterReadOnly( "SelectedImageInfoCollection",
				typeof(ObservableCollection<ImageInfo>),
				typeof(EditPageBase), new PropertyMetadata( null ) );

		/// <summary>
		/// 選択されたイメージ情報のコレクションを表す
		/// DependencyPropertyを取得します。
		/// </summary>
		public static readonly DependencyProperty SelectedImageInfoCollectionProperty =
			SelectedImageInfoCollectionPropertyKey.DependencyProperty;

		/// <summary>
		/// 選択された縮小ページのコレクションを表す
		/// DependencyPropertyKey識別子を取得します。
		/// </summary>
		public static readonly DependencyPropertyKey SelectedPhysicalPageCollectionPropertyKey
			= DependencyProperty.RegisterReadOnly( "SelectedPhysicalPageCollection",
				typeof(ObservableCollection<PhysicalPage>),
				typeof(EditPageBase), new PropertyMetadata( null ) );

		/// <summary>
		/// 選択された縮小ページのコレクションを表すDependencyProperty識別子を
		/// 取得します。
		/// </summary>
		public static readonly DependencyProperty SelectedPhysicalPageCollectionProperty =
			SelectedPhysicalPageCollectionPropertyKey.DependencyProperty;

		/// <summary>
		/// 選択された論理ページのコレクションを表す
		/// DependencyPropertyKey識別子を取得します。
		/// </summary>
		public static readonly DependencyPropertyKey SelectedLogicalPageCollectionPropertyKey
			= DependencyProperty.RegisterReadOnly( "SelectedLogicalPageCollection",
				typeof(ObservableCollection<LogicalPage>),
				typeof(EditPageBase), new PropertyMetadata( null ) );

		/// <summary>
		/// 選択された論理ページのコレクションを表す
		/// DependencyPropertyを取得します。
		/// </summary>
		public static readonly DependencyProperty SelectedLogicalPageCollectionProperty =
			SelectedLogicalPageCollectionPropertyKey.DependencyProperty;


		/// <summary>
		/// 選択されたイメージ情報のコレクションを取得します。
		/// </summary>
		public ObservableCollection<ImageInfo> SelectedImageInfoCollection
		{
			get
			{
				return (ObservableCollection<ImageInfo>)this.GetValue(
					EditPageBase.SelectedImageInfoCollectionProperty );
			}
			// Outside code can only read these collections, because only this class uses the
			// read-only property key; they are assigned in OnDataContextChanged.
			private set
			{
				this.SetValue( EditPageBase.SelectedImageInfoCollectionPropertyKey, value );
			}
		}

		/// <summary>
		/// 選択された縮小ページのコレクションを取得します。
		/// </summary>
		public ObservableCollection<PhysicalPage> SelectedPhysicalPageCollection
		{
			get
			{
				return ( ObservableCollection<PhysicalPage> )this.GetValue(
					EditPageBase.SelectedPhysicalPageCollectionProperty );
			}
			private set
			{
				this.SetValue( EditPageBase.SelectedPhysicalPageCollectionPropertyKey, value );
			}
		}

		/// <summary>
		/// 選択された論理ページのコレクションを取得します。
		/// </summary>
		public ObservableCollection<LogicalPage> SelectedLogicalPageCollection
		{
			get
			{
				return ( ObservableCollection<LogicalPage> )this.GetValue(
					EditPageBase.SelectedLogicalPageCollectionProperty );
			}
			private set
			{
				this.SetValue( EditPageBase.SelectedLogicalPageCollectionPropertyKey, value );
			}
		}

		/// <summary>
		/// 選択されたListBoxItemのコレクションを取得します。
		/// </summary>
		public ObservableCollection<ListBoxItem> SelectedListBoxItemCollection
		{
			get
			{
				// Backed by a field created once per page, so it is never null, and unlike the
				// typed collections it is not replaced when the DataContext changes.
				return this.selectedListBoxItemCollection;
			}
		}

		#endregion public属性


		#region public関数

		/// <summary>
		/// 選択された時の処理を所定する関数です。
		/// </summary>
		/// <param name="sender">イベント送信者</param>
		/// <param name="e">イベント引数</param>
		public virtual void OnSelectedObject( object sender, MouseButtonEventArgs e )
		{
			// 存在しなければ何もせずに戻る。
		}

		/// <summary>
		/// 選択された縮小ページを取得したときの処理を所定する関数です。
		/// </summary>
		/// <param name="sender">イベント送信者</param>
		/// <param name="e">イベント引数</param>
		public virtual void OnSelectedPhysicalPage( object sender, MouseButtonEventArgs e )
		{
			// 存在しなければ何もせずに戻る。
		}

		/// <summary>
		/// 選択された論理ページを取得したときの処理を所定する関数です。
		/// </summary>
		/// <param name="sender">イベント送信者</param>
		/// <param name="e">イベント引数</param>
		public virtual void OnSelectedLogicalPage( object sender, MouseButtonEventArgs e )
		{
			// 存在しなければ何もせずに戻る。
		}

		/// <summary>
		/// 選択されていないときの処理を所定する関数です。
		/// </summary>
		/// <param name="sender">イベント送信者</param>
		/// <param name="e">イベント引数</param>
		public virtual void OnUnselectedItems( object sender, MouseButtonEventArgs e )
		{
			// 存在しなければ何もせずに戻る。
		}

		/// <summary>
		/// 選択されたListBoxItemにアイテムを追加します。
		/// </summary>
		/// <param name="listBoxItem">追加するアイテム</param>
		/// <returns>戻り値について　追加できた時True</returns>
		public bool AddSelectedListBoxItem( ListBoxItem listBoxItem )
		{
			// Returns false and changes nothing for a null item or one already in the list, so the
			// same ListBoxItem is never added twice.
			bool result = false;

			if( ( listBoxItem != null ) && ( !this.SelectedListBoxItemCollection.Contains( listBoxItem ) ) )
			{
				// Only this list and the item's IsSelected flag are touched here; the typed
				// collections are updated by the protected overload that calls this method.
				listBoxItem.IsSelected = true;								// 選択状態にする。
				this.SelectedListBoxItemCollection.Add( listBoxItem );		// Listに登録する。

				result = true;
			}

			return result;
		}

		/// <summary>
		/// 選択されたListBoxItemからアイテムを削除します。
		/// </summary>
		/// <param name="listBoxItem">消去する対象のアイテム</param>
		/// <returns>戻り値について　消去できた時True</returns>
		public bool RemoveSelectedListBoxItem( ListBoxItem listBoxItem )
		{
			bool result = false;

			// The item must already be in the list; otherwise nothing is deselected and false is
			// returned.
			if( ( listBoxItem != null ) && this.SelectedListBoxItemCollection.Contains( listBoxItem ) )
			{
				listBoxItem.IsSelected = false;								// 選択解除する
				this.SelectedListBoxItemCollection.Remove( listBoxItem );	// Listから削除する。

				// No item type is known on removal, so the DataContext is offered to all three
				// typed collections; each call acts only when the object has that collection's
				// element type and is present in it, so at most the matching collection changes.
				object dataContext = listBoxItem.DataContext;

				// Viewに選択状態を通知する。
				RemoveSelectedItem( this.SelectedImageInfoCollection, dataContext );
				RemoveSelectedItem( this.SelectedLogicalPageCollection, dataContext );
				RemoveSelectedItem( this.SelectedPhysicalPageCollection, dataContext );

				result = true;
			}

			return result;
		}

		#endregion public関数


		#region protected関数

		/// <summary>
		/// 選択状態の追加処理を行います。
		/// </summary>
		/// <param name="listBoxItem">選択状態を追加するアイテム</param>
		/// <param name="selectedItemType">選択対象のアイテムの種別</param>
		protected void AddSelectedListBoxItem( ListBoxItem listBoxItem, SelectedItemTypes selectedItemType )
		{
			// ListBoxItemを追加できなかった時は、何もせずに戻る。
			if( !AddSelectedListBoxItem( listBoxItem ) )	{	return;		}

			// Reached only after the item was newly added, so the DataContext is added at most
			// once per selection of a ListBoxItem.
			object dataContext = listBoxItem.DataContext;				// 選択アイテムを取得する。

			// Viewに選択状態を通知する。
			switch( selectedItemType )
			{
				// The caller's item type, not the DataContext's actual type, picks the collection;
				// if they disagree, SelectedItemAction finds the object is not of that type and no
				// typed collection changes, though the ListBoxItem stays selected.
				case SelectedItemTypes.ImageInfo:
					AddSelectedItem( this.SelectedImageInfoCollection, dataContext );
					break;

				case SelectedItemTypes.LogicalPage:
					AddSelectedItem( this.SelectedLogicalPageCollection, dataContext );
					break;

				case SelectedItemTypes.PhyscialPage:
					AddSelectedItem( this.SelectedPhysicalPageCollection, dataContext );
					break;
			}
		}

		/// <summary>
		/// 選択されたListBoxItemをクリアします。
		/// </summary>
		protected void ClearSelectedListBoxItem(  )
		{
			// 選択されているアイテム分、選択を解除する。
			for( int i = this.SelectedListBoxItemCollection.Count - 1; i >= 0; --i )
			{
				// Walks from the last index down because each call removes the item from this same
				// collection; with three items the indices are 2, 1, 0, whereas counting up would
				// shift the remaining items and skip every other one.
				RemoveSelectedListBoxItem( this.SelectedListBoxItemCollection[ i ] );
			}
		}

		/// <summary>
		/// 指定したアイテムが選択されているか判定する。
		/// </summary>
		/// <param name="listBoxItem">判定するアイテム</param>
		/// <returns>戻り値について　指定したアイテムが選択されていたらTrue</returns>
		protected bool ContainSelectedListBoxItem( ListBoxItem listBoxItem )
		{
			// Checks only the ListBoxItem list, not the typed collections.
			return this.SelectedListBoxItemCollection.Contains( listBoxItem );
		}

		/// <summary>
		/// データコンテキストが変更されたときに、親クラスより呼び出され
		///　サブクラスでデータコンテキストの保持した情報を使用したい時
		/// 継承して、使用する。
		/// </summary>
		/// <param name="editPageViewModel">変更後のデータコンテキスト</param>
		protected virtual void OnDataContextChanged( EditPageViewModelBase editPageViewModel )
		{
			// 選択状態の情報を設定する。
			this.SelectedImageInfoCollection = editPageViewModel.SelectedImageInfoCollection;
			// The page stores the view model's own collection instances, so adding or removing
			// through this page changes the view model's collections directly, and a later
			// DataContext replaces all three.
			this.SelectedPhysicalPageCollection = editPageViewModel.SelectedPhysicalPageCollection;
			this.SelectedLogicalPageCollection = editPageViewModel.SelectedLogicalPageCollection;
		}

		#endregion protected関数


		#region ベースクラス継承属性、メソッド、イベント

		/// <summary>
		/// 静的コンストラクタです。
		/// コントロールのスタイルはThemeFileに用意している
		/// ものを参照し、生成された全てのインスタンスに対して
		/// 再利用します。
		/// </summary>
		static EditPageBase()
		{
			// Makes every EditPageBase instance look up its default style under the EditPageBase
			// type key.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( EditPageBase ),
				new FrameworkPropertyMetadata( typeof( EditPageBase ) ) );
			// Overriding DataContext metadata for this type attaches the change callback below
			// while keeping null as the default.
			FrameworkElement.DataContextProperty.OverrideMetadata( typeof( EditPageBase ),
				new FrameworkPropertyMetadata( null, OnDataContextChanged ) );
		}

		/// <summary>
		/// コンストラクタです。
		/// ページのロード・アンロードをViewModelのコマンドへ渡します。
		/// </summary>
		protected EditPageBase()
		{
			this.Loaded += ( sender, e ) => ( this.DataContext as MainPageViewModelBase )?.PageLoadedCommand.Execute( this );
			this.Unloaded += ( sender, e ) => ( this.DataContext as MainPageViewModelBase )?.PageUnloadedCommand.Execute( this );
		}

		/// <summary>
		/// データコンテキストを更新したときに呼び出されます。
		/// </summary>
		private static void OnDataContextChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			// 変更後に通知されたDataContextがEditPageViewModelBaseは、子クラスで処理する。
			if( ( d is EditPageBase ) && ( e.NewValue is EditPageViewModelBase ) )
			{
				// Only a new value that is an EditPageViewModelBase gets here; setting the
				// DataContext to null or another type leaves the previous typed collections in
				// place.
				EditPageBase editPage = ( EditPageBase )d;
				EditPageViewModelBase editPageViewModel = ( EditPageViewModelBase )e.NewValue;

				// Calls the virtual instance method, so a subclass override runs; an override that
				// skips the base call leaves the typed collections unset.
				editPage.OnDataContextChanged( editPageViewModel );
			}
		}
		#endregion ベースクラス継承属性、メソッド、イベント


		#region private関数

		/// <summary>
		/// 選択状態にアイテムを追加する。
		/// </summary>
		/// <typeparam name="T">アイテムのタイプ</typeparam>
		/// <param name="selectedItemCollection">選択状態アイテムのコレクション</param>
		/// <param name="item">追加するアイテム</param>
		private void AddSelectedItem<T>( ObservableCollection<T> selectedItemCollection, object item )
		{
			// 選択状態にされたオブジェクトの型と同じか？
			SelectedItemAction( selectedItemCollection, item, false, (sic, si) => { sic.Add( si ); } );
		}

		/// <summary>
		/// 選択状態からアイテムを削除する。
		/// </summary>
		/// <typeparam name="T">アイテムのタイプ</typeparam>
		/// <param name="selectedItemCollection">選択状態アイテムのコレクション</param>
		/// <param name="item">削除するアイテム</param>
		private void RemoveSelectedItem<T>( ObservableCollection<T> selectedItemCollection, object item )
		{
			// 選択状態にされたオブジェクトの型と同じか？
			SelectedItemAction( selectedItemCollection, item, true, (sic, si) => { sic.Remove( si ); } );
		}

		/// <summary>
		/// 選択状態のアイテム操作する。
		/// </summary>
		/// <typeparam name="T">アイテムのタイプ</typeparam>
		/// <param name="selectedItemCollection">選択状態アイテムのコレクション</param>
		/// <param name="item">アイテム</param>
		/// <param name="isContainsAction">
		/// 包含状態での判定結果を表す
		/// 選択状態アイテムコレクションにアイテムが含まれている状態なら true。
		/// 否(含まれていない状態）なら false。
		/// </param>
		/// <param name="action">
		/// クロージャの引数は、
		/// 　(選択状態アイテムのコレクション, アイテム) とする。
		/// クロージャでは、
		/// 選択状態のアイテムを追加、削除等操作する。
		/// </param>
		private void SelectedItemAction<T>( ObservableCollection<T> selectedItemCollection, object item,
			bool isContainsAction, System.Action<ObservableCollection<T>, T> action )
		{
			// An item of another type is ignored, which lets callers offer one DataContext to
			// collections of different element types.
			if( item is T )
			{
				T convertItem = ( T )item;

				// Acts only when presence in the collection equals isContainsAction: adding passes
				// false, so an object already present is not added again; removing passes true, so
				// a missing object is left alone. Example: adding a PhysicalPage already in the
				// collection gives Contains true, which differs from false, so nothing is added.
				if( selectedItemCollection.Contains( convertItem ) == isContainsAction )
				{
					action( selectedItemCollection, convertItem );
				}
			}
		}


		#endregion private関数


		#region private属性

		/// <summary>
		/// 選択されたListBoxItemのコレクションを表す
		/// プロパティです。
		/// </summary>
		private ObservableCollection<ListBoxItem> selectedListBoxItemCollection
			= new ObservableCollection<ListBoxItem>(  );

		#endregion private属性

	}
}
