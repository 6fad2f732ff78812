/*
 * Abstract base for elements placed on a page. It holds the four corner points, the clip corners
 * with their matching trim rectangle, the frame, transforms, z-order and ordering numbers, and
 * reports each change through NotifyPropertyChanged. Left and Top are read from the LEFT_TOP_INDEX
 * corner of Points. Setting Left, Top, OrgWidth, OrgHeight or OrgPageNum rebuilds all four corners
 * as an upright rectangle through CreatePoints. Clip and TrimRect keep each other in sync.
 */
using Elp.Common;
using Elp.Defines;
using Elp.Pages.Interfaces;
using Elp.Util;
using System;
using System.Windows;
using System.Windows.Media;

namespace Elp.Pages
{
	/// <summary>
	/// ロジックレイヤーで扱う共通クラスです。
	/// </summary>
	public abstract class PageElement : BindableBase, IOperationInfo
	{
		private Point[] clip;
		private Transform matrix;
		private double orgHeight;
		private int orgPageNum;
		private double orgWidth;
		private Point[] points;
		private Rect trimRect;
		private FrameBorder frameBorder;
		private Transform renderTransform;
		private Rect frameRect;
		private int zOrderIndex;

		/// <summary>
		/// ページ情報クラスのインスタンスを生成します。
		/// </summary>
		public PageElement()
		{
			// clip can never become null afterwards, since the Clip setter ignores null; Points
			// can become null only through its own setter.
			this.points = new Point[4];
			this.clip = new Point[4];
		}


		/// <summary>
		/// ページ情報クラスのインスタンスを生成します。
		/// </summary>
		/// <param name="pageElement">ページ情報</param>
		public PageElement(PageElement pageElement)
			: this()
		{
			if (pageElement is null)
			{
				System.Diagnostics.Debug.Assert(false, "値がNULLです。");
				return;
			}

			// 値
			if (!(pageElement.Matrix is null))
			{
				// Clone gives the copy its own Transform, so later changes to the source's
				// transform do not reach it.
				this.matrix = pageElement.Matrix.Clone();
			}

			if (!(pageElement.Points is null))
			{
				// Fields are written directly, so no notifications are raised and Points is not
				// rebuilt from the copied size. CopyTo requires each source array to hold at most
				// four points.
				pageElement.Points.CopyTo(this.points, 0);
			}

			pageElement.Clip.CopyTo(this.clip, 0);
			this.trimRect = new Rect(pageElement.TrimRect.TopLeft, pageElement.TrimRect.BottomRight);
			this.orgHeight = pageElement.OrgHeight;
			this.orgPageNum = pageElement.OrgPageNum;
			this.orgWidth = pageElement.OrgWidth;
			// FrameBorder starts at CobNo rather than taking the source's value. ObjectNum,
			// RenderTransform, ZOrderIndex and ViewScaleRate keep their defaults.
			this.frameBorder = Defines.FrameBorder.CobNo;
			this.frameRect = pageElement.FrameRect;
		}


		/// <summary>
		/// クリッピング幅を取得または設定します。
		/// </summary>
		public Point[] Clip
		{
			get => this.clip;
			set
			{
				if (!(value is null))
				{
					this.clip = value;
					//	TrimRect プロパティを同期する
					this.TrimRect = new Rect(this.clip[Defines.PointDefine.LEFT_TOP_INDEX], this.clip[Defines.PointDefine.RIGHT_BOTTOM_INDEX]);
					this.NotifyPropertyChanged(nameof(this.Clip));
				}
			}
		}


		/// <summary>
		/// 基点（四辺形。TransformGroup で構成される）を取得または設定します。
		/// </summary>
		public virtual Transform Matrix
		{
			get => this.matrix;
			set
			{
				this.matrix = value;
				this.NotifyPropertyChanged(nameof(this.Matrix));
			}
		}


