/*
 * Sets up edge snapping for poster layouts when a drag starts with the left button. The frames of
 * all droppable pages are combined into one snap area. With borderless printing on, that area is
 * widened by BorderlessArea scaled to the view. Its four edges become guide lines across the
 * adorner grid, and a new AdsorptionModel is built from them for the rest of the drag.
 */
using Elp;
using Elp.Pages;
using Elp.Pages.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EasyLayoutPrint.Utils;
using System.Windows.Ink;
using System.Windows.Threading;
using EasyLayoutPrint.Views.Adorners;
using EasyLayoutPrint.ViewModels.PageViewModels;
using System.Windows.Interactivity;
using Elp.OperationModels;

namespace EasyLayoutPrint.Views.Behaviors
{
	/// <summary>
	/// PosterPaper-Consumerのドラッグ＆ドロップの動作を表すクラスです。
	/// </summary>
	class DragDropBehaviorForPosterConsumer : DragDropBehaviorForFL
	{
		/// <summary>
		/// 無余白ON/OFF
		/// </summary>
		public static readonly DependencyProperty IsBorderlessProperty         = DependencyProperty.Register( "IsBorderless", typeof( bool ), typeof( DragDropBehavior ), new PropertyMetadata( false ) );
		/// <summary>
		/// 無余白にした時に余白に割く幅
		/// </summary>
		public static readonly DependencyProperty BorderlessAreaProperty      = DependencyProperty.Register( "BorderlessArea", typeof( Size ), typeof( DragDropBehavior ), new PropertyMetadata( new Size() ) );

		/// <summary>
		/// 無余白ON/OFF
		/// </summary>
		public bool IsBorderless
        {
			get
			{
				// The value is read through the dependency property, so a binding on IsBorderless
				// decides whether the snap area is widened at the next mouse press.
				return (bool)GetValue( IsBorderlessProperty );
			}
			set
			{
				SetValue( IsBorderlessProperty, value );
			}
		}
		/// <summary>
		/// 無余白にした時に余白に割く幅
		/// </summary>
		public Size BorderlessArea
        {
			get
			{
				// BorderlessArea is in unscaled units. It is multiplied by ViewScalingRate when
				// the snap area is widened.
				return (Size)GetValue( BorderlessAreaProperty );
			}
			set
			{
				SetValue( BorderlessAreaProperty, value );
			}
		}

		protected override void AssociatedObject_PreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
		{
			// ドロップ可能領域を取得
			var logicalPageViewList = DroppableElementDic.Where( dic => dic.Key is LogicalPage )
														 .Select( dic => dic.Value )
														 .ToList();
			// One rectangle is made for each droppable page view.
			var rectList = logicalPageViewList.Select( elem => CreateRect( elem ) ).ToList();

			// ドロップ可能領域からスナップ領域を計算
			Rect snapArea = new Rect();
			foreach( var rect in rectList )
			{
				// A zero width marks the snap area as not yet seeded, so the first rectangle
				// replaces the default (0,0,0,0) Rect instead of being unioned with the origin.
				if( snapArea.Width == 0 )
				{
					snapArea = new Rect( rect.TopLeft, rect.BottomRight );
				}
				else
				{
					snapArea.Union( new Rect( rect.TopLeft, rect.BottomRight ) );
				}
			}
			// 無余白の時はスナップ領域を拡張する
			if( IsBorderless )
			{
				Size unionSize  = new Size()
				{

					Width  = BorderlessArea.Width * ViewScalingRate,
					Height = BorderlessArea.Height * ViewScalingRate
				};

				// Inflate grows every side by the given amount. For example, an area of 3 by 3 at
				// rate 2 moves each edge out by 6 and adds 12 to both width and height.
				snapArea.Inflate( unionSize );
			}
			// スナップ領域をもとに、スナップ対象を計算
			List<Rect> snapTargetList = new List<Rect>();
			// The snap targets are zero-height lines at the top and bottom edges spanning the
			// adorner grid's width, and zero-width lines at the left and right edges spanning its
			// height.
			snapTargetList.Add( new Rect( 0, snapArea.Top, AdornerGrid.Width, 0 ) );
			snapTargetList.Add( new Rect( 0, snapArea.Bottom, AdornerGrid.Width, 0 ) );
			snapTargetList.Add( new Rect( snapArea.Left, 0, 0, AdornerGrid.Height ) );
			snapTargetList.Add( new Rect( snapArea.Right, 0, 0, AdornerGrid.Height ) );

			// 吸着モデルの作成と初期化
			adsorptionModel = new AdsorptionModel();
			// A new model is built on every press, so the guides always reflect the current pages
			// and borderless setting.
			adsorptionModel.Initialize( snapTargetList, 5d );
		}
	}
}
