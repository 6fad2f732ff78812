/*
 * Bindable entry for one loaded XPS document: its path, name, page count, selection and focus
 * flags, and the thumbnails shown for its pages. A semaphore created on first use serializes
 * access to the file, and Dispose releases the thumbnails and that semaphore. The copy constructor
 * makes a linked copy whose thumbnails follow their originals until each original's image is set.
 */
using System.Collections.ObjectModel;
using System.Threading;
using Elp.Common;
using Elp.Config;
using Elp.Util;

namespace Elp.Config
{
	public class XpsFileManagement : BindableBase
	{
		private string xpsFilePath;
		private int pageCount;
		private bool isSelected;
		private bool isFocused;
		private string xpsFileName;
		private SemaphoreSlim semaphore;

		/// <summary>
		///     コンストラクタ
		/// </summary>
		public XpsFileManagement()
		{
			ThumbnailCollection = new ObservableCollection<Thumbnail>();
		}

		/// <summary>
		/// コピーコンストラクタ
		/// </summary>
		/// <param name="source">Constructorのコピー元</param>
		public XpsFileManagement(XpsFileManagement source)
		{
			// Copies selection, path, name and page count only. IsFocused, SpecifiedRollWidth,
			// ApplicationIdentifier and ExcelPrintGridlinesEnable keep their defaults, and the
			// copy creates its own semaphore on first use.
			IsSelected = source.IsSelected;
			XpsFilePath = source.XpsFilePath;
			XpsFileName = source.XpsFileName;
			PageCount = source.pageCount;
			ThumbnailCollection = new ObservableCollection<Thumbnail>();
			CollectionUtil.ForEach(source.ThumbnailCollection, item =>
			{
				// Each thumbnail goes through the Thumbnail copy constructor, which subscribes to
				// the original's change event.
				ThumbnailCollection.Add(new Thumbnail(item));
			});
		}

		/// <summary>
		///     XPSファイルパスを取得、設定します
		/// </summary>
		public string XpsFilePath
		{
			get
			{
				return xpsFilePath;
			}

			set
			{
				xpsFilePath = value;
				NotifyPropertyChanged("XpsFilePath");
			}
		}

		/// <summary>
		///     XPSファイルのページ数を取得、設定します
		/// </summary>
		public int PageCount
		{
			get
			{
				return pageCount;
			}

			set
			{
				pageCount = value;
				NotifyPropertyChanged("PageCount");
			}
		}

		/// <summary>
		///     サムネイルコレクションを取得、設定します
		/// </summary>
		public ObservableCollection<Thumbnail> ThumbnailCollection { get; private set; }

		/// <summary>
		///     XPSファイルの選択状態を取得、設定します
		/// </summary>
		public bool IsSelected
		{
			get
			{
				return isSelected;
			}

			set
			{
				isSelected = value;
				NotifyPropertyChanged("IsSelected");
			}
		}

		/// <summary>
		///     XPSファイルのフォーカス状態を取得、設定します
		/// </summary>
		public bool IsFocused
		{
			get
			{
				return isFocused;
			}

			set
			{
				isFocused = value;
				NotifyPropertyChanged("IsFocused");
			}
		}

		/// <summary>
		///     XPSファイル名を取得、設定します
		/// </summary>
		public string XpsFileName
		{
			get
			{
				return xpsFileName;
			}

			set
			{
				xpsFileName = value;
				NotifyPropertyChanged("XpsFileName");
			}
		}

        /// <summary>
		///     アプリケーションが指定した横幅を取得、設定します
		/// </summary>
		public int SpecifiedRollWidth { get; set; }

        /// <summary>
		///     アプリケーションの情報取得
		/// </summary>
		public string ApplicationIdentifier { get; set; }

        /// <summary>
		///     EXCEL印刷設定グリッドラインの設定情報を取得、設定します
		/// </summary>
		public bool ExcelPrintGridlinesEnable { get; set; }

        /// <summary>
		///     XPSファイルへの排他制御
		/// </summary>
		public SemaphoreSlim Semaphore {
            get {
                // Created on first read with one slot, so only one holder at a time; every wait on
                // it has to be paired with Release.
                if (semaphore == null) {
                    var created = new SemaphoreSlim(1, 1);
                    if (Interlocked.CompareExchange(ref semaphore, created, null) != null) {
                        created.Dispose();
                    }
                }

                return semaphore;
            }
        }

		protected override void Dispose(bool disposing)
		{
			if (Disposed)
			{
				return;
			}

			if (disposing)
			{
				// Dispose managed resources
				CollectionUtil.ForEach(ThumbnailCollection, t => t.Dispose());
				XpsFilePath = null;

                // Disposed only if Semaphore was read at least once; otherwise the field is still
                // null.
                semaphore?.Dispose();
            }

			base.Dispose(disposing);
		}
	}
}