		/// <summary>
		/// 元ページ高さを取得または設定します。
		/// </summary>
		public double OrgHeight
		{
			get => this.orgHeight;
			set
			{
				this.orgHeight = value;
				this.NotifyPropertyChanged(nameof(this.OrgHeight));

				//　Left TOp のプロパティは、Points を、そのまま返す。明示的に Points に代入すること。
				this.Points = this.CreatePoints(this.Left, this.Top, this.OrgWidth, this.OrgHeight);
			}
		}

		/// <summary>
		/// 元ページ番号を取得または設定します。
		/// </summary>
		public int OrgPageNum
		{
			get => this.orgPageNum;
			set
			{
				this.orgPageNum = value;
				this.NotifyPropertyChanged(nameof(this.OrgPageNum));

				//　Left TOp のプロパティは、Points を、そのまま返す。明示的に Points に代入すること。
				this.Points = this.CreatePoints(this.Left, this.Top);
			}
		}


		/// <summary>
		/// LogicalPageとして取得します（LogicalPageでなければnull）。
		/// </summary>
		public LogicalPage AsLogicalPage => this as LogicalPage;


		/// <summary>
		/// 元ページ幅を取得または設定します。
		/// </summary>
		public double OrgWidth
		{
			get => this.orgWidth;
			set
			{
				this.orgWidth = value;
				this.NotifyPropertyChanged(nameof(this.OrgWidth));

				//　Left TOp のプロパティは、Points を、そのまま返す。明示的に Points に代入すること。
				this.Points = this.CreatePoints(this.Left, this.Top);
			}
		}


		/// <summary>
		/// 配置座標を取得または設定します。
		/// </summary>
		public Point[] Points
		{
			get => this.points;
			set
			{
				this.points = value;
				this.NotifyPropertyChanged(nameof(this.Points));
				this.NotifyPropertyChanged(nameof(this.Left));
				this.NotifyPropertyChanged(nameof(this.Top));
			}
		}


		/// <summary>
		/// 左端（X座標）を取得または設定します。
		/// </summary>
		public double Left
		{
			get => this.Points[PointDefine.LEFT_TOP_INDEX].X;
			// Moves the element by rebuilding all four corners at OrgWidth by OrgHeight. Left, Top
			// and every setter that reads them need Points to be non-null.
			set => this.Points = this.CreatePoints(value, this.Top);
		}


		/// <summary>
		/// 上端（Y座標）を取得または設定します。
		/// </summary>
		public double Top
		{
			get => this.Points[PointDefine.LEFT_TOP_INDEX].Y;
			set => this.Points = this.CreatePoints(this.Left, value);
		}


		/// <summary>
		/// クリッピング情報
		/// </summary>
		public virtual Rect TrimRect
		{
			get => this.trimRect;
			set
			{
				// Clip is rewritten only when an edge differs by more than 0.00001. This tolerance
				// ends the round trip from Clip to TrimRect and back, because the second pass
				// finds the edges equal.
				if (!this.Clip[PointDefine.LEFT_TOP_INDEX].X.SafeEquals(value.Left, 0.00001)
					|| !this.Clip[PointDefine.LEFT_TOP_INDEX].Y.SafeEquals(value.Top, 0.00001)
					|| !this.Clip[PointDefine.RIGHT_BOTTOM_INDEX].X.SafeEquals(value.Right, 0.00001)
					|| !this.Clip[PointDefine.RIGHT_BOTTOM_INDEX].Y.SafeEquals(value.Bottom, 0.00001)
					)
				{
					//	プロパティがそのままの値を返すので、明示的に Clip プロパティを同期させる
					this.Clip = new Point[] { value.TopLeft, value.TopRight, value.BottomRight, value.BottomLeft };
				}
				this.trimRect = value;
				this.NotifyPropertyChanged(nameof(this.TrimRect));
			}
		}


