/*
 * Canvas that paints a dotted grid as its Background brush instead of drawing in OnRender. A
 * change to ViewRate, GridSpacing, IsGridVisible, IsViewRotate or PageWidth calls UpdateGrid.
 * UpdateGrid converts the spacing, widens it until it exceeds the threshold at the current zoom,
 * and builds a tiled DrawingBrush whose single tile draws two edges of a square. LineColor and
 * LineThickness have no change callback, so new values show only at the next redraw caused by
 * another property. Turning IsGridVisible off clears the background.
 */
namespace EasyLayoutPrint.Views.Controls.Common
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using Elp.Util;


	/// <summary>
	/// 表示倍率、罫線サイズに応じて、罫線を表示するCanvasです。
	/// </summary>
	public class GridLineCanvas
		: Canvas
	{
		#region public属性

		/// <summary>
		/// 表示倍率、ViewRateプロパティのIDを取得します。
		/// </summary>
		public static readonly DependencyProperty ViewRateProperty
			= DependencyProperty.Register( "ViewRate", typeof( double ), typeof( GridLineCanvas ),
				new FrameworkPropertyMetadata( 1.0, new PropertyChangedCallback( OnUpdateGrid ) ) );

		/// <summary>
		/// 罫線の色を表すLineColorプロパティのIDを取得します。
		/// </summary>
		public static readonly DependencyProperty LineColorProperty
			= DependencyProperty.Register( "LineColor", typeof( Color ), typeof( GridLineCanvas ),
				new PropertyMetadata( Color.FromRgb( 180, 180, 180 ) ) );

		/// <summary>
		/// 罫線の太さを表すLineThicknessプロパティのIDを取得します。
		/// </summary>
		public static readonly DependencyProperty LineThicknessProperty
			= DependencyProperty.Register( "LineThickness", typeof( double ), typeof( GridLineCanvas ),
				new PropertyMetadata( 0.9 ) );

		/// <summary>
		/// 罫線の間隔を表すGridSpacingプロパティのIDを取得します。
		/// </summary>
		public static readonly DependencyProperty GridSpacingProperty
			= DependencyProperty.Register( "GridSpacing", typeof( double ), typeof( GridLineCanvas ),
				new PropertyMetadata( 3.0, new PropertyChangedCallback( OnUpdateGrid ) ) );

		/// <summary>
		/// 罫線の可視状態を表すIsGridVisibleプロパティのIDを取得します。
		/// </summary>
		public static readonly DependencyProperty IsGridVisibleProperty
			= DependencyProperty.Register( "IsGridVisible", typeof( bool ), typeof( GridLineCanvas ),
				new PropertyMetadata( false,  new PropertyChangedCallback( OnUpdateGrid ) ) );

		/// <summary>
		/// 表示状態が回転状態かどうかを表すIsViewRotateプロパティのIDを取得します。
		/// </summary>
		public static readonly DependencyProperty IsViewRotateProperty
			= DependencyProperty.Register( "IsViewRotate", typeof( bool ), typeof( GridLineCanvas ),
				new PropertyMetadata( false,  new PropertyChangedCallback( OnUpdateGrid ) ) );

		/// <summary>
		/// ページの幅、PageWidthプロパティのIDを取得します。
		/// </summary>
		public static readonly DependencyProperty PageWidthProperty
			= DependencyProperty.Register( "PageWidth", typeof( double ), typeof( GridLineCanvas ),
				new PropertyMetadata( 0.0,  new PropertyChangedCallback( OnUpdateGrid ) ) );


		/// <summary>
		/// 表示倍率を取得/設定します。
		/// </summary>
		public double ViewRate
		{
			get { return ( double )this.GetValue( GridLineCanvas.ViewRateProperty ); }
			set { this.SetValue( GridLineCanvas.ViewRateProperty, value ); }
		}

		/// <summary>
		/// 罫線の色を取得/設定します。
		/// </summary>
		public Color LineColor
		{
			get { return ( Color )this.GetValue( GridLineCanvas.LineColorProperty ); }
			set { this.SetValue( GridLineCanvas.LineColorProperty, value ); }
		}

		/// <summary>
		/// 罫線の間隔を取得/設定します。
		/// </summary>
		public double GridSpacing
		{
			get { return ( double )this.GetValue( GridLineCanvas.GridSpacingProperty ); }
			set { this.SetValue( GridLineCanvas.GridSpacingProperty, value ); }
		}

		/// <summary>
		/// 罫線の太さを取得/設定します。
		/// </summary>
		public double LineThickness
		{
			get { return ( double )this.GetValue( GridLineCanvas.LineThicknessProperty ); }
			set { this.SetValue( GridLineCanvas.LineThicknessProperty, value ); }
		}

		/// <summary>
		/// 罫線の可視状態を取得/設定します。
		/// </summary>
		public bool IsGridVisible
		{
			get { return ( bool )this.GetValue( GridLineCanvas.IsGridVisibleProperty ); }
			set { this.SetValue( GridLineCanvas.IsGridVisibleProperty, value ); }
		}

		/// <summary>
		/// 表示状態が回転状態かどうかを取得/設定します。
		/// </summary>
		public bool IsViewRotate
		{
			get { return ( bool )this.GetValue( GridLineCanvas.IsViewRotateProperty ); }
			set { this.SetValue( GridLineCanvas.IsViewRotateProperty, value ); }
		}

		/// <summary>
		/// ページ幅を取得/設定します。
		/// </summary>
		public double PageWidth
		{
			get { return ( double )this.GetValue( GridLineCanvas.PageWidthProperty ); }
			set { this.SetValue( GridLineCanvas.PageWidthProperty, value ); }
		}

		#endregion public属性


		#region コンストラクタ

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public GridLineCanvas(  )
			:   base(  )
		{
		}

		#endregion コンストラクタ


		#region public関数

		/// <summary>
		/// 再描画する。
		/// </summary>
		public void UpdateGrid(  )
		{
			// 可視属性がFalse
			if( !this.IsGridVisible )
			{
				// 背景がnull以外なら
				if( this.Background != null )
				{
					// Clearing Background removes the grid entirely; checking for null first
					// avoids setting the property when nothing is shown.
					this.Background = null;	// 背景をnullにして、Return。
				}
				return;
			}

			// ミリ単位への変換
			double convertGridSpacing
				= SizeUnitConvertUtil.ConvertFromPixel( this.GridSpacing, SizeUnitTypes.Milli );
			// 罫線を間引く領域の取得
			double reducedBackgroundSize
				= ReductionGridLines( ( ( convertGridSpacing * ViewModels.Defines.ViewScalingDefines.ONE_DOT_PER_MILLI ) ) );

			// Dividing by ViewRate keeps thickness times ViewRate equal to LineThickness; with the
			// default 0.9 and ViewRate 2, the pen is 0.45 wide.
			double lineThickness = this.LineThickness / this.ViewRate;	// 罫線の太さ
			// A pen stroke is centred on its path, so insetting the lines by half the thickness
			// keeps the whole stroke inside the tile square.
			double modifyThickness = lineThickness / 2.0;				// 座標を調整

			// 罫線の作成
			var drawingBrush = new DrawingBrush(  );
			// Absolute units make the Viewport below a square of reducedBackgroundSize in the
			// canvas's own coordinates, repeated by TileMode.Tile from the top-left corner.
			drawingBrush.ViewportUnits = BrushMappingMode.Absolute;
			drawingBrush.AlignmentX = AlignmentX.Left;
			drawingBrush.AlignmentY = AlignmentY.Top;
			drawingBrush.Stretch = Stretch.None;
			drawingBrush.TileMode = TileMode.Tile;
			drawingBrush.Viewport = new Rect( 0, 0, reducedBackgroundSize, reducedBackgroundSize );

			// Line属性
			var geometoryDrawing = new GeometryDrawing(  );
			geometoryDrawing.Pen = new Pen( new SolidColorBrush(this.LineColor),
				lineThickness );
			// Dash lengths are multiples of the pen thickness, so each dot is one thickness long
			// and is followed by a gap of three.
			geometoryDrawing.Pen.DashStyle = new DashStyle( new double[]{ 1, 3 }, 0 );

			// 線の座標
			var streamGeo = new StreamGeometry(  );
			// 通常時
			if( !this.IsViewRotate )
			{
				// Each tile strokes only its right and bottom edges, and neighbouring tiles supply
				// the others, so every grid line is drawn once; the figure is open and neither
				// filled nor closed.
				using( var geometryContext = streamGeo.Open(  ) )
				{
					geometryContext.BeginFigure( new Point( reducedBackgroundSize - modifyThickness, modifyThickness ),
							false, false );
					geometryContext.LineTo( new Point( reducedBackgroundSize - modifyThickness, reducedBackgroundSize - modifyThickness ),
						true, false );
					geometryContext.LineTo( new Point( modifyThickness, reducedBackgroundSize - modifyThickness ),
						true, false );
				}
			}
			else
			{	// 180度回転時
				// In the rotated view the tile strokes its left and bottom edges and the brush is
				// aligned right. Example: an ActualWidth of 100 with a tile of 9 gives a shift of
				// 100 % 9 = 1.
				drawingBrush.AlignmentX = AlignmentX.Right;
				// 右端を基準に罫線の位置を合わせるため、幅を罫線の間隔で剰余する。
				drawingBrush.Transform = new TranslateTransform( this.ActualWidth % ( reducedBackgroundSize ), 0 );
				using( var geometryContext = streamGeo.Open(  ) )
				{
					geometryContext.BeginFigure( new Point( modifyThickness, modifyThickness ),
							false, false );
					geometryContext.LineTo( new Point( modifyThickness, reducedBackgroundSize - modifyThickness ),
						true, false );
					geometryContext.LineTo( new Point( reducedBackgroundSize - modifyThickness, reducedBackgroundSize - modifyThickness ),
						true, false );
				}
			}

			geometoryDrawing.Geometry = streamGeo;
			// Assigning the new brush to Background below replaces the previous grid brush as a
			// whole; nothing from it is reused.
			drawingBrush.Drawing = geometoryDrawing;

			// 背景をペインにする。
			this.Background = drawingBrush;
		}

		/// <summary>
		/// 描画処理を行います。罫線はUpdateGridで背景として設定します。
		/// </summary>
		/// <param name="drawingContext">描画コンテキスト</param>
		protected override void OnRender( DrawingContext drawingContext )
		{
			base.OnRender( drawingContext );
		}

		/// <summary>
		/// 罫線を更新する。
		/// </summary>
		/// <param name="d">変更されたオブジェクト</param>
		/// <param name="e">変更イベント引数</param>
		private static void OnUpdateGrid( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			GridLineCanvas canvas = d as GridLineCanvas;
			if( canvas != null )
			{
				canvas.UpdateGrid(  );
			}
		}

		#endregion public関数


		#region private関数

		/// <summary>
		/// 描画間隔を間引く
		/// </summary>
		/// <param name="gridWidth">指定間隔[mm]</param>
		/// <returns>間引いた後の描画間隔</returns>
		private double ReductionGridLines( double gridWidth )
		{
			// Starting at i = 1, the multiplier grows until the spacing times the zoom exceeds the
			// threshold; the spacing is then multiplied once and the loop ends. Example: spacing 3
			// at ViewRate 1 tries 3, 6 and then 9, which is over 8, so 9 is returned. Spacing 2
			// needs i = 5, because 8 is not over 8, giving 10. A spacing already at 8 or more is
			// returned unchanged.
			uint i = 1;
			// 表示上の指定間隔が閾値未満なら
			while( ( gridWidth * this.ViewRate ) > 0 && ( gridWidth * this.ViewRate ) < LineReductionThreshold )
			{
				// 閾値を超える間隔なら
				if( ( ( gridWidth * this.ViewRate ) * i ) > LineReductionThreshold )
				{
					// After this update the scaled spacing is above the threshold, so the while
					// condition fails and the loop exits on the next check.
					gridWidth = gridWidth * i;	// 指定間隔を更新。
				}
				i++;
			}

			return gridWidth;
		}

		#endregion private関数


		#region private定数

		/// <summary>
		/// 線を間引く際の、閾値
		/// </summary>
		private const double LineReductionThreshold = 8.0;			// この値未満の間隔なら、線を間引く。

		#endregion private定数
	}
}
