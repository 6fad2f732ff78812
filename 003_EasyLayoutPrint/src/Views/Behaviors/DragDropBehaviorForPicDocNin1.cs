/*
 * Builds the translucent ghost for dragging page frames in an N-in-1 layout and finds which pages
 * the ghost is dropped on. CreateGhost takes the dragged items' views and computes their shared
 * bounding box. It builds VisualSourceCanvas with one rectangle per page frame and sizes the ghost
 * from the items' on-screen extent. GetDropTarget then maps each rectangle of that canvas through
 * the ghost into the caller's coordinates and tests it against every droppable page's frame. The
 * ghost must therefore be created before drop targets are asked for, and a call that clears
 * VisualSourceCanvas ends that ghost's use for hit testing.
 */
using Elp;
using Elp.Log;
using Elp.Pages;
using Elp.Pages.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using EasyLayoutPrint.Utils;
using System.Windows.Ink;
using System.Windows.Threading;
using EasyLayoutPrint.Views.Adorners;
using EasyLayoutPrint.ViewModels.PageViewModels;

namespace EasyLayoutPrint.Views.Behaviors
{
	/// <summary>
	/// PicDoc N-in-1のドラッグ＆ドロップの動作を表すクラスです。
	/// </summary>
	class DragDropBehaviorForPicDocNin1 : DragDropBehavior
	{
		/// <summary>
		/// 移動目標となる要素のListを取得します。
		/// </summary>
		/// <returns>移動目標となる要素のList</returns>
		protected override List<FrameworkElement> GetDropTarget( UIElement axisBaseElement, MouseEventArgs e, bool clearVisualSourceCanvas = true )
		{
			//ドラッグ＆ドロップ先のAdornerの矩形を取得する
			Logger.WriteLine( "GetDropTarget start." );
			// An empty list is returned when no ghost exists, or when the ghost canvas does not
			// hold exactly one child per dragged item, because the loop below pairs rectangles
			// with dragged frames.
			var lstDrop = new List<FrameworkElement>();
			if( VisualSourceCanvas == null ||
				VisualSourceCanvas.Children.Count != DragDropData.Count ||
				DragGhost == null )
			{ return lstDrop; }

			var newRect1  = new Rect( DragGhost.TranslatePoint( new Point( 0, 0 ), axisBaseElement ),
									  DragGhost.TranslatePoint( new Point( DragGhost.ActualWidth,
									  DragGhost.ActualHeight ),
									  axisBaseElement ) );

			// Every droppable element is tested against every ghost rectangle. A page is added
			// once for each rectangle that meets it, so the result can hold the same element more
			// than once.
			foreach( var droppableEle in DroppableElementDic ) //Dropするエリアごとに・・・
			{
				foreach( FrameworkElement childItem in VisualSourceCanvas.Children ) //ドラッグ中のアイテム（Canvas）ごとに・・・
				{

					// Non-page keys are skipped by this cast as well as disposed entries.
					LogicalPage droppableEleToLogic = droppableEle.Key as LogicalPage;

					// disposeされているとnullになるのでスキップする
					if( droppableEleToLogic != null )
					{
						var droppableEleOrgPos  = droppableEle.Value.TranslatePoint( new Point( 0, 0 ), axisBaseElement );
						// The end point comes from the page's FrameRect size rather than the
						// element's actual size, so only the frame area counts as the drop zone.
						var droppableEleEndPos  = droppableEle.Value.TranslatePoint( new Point( droppableEleToLogic.FrameRect.Width, droppableEleToLogic.FrameRect.Height ), axisBaseElement );
						var newRect2            = new Rect( droppableEleOrgPos, droppableEleEndPos );

						var left                = Canvas.GetLeft( childItem );
						var top                 = Canvas.GetTop( childItem );

						// Canvas positions are unscaled, so they are multiplied by ViewScalingRate
						// to match the ghost's drawn size. For example, Left 10, Top 20, Width 100
						// and Height 50 at rate 0.5 give a rectangle from (5,10) to (55,35) inside
						// the ghost.
						var newRect3OrgPosOffset = new Point( left * ViewScalingRate, top * ViewScalingRate );
						var newRect3EndPosOffset = new Vector( childItem.Width * ViewScalingRate, childItem.Height * ViewScalingRate );
						var newRect3EndPos      = newRect3OrgPosOffset + newRect3EndPosOffset;

						var newRect4            = new Rect( newRect3OrgPosOffset, newRect3EndPos );

						// Both corners are mapped through DragGhost so the rectangle follows the
						// ghost's current drag position and any transform on it.
						var ghostOrgPos         = DragGhost.TranslatePoint( newRect4.TopLeft, axisBaseElement );
						var ghostEndPos         = DragGhost.TranslatePoint( newRect4.BottomRight, axisBaseElement );
						var newRect5            = new Rect( ghostOrgPos, ghostEndPos );

						//要素にDropがマウスカーソルが入っているかどうか確認する
						if( RootElement.DataContext is EditPageViewModelBase )
						{
							// The view model decides whether the page frame, the ghost rectangle
							// and the cursor position count as a hit. No target is found when the
							// root's DataContext is not an EditPageViewModelBase.
							if( ((EditPageViewModelBase)RootElement.DataContext).IsIntersect( newRect2,
														   newRect5,
														   e.GetPosition( axisBaseElement ) ) )
							{
								lstDrop.Add( droppableEle.Value );
							}
						}
					}
				}
			}
			// Clearing the canvas makes later calls return an empty list until CreateGhost builds
			// a new one.
			if( clearVisualSourceCanvas ) { VisualSourceCanvas = null; }

			return lstDrop;
		}