		/// <summary>
		/// 枠線
		/// </summary>
		public FrameBorder FrameBorder
		{
			get => this.frameBorder;
			set
			{
				this.frameBorder = value;
				this.NotifyPropertyChanged(nameof(this.FrameBorder));
			}
		}


		/// <summary>
		/// 枠線範囲
		/// </summary>
		public Rect FrameRect
		{
			get => this.frameRect;
			set
			{
				this.frameRect = value;
				this.NotifyPropertyChanged(nameof(this.FrameRect));
			}
		}


		/// <summary>
		/// 出力順を取得または設定します。
		/// ・コレクションソートした後でも、最初の状態を記録して、生成するために使用される。
		/// ・画像全て削除しても、ページを新規作成すると、ページ NO はリセットされる
		/// </summary>
		public int ObjectNum { get; set; }

		/// <summary>
		/// 出力順を取得または設定します。
		/// ・画像全て削除しても、ページを新規作成すると、ページ NO はリセットされる
		/// </summary>
		public int BeforeObjectNum { get; set; }

		/// <summary>
		/// 出力順を取得または設定します。
		/// ・コレクションソートした後は、変わる。
		/// ・画像全て削除しても、ページを新規作成すると、ページ NO はリセットされる
		/// </summary>
		public int AfterObjectNum { get; set; }

		/// <summary>
		/// 3Dのページオブジェクトの位置調整を取得または設定します。
		/// </summary>
		public Transform RenderTransform
		{
			get => this.renderTransform;
			set
			{
				this.renderTransform = value;
				this.NotifyPropertyChanged(nameof(this.RenderTransform));
			}
		}

		/// <summary>
		/// 画面の拡大率を取得または設定します。
		/// </summary>
		public virtual double ViewScaleRate { get; set; }

		/// <summary>
		/// 重なり順（手前にくるか）を取得または設定します。
		/// </summary>
		public int ZOrderIndex
		{
			get => this.zOrderIndex;
			set
			{
				this.zOrderIndex = value;
				this.NotifyPropertyChanged(nameof(this.ZOrderIndex));
			}
		}


		//	抽象メソッド
		public abstract void LoadContent(bool useThumbnail = false, bool refresh = false, double viewScaleRate = 0);
		public abstract void UnloadContent();


		/// <summary>
		/// 指定位置からページの配置四隅を生成します。
		/// 回転後は、位置関係が変わるかもしれません。
		/// </summary>
		/// <param name="left">左横幅</param>
		/// <param name="top">上縦幅</param>
		/// <returns>配置四隅</returns>
		protected virtual Point[] CreatePoints(double left, double top)
		{
			// This overload is virtual so a subclass can supply another size; the Left, Top,
			// OrgWidth and OrgPageNum setters go through it.
			return this.CreatePoints(left, top, this.OrgWidth, this.OrgHeight);
		}

		/// <summary>
		/// 指定位置からページの配置四隅を生成します。
		/// 回転後は、位置関係が変わるかもしれません。
		/// </summary>
		/// <param name="left">左横幅</param>
		/// <param name="top">上縦幅</param>
		/// <param name="width">横幅</param>
		/// <param name="height">高さ</param>
		/// <returns>配置四隅</returns>
		protected Point[] CreatePoints(double left, double top, double width, double height)
		{
			// A new array is built on each call, so a Points array handed out earlier stays
			// unchanged. A negative width or height gives a right edge smaller than the left edge,
			// and the corners are not reordered.
			var right = left + width;
			var bottom = top + height;
			var points = new Point[4];
			points[PointDefine.LEFT_TOP_INDEX] = new Point(left, top);
			points[PointDefine.RIGHT_TOP_INDEX] = new Point(right, top);
			points[PointDefine.RIGHT_BOTTOM_INDEX] = new Point(right, bottom);
			points[PointDefine.LEFT_BOTTOM_INDEX] = new Point(left, bottom);
			return points;
		}
	}
}
