/*
 * A bindable record for one cell of a row-and-column layout, holding its position, size, margin
 * and border thickness. Row and Column are fixed at construction. The other values can be set
 * later, and each set raises PropertyChanged with that property's name, even when the value does
 * not change.
 */
using System.Windows;

namespace Elp.Pages
{
	/// <summary>
	/// ページ団子情報を管理するクラス
	/// </summary>
	public class PageSegment : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// ページ団子情報クラスのインスタンスを生成します。
		/// </summary>
		/// <param name="row">行番号を設定・取得します。</param>
		/// <param name="column">列番号を設定・取得します。</param>
		/// <param name="left">左位置を設定・取得します。</param>
		/// <param name="top">上位置を設定・取得します。</param>
		/// <param name="width">横幅を設定・取得します。</param>
		/// <param name="height">高さを設定・取得します。</param>
		/// <param name="margin">余白を設定・取得します。</param>
		/// <param name="thickness">枠線幅を設定・取得します。</param>
		public PageSegment(int row, int column, double left, double top, double width, double height, Thickness margin, Thickness thickness)
		{
			// The values go through the setters, but no handler can be attached yet, so no
			// PropertyChanged is raised here.
			this.Row = row;
			this.Column = column;
			this.Left = left;
			this.Top = top;
			this.Width = width;
			this.Height = height;
			this.Margin = margin;
			this.Thickness = thickness;
		}

		/// <summary>
		/// 団子情報クラスのインスタンスを生成します。
		/// </summary>
		/// <param name="pageSegment">元になる団子情報</param>
		public PageSegment(PageSegment pageSegment)
		{
			// Needs a non-null source. Thickness is a struct, so the copy holds its own margin and
			// border values, and the source's PropertyChanged subscribers are not carried over.
			this.Row = pageSegment.Row;
			this.Column = pageSegment.Column;
			this.Left = pageSegment.Left;
			this.Top = pageSegment.Top;
			this.Width = pageSegment.Width;
			this.Height = pageSegment.Height;
			this.Margin = pageSegment.Margin;
			this.Thickness = pageSegment.Thickness;
		}


		/// <summary>
		/// プロパティが変更されたときに発生する通知
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;


		/// <summary>
		/// 行番号を取得します。
		/// </summary>
		public int Row { get; private set; }

		/// <summary>
		/// 列番号を取得します。
		/// </summary>
		public int Column { get; private set; }

		/// <summary>
		/// Left, Top, Width and Height are plain doubles with no range check, so negative positions
		/// and sizes are accepted.
		/// </summary>
		private double left;
		/// <summary>
		/// 左位置を取得または設定します。
		/// </summary>
		public double Left
		{
			get => this.left;
			set
			{
				this.left = value;
				// Raised on every assignment, with no comparison against the old value.
				this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(this.Left)));
			}
		}

		private double top;
		/// <summary>
		/// 上位置を取得または設定します。
		/// </summary>
		public double Top
		{
			get => this.top;
			set
			{
				this.top = value;
				this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(this.Top)));
			}
		}

		private double width;
		/// <summary>
		/// 横幅を取得または設定します。
		/// </summary>
		public double Width
		{
			get => this.width;
			set
			{
				this.width = value;
				this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(this.Width)));
			}
		}

		private double height;
		/// <summary>
		/// 高さを取得または設定します。
		/// </summary>
		public double Height
		{
			get => this.height;
			set
			{
				this.height = value;
				this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(this.Height)));
			}
		}

		private Thickness margin;
		/// <summary>
		/// 余白を取得または設定します。
		/// </summary>
		public Thickness Margin
		{
			get => this.margin;
			set
			{
				// Thickness is a value type, so changing one side means assigning a whole new
				// Thickness, which then raises PropertyChanged.
				this.margin = value;
				this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(this.Margin)));
			}
		}

		private Thickness thickness;
		/// <summary>
		/// 枠線幅を取得または設定します。
		/// </summary>
		public Thickness Thickness
		{
			get => this.thickness;
			set
			{
				this.thickness = value;
				this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(this.Thickness)));
			}
		}
	}
}
