/*
 * Bindable page-thumbnail item holding an image file name, its bitmap and a check-mark state. A
 * copy made with the copy constructor follows its source once: when the source raises ImageSource,
 * the copy takes the source's file name and image and stops listening.
 */
using System.Windows.Media.Imaging;
using Elp.Common;
using Elp.Util;

namespace Elp.Config
{
	public class Thumbnail : BindableBase
	{
		private string imageFileName;
		private BitmapSource imageSource;
		private bool isChecked;

		/// <summary>
		///     構築
		/// </summary>
		/// <param name="imageFileName">画像ファイル名</param>
		/// <param name="imageSource">画像ソース</param>
		/// <param name="isChecked">Checkedアイコン表示状態</param>
		public Thumbnail(string imageFileName, BitmapSource imageSource, bool isChecked = false)
		{
			this.imageFileName = imageFileName;
			this.imageSource = imageSource;
			this.isChecked = isChecked;
		}

		/// <summary>
		///     コピーコンストラクタ
		/// </summary>
		/// <param name="source">Constructorのコピー元</param>
		public Thumbnail(Thumbnail source)
		{
			imageFileName = source.ImageFileName;
			imageSource = source.ImageSource;
			isChecked = source.IsChecked;
			// Until the source's ImageSource changes, the source's event holds a reference to this
			// copy; changes to other source properties are not copied.
			source.PropertyChanged += OnSourceUpdated;
		}

		/// <summary>
		///     画像ファイル名を取得、設定します
		/// </summary>
		public string ImageFileName
		{
			get
			{
				return imageFileName;
			}
			set
			{
				imageFileName = value;
				NotifyPropertyChanged("ImageFileName");
			}
		}

		/// <summary>
		///     画像ソースを取得、設定します
		/// </summary>
		public BitmapSource ImageSource
		{
			get
			{
				return imageSource;
			}
			set
			{
				imageSource = value;
				NotifyPropertyChanged("ImageSource");
			}
		}

		/// <summary>
		///     Checkアイコン表示状態を取得、設定します
		/// </summary>
		public bool IsChecked
		{
			get
			{
				return isChecked;
			}
			set
			{
				isChecked = value;
				NotifyPropertyChanged("IsChecked");
			}
		}

		/// <summary>
		/// オブジェクト解放処理
		/// </summary>
		/// <param name="disposing">If is true, dispose resource elements</param>
		protected override void Dispose(bool disposing)
		{
			if (Disposed)
			{
				return;
			}

			// Clearing through the setters raises change notifications, so bound views drop the
			// image before base disposal runs.
			if (disposing)
			{
				// Dispose managed resources
				ImageSource = null;
				ImageFileName = null;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		///     元インスタンスの更新通知イベントハンドラ
		/// </summary>
		/// <param name="sender">元インスタンス</param>
		/// <param name="e">イベント引数</param>
		private void OnSourceUpdated(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			var propertyName = e.PropertyName;
			// Only an ImageSource notification triggers the update, and the handler unsubscribes
			// itself, so later source changes are ignored.
			if (propertyName == "ImageSource")
			{
				if (sender is Thumbnail)
				{
					var source = (Thumbnail)sender;
					ImageFileName = source.ImageFileName;
					ImageSource = source.ImageSource;
					source.PropertyChanged -= OnSourceUpdated;
				}
			}
		}
	}
}