		/// <summary>
		/// Adornerを作成する
		/// </summary>
		/// <returns>移動を表す透明なAdorner</returns>
		protected override DragAdorner CreateGhost()
		{
			// Only dragged items whose keys implement IOperationInfo are used. Min and Max below
			// need at least one of them, because LINQ's Min throws on an empty sequence.
			var selectedItems = AdornerElementDic
								.Where( aeDic => aeDic.Key is IOperationInfo && DragDropData.Contains( aeDic.Key ) )
								.Select( aeDic => aeDic.Value )
								.ToList();
			// 選択された要素の矩形範囲を計算
			double adornerLeft   = selectedItems.Min( canvas => ((IOperationInfo)canvas.DataContext).Left );
			double adornerTop    = selectedItems.Min( canvas => ((IOperationInfo)canvas.DataContext).Top );
			// The right and bottom extents are frame corner plus position, and only LogicalPage
			// items count; others give 0. For example, one page at Left 10 with a frame right of
			// 100 and one at Left 200 with a frame right of 50 give left 10, right 250 and width
			// 240.
			double adornerRight  = selectedItems.Max( canvas => canvas.DataContext is LogicalPage ? ((LogicalPage)canvas.DataContext).FrameRect.BottomRight.X + ((LogicalPage)canvas.DataContext).Left : 0 );
			double adornerBottom = selectedItems.Max( canvas => canvas.DataContext is LogicalPage ? ((LogicalPage)canvas.DataContext).FrameRect.BottomRight.Y + ((LogicalPage)canvas.DataContext).Top : 0 );
			Size   adornerSize   = new Size( adornerRight - adornerLeft, adornerBottom - adornerTop );

			// The edge items are found by exact equality with the extremes, and FirstOrDefault
			// takes the first one on a tie. These items feed GetApparentSize.
			var leftObj   = selectedItems.Where( ii => ((IOperationInfo)(ii.DataContext)).Left == adornerLeft ).FirstOrDefault();
			var topObj    = selectedItems.Where( ii => ((IOperationInfo)(ii.DataContext)).Top == adornerTop ).FirstOrDefault();
			var rightObj  = selectedItems.Where( ii => ii.DataContext is LogicalPage ? (((LogicalPage)(ii.DataContext)).FrameRect.BottomRight.X + ((LogicalPage)(ii.DataContext)).Left) == adornerRight : false ).FirstOrDefault();
			var bottomObj = selectedItems.Where( ii => ii.DataContext is LogicalPage ? (((LogicalPage)(ii.DataContext)).FrameRect.BottomRight.Y + ((LogicalPage)(ii.DataContext)).Top) == adornerBottom : false ).FirstOrDefault();
								
			// This is the offset from the bounding box's corner to the grabbed element, so the
			// ghost is placed with the grabbed page under its original position.
			var orgPosOffset = new Vector( ( (IOperationInfo)AssociatedObject.DataContext ).Left - adornerLeft,
										   ( (IOperationInfo)AssociatedObject.DataContext ).Top - adornerTop );

			// The canvas is stored as well as returned, because GetDropTarget later reads its
			// children.
			VisualSourceCanvas = CreateAdornerCanvas( selectedItems, adornerSize );

			Size ghostSize = GetApparentSize( leftObj, topObj, rightObj, bottomObj );

			var orgPos = OrgPos + orgPosOffset;

			return new DragAdorner( AdornerGrid, VisualSourceCanvas, 0.5, orgPos, ghostSize, IsViewRotate );
		}
		/// <summary>
		/// ドラッグする要素の集合からAdorner描画用のCanvasを作成する
		/// </summary>
		/// <param name="selectedItemCanvasList">ドラッグする要素</param>
		/// <param name="canvasSize">Canvasのサイズ</param>
		/// <returns>ドラッグで描画する要素Canvas</returns>
		protected override Canvas CreateAdornerCanvas( List<FrameworkElement> selectedItemCanvasList, Size canvasSize )
		{
			// The canvas is sized to the unscaled bounding box from CreateGhost.
			Canvas dataGridCanvas = new Canvas();
			dataGridCanvas.Width  = canvasSize.Width;
			dataGridCanvas.Height = canvasSize.Height;
			//MinTop・・・選択された要素のY位置の内、Yが最小である座標
			//MinLeft・・・選択された要素のX位置の内、Xが最小である座標
			var minTop  = selectedItemCanvasList.Min( canvas => ( canvas.DataContext as IOperationInfo )?.Top );
			// A null-conditional access makes the Min inputs nullable, so non-IOperationInfo items
			// are ignored. If every item is of that kind, the result is null and is replaced by 0.
			var minLeft = selectedItemCanvasList.Min( canvas => ( canvas.DataContext as IOperationInfo )?.Left );
			minTop  = minTop  ?? 0;
			minLeft = minLeft ?? 0;

			foreach( FrameworkElement canvas in selectedItemCanvasList ) //選択された要素ごとに・・・
			{
				if( canvas.DataContext is IOperationInfo ) //所もしも対象の要素がドラッグ・ドロップ可能な場合は・・・
				{
					var logic = canvas.DataContext as IOperationInfo;

					if( logic is LogicalPage )
					{
						// Only LogicalPage items get a rectangle. Any other dragged item leaves
						// the child count below DragDropData.Count, and GetDropTarget then finds
						// nothing.
						var colorBrush = new SolidColorBrush()
						{
							Opacity = 0.6,
							Color   = DragDropBehavior.GHOST_COLOR,
						};
						var tmpCanvasRectangle = new Rectangle();
						tmpCanvasRectangle.Width  = ((LogicalPage)logic).FrameRect.TopRight.X - ((LogicalPage)logic).FrameRect.TopLeft.X;
						tmpCanvasRectangle.Height = ((LogicalPage)logic).FrameRect.BottomLeft.Y - ((LogicalPage)logic).FrameRect.TopLeft.Y;
						tmpCanvasRectangle.Fill   = colorBrush;

						// Rectangles are positioned relative to the top-left-most item. For
						// example, Left 30 with minLeft 10 is drawn at 20.
						Canvas.SetLeft( tmpCanvasRectangle, logic.Left - minLeft.Value );
						Canvas.SetTop( tmpCanvasRectangle, logic.Top - minTop.Value );

						dataGridCanvas.Children.Add( tmpCanvasRectangle );
					}
				}

			}
			return dataGridCanvas;
		}
		/// <summary>
		/// 最少のAdorner矩形にぴったりなサイズを取得する
		/// </summary>
		/// <param name="leftEdgeObj">最左端に位置する要素</param>
		/// <param name="topEdgeObj">最上端に位置する要素</param>
		/// <param name="rightEdgeObj">最右端に位置する要素</param>
		/// <param name="bottomEdgeObj">最下端に位置する要素</param>
		/// <returns>Adornerのサイズ</returns>
		protected override Size GetApparentSize( FrameworkElement leftEdgeObj,
												 FrameworkElement topEdgeObj,
												 FrameworkElement rightEdgeObj,
												 FrameworkElement bottomEdgeObj )
		{
			// The size is only computed when the right and bottom edge items are pages. Otherwise
			// a zero Size is returned.
			if( rightEdgeObj?.DataContext is LogicalPage && bottomEdgeObj?.DataContext is LogicalPage )
			{
				var rightEleLogic  = (LogicalPage)rightEdgeObj.DataContext;
				var bottomEleLogic = (LogicalPage)bottomEdgeObj.DataContext;

				// The corners are first gathered in AssociatedObject's coordinates, then mapped
				// once into the window, so the size reflects the view's on-screen scaling.
				var currentWindow  = Window.GetWindow( RootElement );
				var topLeftOrg     = leftEdgeObj.TranslatePoint( new Point( 0, 0 ),
																 AssociatedObject );
				var rigtREnd       = rightEleLogic.FrameRect.BottomRight;
				var rightREnd      = rightEdgeObj.TranslatePoint( rigtREnd,
																 AssociatedObject );

				var topLeftOrg2    = topEdgeObj.TranslatePoint( new Point( 0, 0 ),
															    AssociatedObject );
				var bottomBEnd     = bottomEleLogic.FrameRect.BottomRight;
				var bottomBEnd2    = bottomEdgeObj.TranslatePoint( bottomBEnd,
																   AssociatedObject );

				var topLeft        = AssociatedObject.TranslatePoint( new Point( topLeftOrg.X,
																				 topLeftOrg2.Y ),
																		currentWindow );
				var bottomRight    = AssociatedObject.TranslatePoint( new Point( rightREnd.X,
																				 bottomBEnd2.Y ),
																	    currentWindow );

				// Math.Abs keeps the size positive when a rotated view maps the bottom-right
				// corner above or left of the top-left corner.
				return new Size( Math.Abs( bottomRight.X - topLeft.X ),
								 Math.Abs( bottomRight.Y - topLeft.Y ) );
			}

			return new Size();
		}
	}
}
