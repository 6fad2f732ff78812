/*
 * Holds one image placed on a layout page together with its geometry (a composed transform, trim
 * rectangle, rotation, scale and optional gaps) and the bitmaps that draw it. Rotation and scale
 * changes are folded into the shared Matrix by CalcNewMatrix, while the *WithGaps properties
 * derive enlarged sizes and offsets from gapCount and gapLength. LoadContent picks a thumbnail or
 * full-size bitmap for the current zoom, decoding from ImageData or the file, and OnIsColorChanged
 * wraps or unwraps a grayscale conversion. Copies made before their source is updated subscribe to
 * its Updated event, so when InvokeUpdated fires they adopt the replacement bitmaps and pass the
 * event on. GetRestoreInfo and the RestoreInfo constructor write and read the same keys.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Elp.Config;
using Elp.Defines;
using Elp.Util;

namespace Elp.Pages
{
	/// <summary>
	/// Implements IRestorable through GetRestoreInfo, which pairs with the RestoreInfo constructor
	/// below.
	/// </summary>
	public class ImageInfo : PageElement, IRestorable
	{
		#region イベント ハンドラ
		/// <summary>
		/// Raised at most once per instance by InvokeUpdated, after which all handlers are removed;
		/// copies subscribe OnUpdated here to follow this image's replacement.
		/// </summary>
		public event EventHandler<ImageInfoEventArgs> Updated;
		#endregion

		#region フィールド
		/// <summary>
		/// Once true, InvokeUpdated and OnUpdated return immediately, and LoadContent decodes from
		/// ImageData instead of loading the placeholder URI.
		/// </summary>
		bool isUpdated = false;
		string srcXpsFilePath;
		string imageFilePath;
		BitmapSource thumbnailBmpSource = null;
		BitmapSource bitmapSource = null;
		/// <summary>
		/// Encoded image bytes, filled by CreateBitmapSource from ImageFilePath on first need and
		/// reused for later decodes, including the return to colour in OnIsColorChanged; copies
		/// share the same array.
		/// </summary>
		byte[] imageData = null;
		/// <summary>
		/// Current scale; CalcNewMatrix divides by the previous value, so the constructor starts it
		/// at 1.0.
		/// </summary>
		double scaleRate;
		int rotateAngle = 0;
		double width = 0.0;
		double height = 0.0;
		double pixelWidth = 0.0;
		double pixelHeight = 0.0;
		bool isColor;
		/// <summary>
		/// Blank border area; SetIsDriverMarginInculudedCutMargin compares its edges against
		/// printer margins.
		/// </summary>
		Rect excludeBlankRect;
		double imageOrgHeight = 0.0;
		double imageOrgWidth = 0.0;

		/// <summary>
		/// Zoom of the view, used by LoadContent to decide whether the thumbnail is large enough; a
		/// LoadContent argument of 0.0 falls back to this.
		/// </summary>
		double viewScaleRate = 0.0;

		double canvasLeft = 0.0;
		double canvasTop = 0.0;
		/// <summary>
		/// Negated trim shifts written by SetCanvasLeftTop.
		/// </summary>
		double canvasDiffWidth = 0.0;
		double canvasDiffHeight = 0.0;
		bool isPart = false;
		bool isTemp = false;
		/// <summary>
		/// gapCount gaps of gapLength each, in unscaled units, widen the *WithGaps sizes; both stay
		/// zero unless set through GapCount and GapLength or restored.
		/// </summary>
		int gapCount = 0;
		double gapLength = 0.0;
		#endregion

		/// <summary>
		/// Gap positions, read back by index through GetGapPoint and saved under the "gapPoints"
		/// key.
		/// </summary>
		ObservableCollection<Point> gapPoints = new ObservableCollection<Point>();


		#region コンストラクタ
		/// <summary>
		/// Fresh instance with unit scale, colour mode, zero margins, unit resolution and an
		/// identity MatrixTransform, so CalcNewMatrix has a matrix to compose onto.
		/// </summary>
		public ImageInfo() : base()
		{
			scaleRate = 1.0;
			isColor = true;
			MarginThickness = new Thickness();
			Resolution = new DirectionValue<double>(1.0, 1.0);
			base.Matrix = new MatrixTransform();
		}

		//
		//[概要] 複製
		//[引数] imageInfo	src
		//[戻値] void
		public ImageInfo(ImageInfo imageInfo) : base(imageInfo)
		{
			// Copy constructor. A null source leaves only what the base copy produced. Bitmaps are
			// cloned, but ImageData keeps the same array reference. Fields are set directly, so
			// the ScaleRate and RotateAngle setters, which would compose a further scale or
			// rotation into Matrix, are bypassed.
			if (imageInfo == null)
			{
				return;
			}
			if (imageInfo.ImageData != null)
			{
				ImageData = imageInfo.ImageData;
			}
			if (imageInfo.ThumbnailBmpSource != null)
			{
				ThumbnailBmpSource = imageInfo.ThumbnailBmpSource.Clone();
			}
			if (imageInfo.BitmapSource != null)
			{
				bitmapSource = imageInfo.BitmapSource.Clone();
			}
			if (base.Matrix == null)
			{
				base.Matrix = new MatrixTransform();
			}
            excludeBlankRect = new Rect(imageInfo.ExcludeBlankRect.TopLeft, imageInfo.ExcludeBlankRect.BottomRight);
			this.DefaultTrimRect = imageInfo.DefaultTrimRect;
			this.height = imageInfo.Height;
			this.isColor = imageInfo.IsColor;
			this.imageFilePath = imageInfo.ImageFilePath;
			this.rotateAngle = imageInfo.RotateAngle;
			this.scaleRate = imageInfo.ScaleRate;
			this.viewScaleRate = imageInfo.ViewScaleRate;
			this.srcXpsFilePath = imageInfo.SrcXpsFilePath;
			this.width = imageInfo.Width;
			this.pixelHeight = imageInfo.PixelHeight;
			this.pixelWidth = imageInfo.PixelWidth;
			this.ImageOrgHeight = imageInfo.ImageOrgHeight;
			this.ImageOrgWidth = imageInfo.ImageOrgWidth;
			this.ThumbnailHeight = imageInfo.ThumbnailHeight;
			this.ThumbnailWidth = imageInfo.ThumbnailWidth;
			this.PngFilePath = imageInfo.PngFilePath;
			this.IsUpdated = imageInfo.IsUpdated;
			this.Resolution = imageInfo.Resolution;
			this.MarginThickness = imageInfo.MarginThickness;
			IsCutDriverMargin = imageInfo.IsCutDriverMargin;

			// While the source still waits for its real image, this copy subscribes, so OnUpdated
			// later swaps in the source's bitmaps and path; if the source has already finished,
			// the copy has them now.
			if (!imageInfo.IsUpdated)
			{
				imageInfo.Updated += OnUpdated;
			}
			// Runs after ScaleRate and RotateAngle are copied, because the canvas offsets depend
			// on both plus TrimRect.
			SetCanvasLeftTop();
		}

		//<summary>
		// XPSDataRestore から呼ばれるコンストラクタ
		//</summary>
		public ImageInfo(RestoreInfo info) : this()
		{
			// Uses the same key names GetRestoreInfo writes. Matrix is read first, and scaleRate
			// and rotateAngle go straight into fields, since the property setters would compose a
			// second scale or rotation into the restored matrix. Saved paths are bare file names
			// and are rejoined onto PROGRAM_DATA_DIRECTORY.
			base.Matrix = info.GetValue<Transform>("Matrix");
			this.TrimRect = info.GetValue<Rect>("TrimRect");
			gapCount = info.GetValue<int>("GapCount");
			gapLength = info.GetValue<double>("GapLength");

			srcXpsFilePath = Path.Combine(DirectoryDefine.PROGRAM_DATA_DIRECTORY, info.GetValue<string>("SrcXpsFilePath"));
			this.imageFilePath = Path.Combine(DirectoryDefine.PROGRAM_DATA_DIRECTORY, info.GetValue<string>("ImageFilePath"));
			this.PngFilePath = Path.Combine(DirectoryDefine.PROGRAM_DATA_DIRECTORY, info.GetValue<string>("PngFilePath"));
			this.scaleRate = info.GetValue<double>("ScaleRate");
			this.rotateAngle = info.GetValue<int>("RotateAngle");
			this.width = info.GetValue<double>("Width");
			this.height = info.GetValue<double>("Height");
			this.pixelWidth = info.GetValue<double>("PixelWidth");
			this.pixelHeight = info.GetValue<double>("PixelHeight");
			this.isColor = info.GetValue<bool>("IsColor");
			this.excludeBlankRect = info.GetValue<Rect>("ExcludeBlankRect");
			this.MarginThickness = info.GetValue<Thickness>("MarginThickness");
			this.Resolution = info.GetValue<DirectionValue<double>>("Resolution");
			this.IsCutDriverMargin = info.GetValue<bool>("IsCutDriverMargin");
			this.imageOrgHeight = info.GetValue<double>("ImageOrgHeight");
			this.imageOrgWidth = info.GetValue<double>("ImageOrgWidth");
			this.ThumbnailWidth = info.GetValue<double>("ThumbnailWidth");
			this.ThumbnailHeight = info.GetValue<double>("ThumbnailHeight");
			this.DefaultTrimRect = info.GetValue<Rect>("DefaultTrimRect");
			this.viewScaleRate = info.GetValue<double>("ViewScaleRate");
			this.canvasLeft = info.GetValue<double>("CanvasLeft");
			this.canvasTop = info.GetValue<double>("CanvasTop");
			this.canvasDiffWidth = info.GetValue<double>("CanvasDiffWidth");
			this.canvasDiffHeight = info.GetValue<double>("CanvasDiffHeight");
			this.Clip = info.GetValue<Point[]>("Clip");
			this.OrgHeight = info.GetValue<double>("OrgHeight");
			this.OrgPageNum = info.GetValue<int>("OrgPageNum");
			this.OrgWidth = info.GetValue<double>("OrgWidth");
			this.Points = info.GetValue<Point[]>("Points");
			this.FrameBorder = info.GetValue<FrameBorder>("FrameBorder");
			this.FrameRect = info.GetValue<Rect>("FrameRect");
			this.ObjectNum = info.GetValue<int>("ObjectNum");
			this.RenderTransform = info.GetValue<Transform>("RenderTransform");
			this.ZOrderIndex = info.GetValue<int>("ZOrderIndex");
			// Null when nothing was saved under the key; gapPoints then stays empty.
			Point[] points = info.GetValue<Point[]>("gapPoints");
			if (points != null)
			{
				foreach (Point p in points)
				{
					gapPoints.Add(p);
				}
			}
		}
		#endregion

		#region 静的メソッド

		//
		//[概要] サイズ情報のみの空のインスタンスを生成
		//[引数] imageInfo	src
		//[戻値] void
		public static ImageInfo CreateSizeInstatnce(ImageInfo srcImageInfo)
		{
			// Builds a bitmap-free instance carrying only size, scale, rotation, trim and margin
			// data; a null source gives a default instance. IsUpdated is set true, so OnUpdated
			// and InvokeUpdated return at once and it never follows a replacement image.
			ImageInfo dstImageInfo = new ImageInfo();
			if (srcImageInfo == null)
			{
				return dstImageInfo;
			}
            dstImageInfo.excludeBlankRect = new Rect(srcImageInfo.ExcludeBlankRect.TopLeft, srcImageInfo.ExcludeBlankRect.BottomRight);
			dstImageInfo.DefaultTrimRect = srcImageInfo.DefaultTrimRect;
			dstImageInfo.height = srcImageInfo.Height;
			dstImageInfo.rotateAngle = srcImageInfo.RotateAngle;
			dstImageInfo.scaleRate = srcImageInfo.ScaleRate;
			dstImageInfo.viewScaleRate = srcImageInfo.ViewScaleRate;
			dstImageInfo.width = srcImageInfo.Width;
			dstImageInfo.pixelHeight = srcImageInfo.PixelHeight;
			dstImageInfo.pixelWidth = srcImageInfo.PixelWidth;
			dstImageInfo.IsUpdated = true;
			dstImageInfo.Resolution = srcImageInfo.Resolution;
			dstImageInfo.MarginThickness = srcImageInfo.MarginThickness;
			dstImageInfo.IsCutDriverMargin = srcImageInfo.IsCutDriverMargin;
			dstImageInfo.SetCanvasLeftTop();
			return dstImageInfo;
		}
		#endregion

		#region プロパティ
		/// <summary>
		/// Setting also notifies MatrixWithGaps, which is derived from this value.
		/// </summary>
		public override Transform Matrix
		{
			get { return base.Matrix; }
			set
			{
				base.Matrix = value;
				NotifyPropertyChanged("MatrixWithGaps");
			}
		}
		/// <summary>
		/// Returns Matrix unchanged when there are no gaps or at -270, 0 or 90 degrees. At any
		/// other angle it pushes the image down by all gaps at the current scale. Example: gapCount
		/// 2, gapLength 10 and scaleRate 0.5 move OffsetY by 10. The cast requires Matrix to be a
		/// MatrixTransform.
		/// </summary>
		public Transform MatrixWithGaps
		{
			get
			{
				if (gapCount == 0)
				{
					return Matrix;
				}

				int angle = RotateAngle;
				if (angle == -270 || angle == 0 || angle == 90)
				{
					return Matrix;
				}
				else
				{
					Matrix imageMatrix = ((MatrixTransform)Matrix).Matrix;
					imageMatrix.OffsetY += gapLength * scaleRate * gapCount;
					return new MatrixTransform(imageMatrix);
				}
			}
		}

		public override Rect TrimRect
		{
			get { return base.TrimRect; }
			set
			{
				base.TrimRect = value;
				NotifyPropertyChanged("TrimRectWithGaps");
			}
		}
		/// <summary>
		/// Enlarges the trim by the unscaled total gap length: along the height at 0 or ±180
		/// degrees, along the width otherwise. Example: 3 gaps of 5 on a 90-degree image add 15 to
		/// Width.
		/// </summary>
		public Rect TrimRectWithGaps
		{
			get
			{
				Rect rect = base.TrimRect;
				int rotateAngle = Math.Abs(this.RotateAngle);
				if (rotateAngle == 0 || rotateAngle == 180)
				{
					rect.Height += gapCount * gapLength;
				}
				else
				{
					rect.Width += gapCount * gapLength;
				}
				return rect;
			}
		}

		/// <summary>
		/// Same corners as Points, but with the gap-inclusive height.
		/// </summary>
		public Point[] PointsWithGaps
		{
			get
			{
				return CreatePoints(Left, Top, Width, HeightWithGaps);
			}
		}

		public bool IsPart
		{
			get { return isPart; }
			set { isPart = value; }
		}
		public bool IsTemp
		{
			get { return isTemp; }
			set { isTemp = value; }
		}
		public int GapCount
		{
			get { return gapCount; }
			set { gapCount = value; }
		}
		public double GapLength
		{
			get { return gapLength; }
			set { gapLength = value; }
		}


		//
		//[概要] 更新済みかどうか
		//
		public bool IsUpdated
		{
			get { return isUpdated; }
			private set { isUpdated = value; }
		}

		//
		//[概要] 元Xpsファイルのフルパス
		//
		public string SrcXpsFilePath
		{
			get { return srcXpsFilePath; }
			set
			{
				srcXpsFilePath = value;
				NotifyPropertyChanged("SrcXpsFilePath");
			}
		}


		//
		//[概要] 画像ファイルのフルパス
		//
		public string ImageFilePath
		{
			get { return imageFilePath; }
			set
			{
				// Only a real change notifies; BitmapSource is announced as well because the image
				// shown depends on the path.
				if (imageFilePath != value)
				{
					imageFilePath = value;
					NotifyPropertyChanged("ImageFilePath");
					NotifyPropertyChanged("BitmapSource");
				}
			}
		}

		public string PngFilePath
		{
			get;
			set;
		}
		public BitmapSource ThumbnailBmpSource
		{
			get { return thumbnailBmpSource; }
			set { thumbnailBmpSource = value; }
		}

		//
		//[概要] BitmapSource
		//
		public BitmapSource BitmapSource
		{
			get { return bitmapSource; }
			set
			{
				bitmapSource = value;

				NotifyPropertyChanged("BitmapSource");
			}
		}

		//
		//[概要] ImageData
		//
		public byte[] ImageData
		{
			get { return imageData; }
			set
			{
				imageData = value;
			}
		}

		//
		//[概要] ScaleRate
		//
		public double ScaleRate
		{
			get { return scaleRate; }
			// CalcNewMatrix runs before the field changes, so it reads the old rate; going from
			// 1.0 to 0.5 scales the matrix by 0.5.
			set
			{
				CalcNewMatrix(this.ScaleRate, value);
				scaleRate = value;
				NotifyPropertyChanged("ScaleRate");
			}
		}

		//
		//[概要] RotateAngle
		//
		public int RotateAngle
		{
			get { return rotateAngle; }
			// Same ordering as ScaleRate: the matrix is rotated by new minus old, so going from 90
			// to 180 adds a 90-degree rotation.
			set
			{
				CalcNewMatrix(this.RotateAngle, value);
				rotateAngle = value;
				NotifyPropertyChanged("RotateAngle");
			}
		}

		//
		//[概要] 画像の横幅
		//
		public double Width
		{
			get { return width; }
			set
			{
				width = value;

				NotifyPropertyChanged("Width");

				// Keeps Points in step with the new size, while Left and Top stay where they are.
				SetPoints();
			}
		}

		//
		//[概要] 画像の高さ幅
		//
		public double Height
		{
			get { return height; }
			set
			{
				height = value;

				NotifyPropertyChanged("Height");
				NotifyPropertyChanged("HeightWithGaps");

				SetPoints();
			}
		}

		//<summary>
		// HeightWithGapsを利用する場合、
		// Heightではなく、この値を利用すること
		//</summary>
		public double HeightWithGaps
		{
			// Adds the scaled gap total, and the setter subtracts it back so height stays
			// gap-free. Example: with gapCount 2, gapLength 10 and ScaleRate 0.5, setting 120
			// stores a height of 110.
			get
			{
				double gapHeight = gapCount * (gapLength * (this.ScaleRate));
				return height + gapHeight;
			}
			set
			{
				double gapHeight = gapCount * (gapLength * (this.ScaleRate));
				height = value - gapHeight;

				NotifyPropertyChanged("Height");
				NotifyPropertyChanged("HeightWithGaps");

				SetPoints();
			}
		}

		//
		//[概要] 画素の横幅
		//
		public double PixelWidth
		{
			get { return pixelWidth; }
			set
			{
				pixelWidth = value;
				NotifyPropertyChanged("PixelWidth");
			}
		}

		//
		//[概要] 画素の高さ幅
		//
		public double PixelHeight
		{
			get { return pixelHeight; }
			set
			{
				pixelHeight = value;
				NotifyPropertyChanged("PixelHeight");
			}
		}

		//
		//[概要] カラー/白黒
		//
		public bool IsColor
		{
			get { return isColor; }
			set
			{
				// Only a real change converts the bitmap, and the conversion runs before observers
				// hear that IsColor changed.
				if (isColor != value)
				{
					isColor = value;
					OnIsColorChanged();
					NotifyPropertyChanged("IsColor");
				}
			}
		}

		//
		//[概要] 画像の余白部分とみなす範囲
		//
		//[備考] 画像切り出しとは無関係 (アンドゥ/リドゥで保持)
		//
		public Rect ExcludeBlankRect
		{
			get { return excludeBlankRect; }
			set
			{
				excludeBlankRect = value;
				NotifyPropertyChanged("ExcludeBlankRect");
			}
		}

		//
		//[概要] マージン
		//
		//[備考] 画像切り出しとは無関係 (アンドゥ/リドゥで保持)
		//
		public Thickness MarginThickness
		{
			get;
			set;
		}

		//
		//[概要] 解像度
		//
		//[備考] 画像切り出しとは無関係 (アンドゥ/リドゥで保持)
		//
		public DirectionValue<double> Resolution
		{
			get;
			set;
        }
		/// <summary>
		/// Decided by SetIsDriverMarginInculudedCutMargin, then saved and restored with the rest of
		/// the state.
		/// </summary>
		public bool IsCutDriverMargin
		{
			get;
			set;
		}

		//
		//[概要] 画像の原寸サイズ
		//
		//[備考] 画像切り出しとは無関係 (アンドゥ/リドゥで保持)
		//
		public double ImageOrgHeight
		{
			get { return imageOrgHeight; }
			set
			{
				imageOrgHeight = value;
				NotifyPropertyChanged("ImageOrgHeight");
				NotifyPropertyChanged("ImageOrgHeightWithGaps");
			}
		}
		/// <summary>
		/// Adds the unscaled gap total only when the gaps run along the height, at 0 or ±180
		/// degrees.
		/// </summary>
		public double ImageOrgHeightWithGaps
		{
			get
			{
				double heightGap = 0;
				int angle = Math.Abs(this.RotateAngle);
				if (angle == 0 || angle == 180)
				{
					heightGap = gapCount * gapLength;
				}
				return imageOrgHeight + heightGap;
			}
		}
		//
		//[概要] 画像の原寸サイズ
		//
		//[備考] 画像切り出しとは無関係 (アンドゥ/リドゥで保持)
		//
		public double ImageOrgWidth
		{
			get { return imageOrgWidth; }
			set
			{
				imageOrgWidth = value;
				NotifyPropertyChanged("ImageOrgWidth");
				NotifyPropertyChanged("ImageOrgWidthWithGaps");
			}
		}
		/// <summary>
		/// Width counterpart: the gaps count only at ±90 or ±270 degrees.
		/// </summary>
		public double ImageOrgWidthWithGaps
		{
			get
			{
				double widthGap = 0;
				int angle = Math.Abs(this.RotateAngle);
				if (angle == 90 || angle == 270)
				{
					widthGap = gapCount * gapLength;
				}
				return imageOrgWidth + widthGap;
			}
		}

		//
		//[概要] サムネイルサイズ(横)
		//
		public double ThumbnailWidth
		{
			get;
			set;
		}

		//
		//[概要] サムネイルサイズ(縦)
		//
		public double ThumbnailHeight
		{
			get;
			set;
		}

		//
		//[概要] Width, Heightの初期サイズ
		//
		//[備考] ExcludeBlankRectによる余白カットでの上書きを防止するために設けているもの
		//		 (元の画像サイズを参照するための仕組み)
		//
		public Rect DefaultTrimRect
		{
			get;
			set;
		}

		/// <summary>
		/// Plain storage with no change notification.
		/// </summary>
		public override double ViewScaleRate
		{
			get
			{
				return viewScaleRate;
			}
			set
			{
				viewScaleRate = value;
			}
		}

		//
		//[概要] 表示 Left
		//
		public double CanvasLeft
		{
			get { return canvasLeft; }
			set
			{
				canvasLeft = value;
				NotifyPropertyChanged("CanvasLeft");
			}
		}

		//
		//[概要] 表示 Top
		//
		public double CanvasTop
		{
			get { return canvasTop; }
			set
			{
				canvasTop = value;
				NotifyPropertyChanged("CanvasTop");
			}
		}

		//
		//[概要] 表示 width
		//
		public double CanvasDiffWidth
		{
			get { return canvasDiffWidth; }
			set
			{
				canvasDiffWidth = value;
				NotifyPropertyChanged("CanvasDiffWidth");
			}
		}

		//
		//[概要] 表示 height
		//
		public double CanvasDiffHeight
		{
			get { return canvasDiffHeight; }
			set
			{
				canvasDiffHeight = value;
				NotifyPropertyChanged("CanvasDiffHeight");
			}
		}

		//
		//[概要] 拡大縮小が変更されたときに外部ダイアログの影響を受けるかどうか
		//[備考] 保存されない
		//
		public bool IsScalChangeByDialog
		{
			get;
			set;
		}
		#endregion

		#region メソッド
		//
		//[概要] ギャップ情報をリセット
		//[引数] int count	src
		//[引数] points	src
		//[引数] double length	src
		//[戻値] void
		public void SetGapsInfo(int count, ObservableCollection<Point> points, double length)
		{
			// Zeroes gapCount and gapLength and empties gapPoints. It then puts a clone of the
			// bitmap straight into the field and raises notifications for every gap-derived
			// property and BitmapSource, so bindings re-read them.
			gapCount = 0;
			gapLength = 0.0;
			gapPoints.Clear();
			if (bitmapSource != null)
			{
				bitmapSource = BitmapSource.Clone();
			}
			NotifyPropertyChanged("HeightWithGaps");
			NotifyPropertyChanged("ImageOrgHeightWithGaps");
			NotifyPropertyChanged("ImageOrgWidthWithGaps");
			NotifyPropertyChanged("TrimRectWithGaps");
			NotifyPropertyChanged("MatrixWithGaps");
			NotifyPropertyChanged("BitmapSource");
		}

		//
		//[概要] ギャップ座標を取得
		//[引数] int index	src
		//[戻値] Point
		public Point GetGapPoint(int index)
		{
			// The index is checked against gapCount; outside 0 to gapCount - 1, a default Point
			// (0,0) is returned.
			if (index < gapCount && index >= 0)
			{
				return gapPoints[index];
			}
			return new Point();
		}

		/// <summary>
		/// GetDraftSize
		/// </summary>
		/// <param name="srcXpsFilePath"></param>
		/// <param name="pageNum"></param>
		/// <returns></returns>
		public static Size GetDraftSize(string srcXpsFilePath, int pageNum)
		{
			// A null or empty path gives an empty Size. Page pageNum is read from row 1 + pageNum
			// of the dat file beside the XPS, in micrometres, and converted to pixels; page 2, for
			// example, reads row 3. Orientation 1 returns width by height. Any other orientation,
			// and any pageNum of 0 or less (which reads nothing from the file), returns them
			// swapped. int.Parse throws on non-numeric cells.
			if (string.IsNullOrEmpty(srcXpsFilePath))
			{
				return new Size();
			}
			string datFilePath = FilePathUtil.GetDatFilePath(srcXpsFilePath);
			int width = (pageNum <= 0) ? 0 : int.Parse(DatFileReadUtil.GetValueFromDat(datFilePath, 1 + pageNum, (int)DatFileReadUtil.DatValueNumberJobPageInfo.MILLI_WIDTH));
			int height = (pageNum <= 0) ? 0 : int.Parse(DatFileReadUtil.GetValueFromDat(datFilePath, 1 + pageNum, (int)DatFileReadUtil.DatValueNumberJobPageInfo.MILLI_HEIGHT));
			double newWidth = SizeUnitConvertUtil.ConvertToPixel(width, SizeUnitTypes.Micrometer);
			double newHeight = SizeUnitConvertUtil.ConvertToPixel(height, SizeUnitTypes.Micrometer);

			if (pageNum > 0)
			{
				int orient = int.Parse(DatFileReadUtil.GetValueFromDat(datFilePath, 1 + pageNum, (int)DatFileReadUtil.DatValueNumberJobPageInfo.ORIENT));
				if (orient == 1)
				{
					return new Size(newWidth, newHeight);
				}
			}
			return new Size(newHeight, newWidth);
		}

		/// <summary>
		/// 更新イベントを発行
		/// </summary>
		public void InvokeUpdated()
		{
			// Fires at most once. The flag is set under the lock before handlers run, so each
			// subscriber's OnUpdated can call its own InvokeUpdated and pass the update down a
			// chain of copies. Handlers are dropped afterwards so followers are not kept attached.
			if (IsUpdated)
			{
				return;
			}

			lock (this)
			{
				IsUpdated = true;
				EventHandler<ImageInfoEventArgs> updated = Updated;
				if (updated != null)
				{
					updated(this, new ImageInfoEventArgs(this));
				}
			}
			RemoveAllEventHandler();
		}

		/// <summary>
		/// 画像をコンテンツに読み込み
		/// </summary>
		public override void LoadContent(bool useThumbnail = false, bool refresh = false, double viewScaleRate = 0.0)
		{
			// A refresh with nothing loaded does nothing, so refresh only reloads images already
			// shown.
			if (refresh && this.BitmapSource == null)
			{
				return;
			}

			// 0.0 means use the stored view zoom.
			if (viewScaleRate == 0.0)
			{
				viewScaleRate = this.ViewScaleRate;
			}

			// 縮小の画像の読み込み
			if (useThumbnail || this.ThumbnailWidth >= (ImageOrgWidth * this.ScaleRate * viewScaleRate) || this.ThumbnailHeight >= (ImageOrgHeight * this.ScaleRate * viewScaleRate))
			{
				// The thumbnail is used when requested, or when it is at least as large as the
				// on-screen size. Example: ImageOrgWidth 2000, ScaleRate 0.5 and zoom 0.2 give
				// 200, so a 256-wide thumbnail serves. It is only swapped in when the current
				// bitmap differs in pixel size; without a thumbnail the full-size path runs.
				if (this.ThumbnailBmpSource != null)
				{
					if (BitmapSource == null || BitmapSource.PixelWidth != ThumbnailBmpSource.PixelWidth || BitmapSource.PixelHeight != ThumbnailBmpSource.PixelHeight)
					{
						// カラーは色情報の確保を優先
						if (IsColor)
						{
							BitmapSource = ThumbnailBmpSource;
						}
						else
						{
							// In grayscale mode the field is set directly, skipping a notification
							// of the colour bitmap, and OnIsColorChanged wraps it; an existing
							// FormatConvertedBitmap is taken as already grey and kept.
							if (!(BitmapSource is FormatConvertedBitmap))
							{
								bitmapSource = ThumbnailBmpSource;

								// 白黒に変更
								OnIsColorChanged();
							}
						}
					}
					return;
				}
			}

			// 拡大の画像の読み込み
			if (BitmapSource != null && BitmapSource.PixelWidth == PixelWidth && BitmapSource.PixelHeight == PixelHeight)
			{
				// A full-resolution bitmap is already held, so nothing needs loading.
				return;
			}

			// A thumbnail as large as the full image is reused instead of decoding again.
			if (ThumbnailBmpSource != null && ThumbnailBmpSource.PixelWidth == PixelWidth && ThumbnailBmpSource.PixelHeight == PixelHeight)
			{
				// カラーは色情報の確保を優先
				if (IsColor)
				{
					BitmapSource = ThumbnailBmpSource;
				}
				else
				{
					bitmapSource = ThumbnailBmpSource;
					// 白黒に変更
					OnIsColorChanged();
				}
				return;
			}

			// Except for the loading-image URI, the file must exist before any decode; otherwise
			// an FLPException is thrown.
			if (string.IsNullOrEmpty(ImageFilePath) || (!ImageFilePath.Equals(ReadXpsDefine.LOADING_IMAGE_URI) && !File.Exists(ImageFilePath)))
			{
				throw new FLPException(ErrorCode.E_PRINT_IMAGE_NOT_LOADED, new object[] { string.Empty });
			}

			// 画像の設定
			try
			{
				// After an update, the image is decoded from bytes that CreateBitmapSource reads
				// once into ImageData. Before it, only the placeholder loading image is loaded by
				// URI, and any other path clears the bitmap.
				if (IsUpdated)
				{
					//同じ画像ではない場合は、UriSourceでは不具合が起きるから
					//streamでやります
					BitmapSource bS = CreateBitmapSource();
					if (bS != null)
					{
						BitmapSource = bS;
					}
				}
				else
				{
					if (ImageFilePath.Equals(ReadXpsDefine.LOADING_IMAGE_URI))
					{
						BitmapImage newbitmapSource = new BitmapImage();
						newbitmapSource.DecodeFailed += (s, e) =>
						{
							throw e.ErrorException;
						};
						newbitmapSource.BeginInit();
						// OnLoad reads the whole image during EndInit, so the frozen bitmap needs
						// no open source afterwards.
						newbitmapSource.CacheOption = BitmapCacheOption.OnLoad;
						newbitmapSource.UriSource = new Uri(ImageFilePath);
						newbitmapSource.EndInit();
						newbitmapSource.Freeze();
						BitmapSource = newbitmapSource;
					}
					else
					{
						BitmapSource = null;
					}
				}
			}
			catch (OutOfMemoryException)
			{
				// Running out of memory while decoding surfaces as an FLPException with E_COMMON.
				throw new FLPException(ErrorCode.E_COMMON);
			}
		}

		//<summary>
		//コンテンツから画像情報をおろす
		//</summary>
		public override void UnloadContent()
		{
			// Frees the bitmap only when the element shows the whole image. TrimRect must equal
			// the displayed size divided by ScaleRate within 1e-5, with width and height swapped
			// when not at 0 or ±180 degrees. Example: Width 100 at ScaleRate 0.5 matches a
			// TrimRect width of 200. Trimmed images keep their bitmap.
			if (BitmapSource == null)
			{
				return;
			}
			if (RotateAngle == 0 || System.Math.Abs(RotateAngle) == 180)
			{
				if (TrimRect.Width.SafeEquals(Width / ScaleRate, 0.00001))
				{
					if (TrimRect.Height.SafeEquals(Height / ScaleRate, 0.00001))
					{
						BitmapSource = null;
					}
				}
			}
			else
			{
				if (TrimRect.Width.SafeEquals(Height / ScaleRate, 0.00001))
				{
					if (TrimRect.Height.SafeEquals(Width / ScaleRate, 0.00001))
					{
						BitmapSource = null;
					}
				}
			}
		}

		/// <summary>
		/// 白黒に
		/// </summary>
		public void ChangeColor()
		{
			// Re-applies the current colour mode to the current bitmap without changing IsColor.
			OnIsColorChanged();
		}


		/// <summary>
		/// Sets angle and rate through their setters, which compose the matrix, then overwrites the
		/// translation so the rotated image's bounding box starts at the origin, and swaps Width
		/// and Height for quarter turns. Example: 90 degrees, rate 0.5 and OrgHeight 400 give
		/// OffsetX 200 and Width 200. Other angles, such as -180, only change rotation and scale.
		/// </summary>
		public void SetRotateScaleRate(int angle, double rate)
		{
			this.RotateAngle = angle;
			this.ScaleRate = rate;

			if (angle == -90 || angle == 270)
			{
				Matrix mat = this.Matrix.Value;
				mat.OffsetX = 0;
				mat.OffsetY = this.OrgWidth * rate;

				this.Matrix = new MatrixTransform(mat);
				this.Width = this.OrgHeight * rate;
				this.Height = this.OrgWidth * rate;
			}
			else if (angle == 90 || angle == -270)
			{
				Matrix mat = this.Matrix.Value;
				mat.OffsetX = this.OrgHeight * rate;
				mat.OffsetY = 0;

				this.Matrix = new MatrixTransform(mat);
				this.Width = this.OrgHeight * rate;
				this.Height = this.OrgWidth * rate;
			}
			else if (angle == 180)
			{
				Matrix mat = this.Matrix.Value;
				mat.OffsetX = this.OrgWidth * rate;
				mat.OffsetY = this.OrgHeight * rate;

				this.Matrix = new MatrixTransform(mat);
				this.Width = this.OrgWidth * rate;
				this.Height = this.OrgHeight * rate;
			}
			else if (angle == 0)
			{
				Matrix mat = this.Matrix.Value;
				mat.OffsetX = 0;
				mat.OffsetY = 0;

				this.Matrix = new MatrixTransform(mat);
				this.Width = this.OrgWidth * rate;
				this.Height = this.OrgHeight * rate;
			}
		}

		/// <summary>
		/// Clip情報を初期化
		/// </summary>
		public void InitClip()
		{
			// The clip covers the whole unscaled original rectangle, with corners clockwise from
			// the top-left.
			Clip = new Point[] {
				new Point(0, 0),
				new Point(OrgWidth, 0),
				new Point(OrgWidth, OrgHeight),
				new Point(0, OrgHeight)
			};
		}

		//
		//[概要] ドライバマージン反映判定
		//
		public void SetIsDriverMarginInculudedCutMargin(Thickness printerMargin)
		{
			// True only when the blank border on every side is strictly wider than the printer
			// margin on that side; right and bottom are measured as distances from OrgWidth and
			// OrgHeight. Example: OrgWidth 1000 and ExcludeBlankRect.Right 950 leave 50, which
			// must exceed printerMargin.Right.
			if ((ExcludeBlankRect.Left > printerMargin.Left) && ((OrgWidth - ExcludeBlankRect.Right) > printerMargin.Right) && (ExcludeBlankRect.Top > printerMargin.Top) && ((OrgHeight - ExcludeBlankRect.Bottom) > printerMargin.Bottom))
			{
				IsCutDriverMargin = true;
			}
			else
			{
				IsCutDriverMargin = false;
			}
		}

		//
		//[概要] 拡大縮小率の再計算
		//
		public void SetScaleRate(Thickness printerMargin)
		{
			// Fits the original size inside the printable area by taking the smaller of the two
			// shrink ratios. Example: OrgWidth 1000 with 50 + 50 margins gives 0.9, and OrgHeight
			// 1400 with 70 + 100 gives about 0.879, which wins. Within 1e-5 of the current rate
			// nothing changes; otherwise ScaleRate composes the matrix and Width and Height are
			// recomputed.
			double gapWidth = OrgWidth - printerMargin.SumHorizontalThickness();
			double gapHeight = OrgHeight - printerMargin.SumVerticalThickness();

			double calcWidthScaleRate = (gapWidth) / OrgWidth;
			double calcHeightScaleRate = (gapHeight) / OrgHeight;

			double currentScaleRate = System.Math.Min(calcWidthScaleRate, calcHeightScaleRate);

			if (!this.ScaleRate.SafeEquals(currentScaleRate, 0.00001))
			{
				ScaleRate = currentScaleRate;
				Height = OrgHeight * currentScaleRate;
				Width = OrgWidth * currentScaleRate;
			}
		}

		//
		//[概要] Xpsファイル定義用のサイズを取得
		//[引数] void
		//[戻値] Size
		public Size GetDraftSize()
		{
			// Uses OrgPageNum, so a page number of 0 or less reads no sheet data.
			return GetDraftSize(SrcXpsFilePath, OrgPageNum);
		}


		//
		//[概要] TrimRect の Top/Left の差(移動)量を求めます
		//
		public void SetCanvasLeftTop()
		{
			// Computes how far the visible trimmed area sits from the element's corner after
			// rotation and scaling; each quarter turn reads the trim edge that ends up on top and
			// on the left. Example: at 180 degrees, OrgHeight 500, TrimRect.Bottom 450 and
			// ScaleRate 2 give a top shift of 100. Unhandled angles such as -180 leave both shifts
			// zero.
			double diffTop = 0.0;
			double diffLeft = 0.0;

            if (RotateAngle == 0)
            {
                diffTop = TrimRect.Top * ScaleRate;
                diffLeft = TrimRect.Left * ScaleRate;
            }
            else if (RotateAngle == 90 || RotateAngle == -270)
            {
                diffTop += TrimRect.Left * ScaleRate;
                diffLeft += (OrgHeight - TrimRect.Bottom) * ScaleRate;
            }
            else if (RotateAngle == 180)
            {
                diffTop += (OrgHeight - TrimRect.Bottom) * ScaleRate;
                diffLeft += (OrgWidth - TrimRect.Right) * this.ScaleRate;
            }
            else if (RotateAngle == 270 || RotateAngle == -90)
            {
                diffTop += (OrgWidth - TrimRect.Right) * this.ScaleRate;
                diffLeft += TrimRect.Top * ScaleRate;
            }


			// CanvasLeft and CanvasTop place the trimmed area, and the Diff values store the
			// negated shifts.
			CanvasLeft = Left + diffLeft;
			CanvasTop = Top + diffTop;
			CanvasDiffWidth = -diffLeft;
			CanvasDiffHeight = -diffTop;
		}

		//
		//[概要] 出力IDで利用するサイズ情報を取得
		//[引数] double srcWidth	src
		//[引数] double srcHeight	src
		//[戻値] Size
		public Size GetOutlineSize(double? srcWidth = null, double? srcHeight = null)
		{
			// Either dimension may be overridden; a missing one falls back to the gap-free Width
			// or Height.
			double newWidth = srcWidth ?? Width;
			double newHeight = srcHeight ?? Height;
			return new Size(newWidth, newHeight);
		}

		//
        //[概要] 開いているXPSの情報に置き換えます
		//[引数] imageInfo	src
        //[戻値] void
        public void ConnectImageData(ImageInfo imageInfo)
		{
			// Re-links this element to the image data of another instance without touching
			// geometry. It shares ImageData, clones the bitmaps, copies IsUpdated, and subscribes
			// when the source is still waiting, so OnUpdated follows its replacement.
			if (imageInfo == null)
			{
				return;
            }
			if (imageInfo.ImageData != null)
			{
				ImageData = imageInfo.ImageData;
			}
			if (imageInfo.ThumbnailBmpSource != null)
			{
				ThumbnailBmpSource = imageInfo.ThumbnailBmpSource.Clone();
			}
			if (imageInfo.BitmapSource != null)
			{
				bitmapSource = imageInfo.BitmapSource.Clone();
			}

			IsUpdated = imageInfo.IsUpdated;

			if (!imageInfo.IsUpdated)
			{
				imageInfo.Updated += OnUpdated;
			}
        }


		//
		//[概要] RestoreInfoをもとに、データメンバの情報を保存
		//[引数] なし
		//[戻値] RestoreInfo
		public RestoreInfo GetRestoreInfo()
		{
			// Paths are stored as bare file names and re-rooted on load, and gapPoints is copied
			// into an array; keys must stay identical to those read by the RestoreInfo
			// constructor. IsScalChangeByDialog, IsPart and IsTemp are not saved.
			RestoreInfo info = new RestoreInfo("ImageInfo", 1);

			info.AddValue("Matrix", Matrix);
			info.AddValue("TrimRect", TrimRect);
			info.AddValue("GapCount", GapCount);
			info.AddValue("GapLength", GapLength);

			info.AddValue("SrcXpsFilePath", System.IO.Path.GetFileName(SrcXpsFilePath));
			info.AddValue("ImageFilePath", System.IO.Path.GetFileName(ImageFilePath));
			info.AddValue("PngFilePath", System.IO.Path.GetFileName(PngFilePath));
			info.AddValue("ScaleRate", ScaleRate);
			info.AddValue("RotateAngle", RotateAngle);
			info.AddValue("Width", Width);
			info.AddValue("Height", Height);
			info.AddValue("PixelWidth", PixelWidth);
			info.AddValue("PixelHeight", PixelHeight);
			info.AddValue("IsColor", IsColor);
			info.AddValue("ExcludeBlankRect", ExcludeBlankRect);
			info.AddValue("MarginThickness", MarginThickness);
			info.AddValue("Resolution", Resolution);
			info.AddValue("IsCutDriverMargin", IsCutDriverMargin);
			info.AddValue("ImageOrgHeight", ImageOrgHeight);
			info.AddValue("ImageOrgWidth", ImageOrgWidth);
			info.AddValue("ThumbnailWidth", ThumbnailWidth);
			info.AddValue("ThumbnailHeight", ThumbnailHeight);
			info.AddValue("DefaultTrimRect", DefaultTrimRect);
			info.AddValue("ViewScaleRate", ViewScaleRate);
			info.AddValue("CanvasLeft", CanvasLeft);
			info.AddValue("CanvasTop", CanvasTop);
			info.AddValue("CanvasDiffWidth", CanvasDiffWidth);
			info.AddValue("CanvasDiffHeight", CanvasDiffHeight);
			info.AddValue("Clip", Clip);
			info.AddValue("OrgHeight", OrgHeight);
			info.AddValue("OrgPageNum", OrgPageNum);
			info.AddValue("OrgWidth", OrgWidth);
			info.AddValue("Points", Points);
			info.AddValue("FrameBorder", FrameBorder);
			info.AddValue("FrameRect", FrameRect);
			info.AddValue("ObjectNum", ObjectNum);
			info.AddValue("RenderTransform", RenderTransform);
			info.AddValue("ZOrderIndex", ZOrderIndex);
			Point[] points = new Point[gapPoints.Count];
			for (int i = 0; i < gapPoints.Count; i++)
			{
				points[i] = gapPoints[i];
			}
			info.AddValue("gapPoints", points);
			return info;
		}

		//
		//[概要] 解放
		//[引数] bool disposing	src
		//[戻値] void
		protected override void Dispose(bool disposing)
		{
			// Repeat calls return at once. Managed disposal drops the thumbnail, frees the full
			// bitmap only when untrimmed (per UnloadContent), and detaches Updated subscribers
			// before the base cleanup.
			if (Disposed)
			{
				return;
			}

			if (disposing)
			{
				thumbnailBmpSource = null;
				UnloadContent();
				RemoveAllEventHandler();
			}
			base.Dispose(disposing);
		}

		//
		//[概要] 4頂点を計算
		//[引数] double left	src
		//[引数] double top	src
		//[戻値] Point[]
		protected override Point[] CreatePoints(double left, double top)
		{
			// Uses the gap-free Height; PointsWithGaps is the gap-aware variant.
			return CreatePoints(left, top, Width, Height);
		}

		//
		//[概要] 任されたnewImageInfoで切り替え
		//[引数] newImageInfo	src
		//[戻値] void
		protected virtual void OnUpdated(object sender, ImageInfoEventArgs e)
		{
			// Adopts the finished source's thumbnail, bitmap and path; the path setter also
			// notifies BitmapSource. A grayscale element converts the adopted bitmap.
			// InvokeUpdated then marks this one done and forwards the update to its own followers.
			if (IsUpdated)
			{
				return;
			}
			ThumbnailBmpSource = e.Param.ThumbnailBmpSource;
			BitmapSource = e.Param.BitmapSource;
			ImageFilePath = e.Param.ImageFilePath;
			if (!IsColor)
			{
				OnIsColorChanged();
			}
			InvokeUpdated();
		}
		#endregion

		#region メソッド(プライベート)

		//
		//[概要] マトリックスオブジェクトを再構築
		//[引数] object preVal	src
		//[引数] object postVal	src
		//[戻値] void
		void CalcNewMatrix(object preVal, object postVal)
		{
			// The runtime type of preVal picks the operation. An int rotates by the angle
			// difference; a double scales by new/old, or by the new value when the old is zero
			// (old 2.0, new 1.0 scales by 0.5). The change is multiplied in before the existing
			// matrix, so it acts in the image's own coordinates and the existing translation is
			// kept. A null Matrix starts from identity.
			Matrix originalMatrix;
			if (Matrix == null)
			{
				originalMatrix = new Matrix();
			}
			else
			{
				originalMatrix = (Matrix as MatrixTransform).Value;
			}

			Matrix newMatrix = new Matrix();

			if (preVal is int)
			{
				int angle = (int)postVal - (int)preVal;
				newMatrix.Rotate(angle);
			}
			else if (preVal is double)
			{
				double rate = (double)postVal;
				if ((double)preVal != 0.0)
				{
					rate = (double)postVal / (double)preVal;
				}
				newMatrix.Scale(rate, rate);
			}
			Matrix mergedMatrix = System.Windows.Media.Matrix.Multiply(newMatrix, originalMatrix);
			Matrix = new MatrixTransform(mergedMatrix);
		}

		//
		//[概要] カラー/白黒を切り替え
		//[引数] なし
		//[戻値] void
		void OnIsColorChanged()
		{
			// Does nothing without a bitmap, without a path, or for the loading placeholder. Going
			// to colour unwraps the grayscale converter's source, or re-decodes ImageData when the
			// bitmap is not a converter. Going grey wraps the current bitmap in a Gray32Float
			// conversion.
			if ((BitmapSource != null) && !string.IsNullOrEmpty(imageFilePath) && !ImageFilePath.Equals(ReadXpsDefine.LOADING_IMAGE_URI))
			{
				try
				{
					if (IsColor && ImageFilePath != null)
					{
						FormatConvertedBitmap formatConvertedBitmap = BitmapSource as FormatConvertedBitmap;
						if (formatConvertedBitmap != null)
						{
							BitmapSource = formatConvertedBitmap.Source;
						}
						else
						{
							using (MemoryStream memoryStream = new MemoryStream(ImageData, false))
							{
								BitmapImage newbitmapSource = new BitmapImage();
								newbitmapSource.DecodeFailed += (s, e) =>
								{
									throw e.ErrorException;
								};
								newbitmapSource.BeginInit();
								newbitmapSource.CacheOption = BitmapCacheOption.OnLoad;
								newbitmapSource.StreamSource = memoryStream;
								newbitmapSource.EndInit();
								newbitmapSource.Freeze();
								BitmapSource = newbitmapSource;
							}
						}
					}
					else
					{
						FormatConvertedBitmap newbitmapSource = new FormatConvertedBitmap();
						newbitmapSource.DecodeFailed += (s, e) =>
						{
							throw e.ErrorException;
						};
						newbitmapSource.BeginInit();
						newbitmapSource.Source = BitmapSource;
						newbitmapSource.DestinationFormat = PixelFormats.Gray32Float;
						newbitmapSource.EndInit();
						newbitmapSource.Freeze();
						BitmapSource = newbitmapSource;
					}
				}
				catch (OutOfMemoryException)
				{
					throw new FLPException(ErrorCode.E_COMMON);
				}
			}
		}

		//
		//[概要] Pointsをセット
		//[引数] なし
		//[戻値] void
		void SetPoints()
		{
			// Rebuilds the four corner points from the gap-free size and the current Left and Top,
			// in the slots named by PointDefine.
			double newWidth = Width;
			double newHeight = Height;
			double newLeft = Left;
			double newTop = Top;

			double right = newLeft + newWidth;
			double bottom = newTop + newHeight;
			Points[PointDefine.LEFT_TOP_INDEX] =
				new Point(newLeft, newTop);
			Points[PointDefine.RIGHT_TOP_INDEX] =
				new Point(right, newTop);
			Points[PointDefine.RIGHT_BOTTOM_INDEX] =
				new Point(right, bottom);
			Points[PointDefine.LEFT_BOTTOM_INDEX] =
				new Point(newLeft, bottom);
		}


		//
		//[概要] Updated のすべてのイベント ハンドラを削除。
		//[引数] なし
		//[戻値] void
		void RemoveAllEventHandler()
		{
			// Unsubscribes every delegate one by one, so no follower stays attached after the
			// single update.
			if (Updated == null)
			{
				return;
			}

			//リリースしないとImageInfo.Updated += OnUpdatedの行数分がまとまって溜まっちゃうので不要なったら外そうかと
			var handlerList = Updated.GetInvocationList();
			foreach (var handler in handlerList)
			{
				Updated -= handler as EventHandler<ImageInfoEventArgs>;
			}
		}

		//
		//[概要] BitmapSource作成
		//[引数] なし
		//[戻値] なし
		BitmapSource CreateBitmapSource()
		{
			// Reads the file into ImageData only on first use; FileShare.Read | FileShare.Delete
			// lets others read or delete it meanwhile. OnLoad caching decodes everything before
			// the stream is disposed. In grayscale mode the decoded image is wrapped in a
			// Gray32Float conversion, so callers always get a bitmap matching IsColor.
			BitmapSource bitmapSource = null;
			if (ImageData == null)
			{
				using (FileStream fileStream = new FileStream(ImageFilePath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete))
				{
					var tmp = new byte[(int)fileStream.Length];
					fileStream.Read(tmp, 0, tmp.Length);
					ImageData = tmp;
				}
			}
			using (MemoryStream memoryStream = new MemoryStream(ImageData, false))
			{
				BitmapImage newbitmapSource = new BitmapImage();
				newbitmapSource.DecodeFailed += (s, e) =>
				{
					throw e.ErrorException;
				};

				newbitmapSource.BeginInit();
				newbitmapSource.CacheOption = BitmapCacheOption.OnLoad;
				newbitmapSource.StreamSource = memoryStream;
				newbitmapSource.EndInit();
				newbitmapSource.Freeze();

				if (!IsColor)
				{
					FormatConvertedBitmap formatConvertedBitmap = new FormatConvertedBitmap();
					formatConvertedBitmap.DecodeFailed += (s, e) =>
					{
						throw e.ErrorException;
					};
					formatConvertedBitmap.BeginInit();
					formatConvertedBitmap.Source = newbitmapSource;
					formatConvertedBitmap.DestinationFormat = PixelFormats.Gray32Float;
					formatConvertedBitmap.EndInit();
					formatConvertedBitmap.Freeze();
					bitmapSource = formatConvertedBitmap;
				}
				else
				{
					bitmapSource = newbitmapSource;
				}
			}

			return bitmapSource;
		}
		#endregion
	}
}
