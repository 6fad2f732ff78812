/*
 * Lets the user reorder the favourites list by dragging an item onto another item's position. A
 * press selects and captures the item under the cursor. The following MouseLeftButtonDown records
 * the item's index, installs a low-level mouse hook and runs DoDragDrop, which blocks until the
 * drag ends. The drag event handlers are subscribed only for that span. DragEnter, DragOver and
 * DragLeave keep DropTargetItemIndex up to date, DragOver scrolls near the edges, and the hook
 * turns wheel input into scrolling. Drop moves the entry within ListBoxItemsSource. Afterwards the
 * hook is removed and the indexes are reset to -1.
 */
using EasyLayoutPrint.Utils;
using NativeMethods = EasyLayoutPrint.Utils.NativeMethods;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using Elp.Config;
using System.Windows.Input;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// お気に入り画面リストボックスドラッグ・ドロップ動作クラス
    /// </summary>
    public class FavoriteListDragDropBehavior : Behavior<ListBox>, IDisposable
    {
        #region プロパティ

        /// <summary>
        /// DropTargetItemIndex is -1 when the cursor is over no item or over the dragged item
        /// itself.
        /// </summary>
        public static readonly DependencyProperty DropTargetItemIndexProperty =
            DependencyProperty.Register( "DropTargetItemIndex",
                                        typeof( int ),
                                        typeof( FavoriteListDragDropBehavior ),
                                        new PropertyMetadata( -1 ) );
        /// <summary>
        /// リストボックスにセットされるアイテムソース
        /// </summary>
        public static readonly DependencyProperty ListBoxItemsSourceProperty =
            DependencyProperty.Register( "ListBoxItemsSource",
                                        typeof( ObservableCollection<FavoriteInfo> ),
                                        typeof( FavoriteListDragDropBehavior ),
                                        new PropertyMetadata( null ) );
        /// <summary>
        /// ドロップ先のアイテムのindex
        /// </summary>
        public int DropTargetItemIndex
        {
            get { return (int)GetValue( DropTargetItemIndexProperty ); }
            set { SetValue( DropTargetItemIndexProperty, value ); }
        }

        /// <summary>
        /// リストボックスにセットされるアイテムソース
        /// </summary>
        public ObservableCollection<FavoriteInfo> ListBoxItemsSource
        {
            // Drop moves entries in this collection using indexes taken from the ListBox's
            // ItemsSource, so both must refer to the same list.
            get { return (ObservableCollection<FavoriteInfo>)GetValue( ListBoxItemsSourceProperty ); }
            set { SetValue( ListBoxItemsSourceProperty, value ); }
        }

        #endregion プロパティ

        /// <summary>
        /// The ScrollViewer is found at load time. It stays null when none lies under the list's
        /// center, which turns off all drag scrolling.
        /// </summary>
        private ScrollViewer scrollViewer;

        /// <summary>
        /// The dragged item's index is -1 outside a drag. It is set only between StartDragProcess
        /// and EndDragProcess.
        /// </summary>
        int dragItemIndex = -1;
        /// <summary>
        /// The hook handle is non-zero only while DoDragDrop runs, or if the behavior is disposed
        /// before the hook is removed.
        /// </summary>
        IntPtr hHook = IntPtr.Zero;
        private bool disposed;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FavoriteListDragDropBehavior()
        {
            this.disposed = false;
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~FavoriteListDragDropBehavior()
        {
            this.Dispose( false );
        }

        /// <summary>
        /// アタッチ時の処理
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            // イベントの設定
            this.AssociatedObject.MouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
            this.AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
            this.AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        /// <summary>
        /// デタッチ時の処理
        /// </summary>
        protected override void OnDetaching()
        {
            this.scrollViewer = null;
            // イベントの解除
            this.AssociatedObject.MouseLeftButtonDown -= AssociatedObject_MouseLeftButtonDown;
            this.AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
            this.AssociatedObject.Loaded -= AssociatedObject_Loaded;
            base.OnDetaching();
        }

        /// <summary>
        /// リストボックスのロード時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void AssociatedObject_Loaded( object sender, RoutedEventArgs e )
        {
            // スクロールバーを取得
            this.scrollViewer = GetFirstUIElement<ScrollViewer>( new Point(this.AssociatedObject.ActualWidth / 2, this.AssociatedObject.ActualHeight / 2 ));
        }

        /// <summary>
        /// リストアイテムを選択中にマウスボタンが押されたときの処理(未選択のアイテムクリック時でも動く)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssociatedObject_PreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            // リストアイテムが取得出来たら・・・
            var listBoxItem = GetListBoxItem( e.GetPosition( this.AssociatedObject ) as Point? ?? new Point() );
            // Selecting the item in the preview phase makes SelectedItem refer to the pressed item
            // by the time MouseLeftButtonDown starts the drag.
            if( listBoxItem != null )
            {
                var item = listBoxItem;
                item.Focus();
                item.IsSelected = true;
                this.AssociatedObject.CaptureMouse();
            }

        }

        /// <summary>
        /// リストアイテムの上でマウスの左ボタンが押されたときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssociatedObject_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            var listBox = sender as ListBox;

            // リストアイテムにIndexが取得出来れば・・・(＝リストのどこにあるか)
            if( GetListBoxItem( e.GetPosition( this.AssociatedObject ) as Point? ?? new Point() ) != null )
            {

                if( listBox?.SelectedItem != null )
                {

                    // The index is -1 when ItemsSource is not an IList. Drop then makes no move.
                    var idx    = (AssociatedObject.ItemsSource as IList)?.IndexOf( listBox.SelectedItem ) ?? -1;
                    StartDragProcess( idx );

                    var wheelProc = new NativeMethods.HookProc( this.HookProc );
                    // The GCHandle keeps the delegate reachable while native code holds the hook,
                    // so it is not collected during the drag.
                    GCHandle gch  = GCHandle.Alloc( wheelProc );
                    IntPtr hInst  = NativeMethods.GetModuleHandle( null );
                    hHook         = NativeMethods.SetWindowsHookEx( (int)NativeMethods.HookType.WH_MOUSE_LL, (NativeMethods.HookProc)gch.Target, hInst, 0 );
                    // DoDragDrop blocks until the item is dropped or the drag is cancelled. The
                    // hook and the drag handlers are therefore active only during this call.
                    var effect    = DragDrop.DoDragDrop( listBox, listBox.SelectedItem, DragDropEffects.Move | DragDropEffects.Scroll );

                    if( hHook != IntPtr.Zero )
                    {
                        NativeMethods.UnhookWindowsHookEx( hHook );
                        hHook = IntPtr.Zero;
                    }
                    // Cleanup runs after every drag, so dragItemIndex and DropTargetItemIndex
                    // return to -1.
                    gch.Free();
                    EndDragProcess();
                }
            }
            // Capture is released on every press, including one that started no drag.
            this.AssociatedObject.ReleaseMouseCapture();
        }

        /// <summary>
        /// ドラッグ時リストアイテムにカーソルが進入したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssociatedObject_DragEnter( object sender, DragEventArgs e )
        {
            var newItem = GetListBoxItem( e.GetPosition( this.AssociatedObject ) as Point? ?? new Point() );
            UpdateDropTargetItem( newItem );

        }

        /// <summary>
        /// ドラッグ時リストアイテムからカーソルが退出したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssociatedObject_DragLeave( object sender, DragEventArgs e )
        {
            // ドロップ前移動対象をReset
            UpdateDropTargetItem( null );

        }

        /// <summary>
        /// ドラッグ時リストアイテムからウィンドウ外に退出したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssociatedObject_DragOver( object sender, DragEventArgs e )
        {
            var newItem = GetListBoxItem( e.GetPosition( this.AssociatedObject ) as Point? ?? new Point() );
            UpdateDropTargetItem( newItem );
            if( newItem != null )
            {
                if( this.scrollViewer != null &&
                    this.scrollViewer != null &&
                    this.scrollViewer.ScrollableHeight > 0 )
                {
                    double verticalOffset = this.scrollViewer.VerticalOffset;
                    // When the cursor is over the dragged item, DropTargetItemIndex is -1, so the
                    // dragged item's own index decides the scrolling.
                    int target            = this.DropTargetItemIndex != -1 ? this.DropTargetItemIndex : dragItemIndex;
                    // The arithmetic treats the offset and viewport as counts of items. newOffset
                    // is the target's row within the visible area.
                    double newOffset      = target - verticalOffset;
                    double scrollOffset   = this.scrollViewer.VerticalOffset;

                    // For example, with offset 5, a viewport of 6 and target 6, the row is 1,
                    // which is below 2, so the list scrolls up to 4. Target 10 gives row 5, which
                    // is above 3, so it scrolls down to 6. Target 0 never scrolls up.
                    if( target != 0 && newOffset < 2 )
                    {
                        scrollOffset -= 1;
                    }
                    else if( newOffset > this.scrollViewer.ViewportHeight - 3 )
                    {
                        scrollOffset += 1;
                    }
                    // A step past the top or past ScrollableHeight is dropped, and scrolling
                    // happens only when the offset actually changes.
                    if( scrollOffset >= 0 && scrollOffset <= this.scrollViewer.ScrollableHeight )
                    {
                        if( this.scrollViewer.VerticalOffset != scrollOffset )
                        {
                            this.scrollViewer.ScrollToVerticalOffset( scrollOffset );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ドラッグ＆ドロップ時リストアイテムにカーソルが入った時のプロセス
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssociatedObject_Drop( object sender, DragEventArgs e )
        {
            // ドロップ前移動対象を計算
            var dropItem = GetListBoxItem( e.GetPosition( this.AssociatedObject ) as Point? ?? new Point() );
            // The target is recomputed at the drop point instead of relying on the last DragOver.
            UpdateDropTargetItem( dropItem );

            // ドロップで移動するリストを取得
            if( -1 != dragItemIndex && -1 != this.DropTargetItemIndex )
            {
                var dragItem = this.ListBoxItemsSource[dragItemIndex];
                // The remove-then-insert order leaves the item at the target index in the new
                // list. For example, in A B C D E, dragging 1 onto 3 gives A C D E after the
                // removal and A C D B E after the insert.
                this.ListBoxItemsSource.RemoveAt( dragItemIndex );
                this.ListBoxItemsSource.Insert( this.DropTargetItemIndex, dragItem );
            }
        }

        #region hook

        /// <summary>
        /// マウスフック
        /// </summary>
        /// <param name="nCode"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        IntPtr HookProc( int nCode, IntPtr wParam, IntPtr lParam )
        {
            // Only nCode 0 carries a message to act on. Every message is still passed on by
            // CallNextHookEx below.
            if( nCode == 0 )
            {
                var msLLHookStruct  = (NativeMethods.MSLLHOOKSTRUCT)Marshal.PtrToStructure( lParam, typeof( NativeMethods.MSLLHOOKSTRUCT ) );
                var mouseAction     = wParam.ToInt32();

                if( mouseAction == (int)EasyLayoutPrint.Utils.NativeMethods.MouseAction.WM_MOUSEWHEEL ||
                    mouseAction == (int)EasyLayoutPrint.Utils.NativeMethods.MouseAction.WM_MOUSEHWHEEL )
                {
                    if( this.scrollViewer != null )
                    {
                        // The high word of mouseData is the signed wheel delta, in multiples of
                        // 120 per notch. A delta of 240 gives 2, which is negated to -2, so
                        // rolling forward scrolls up by two. Horizontal wheel messages also move
                        // the vertical offset.
                        int count       = ( msLLHookStruct.mouseData >> 16 ) / NativeMethods.WHEELDELTA * -1;

                        double offset   = this.scrollViewer.VerticalOffset + count;
                        this.scrollViewer.ScrollToVerticalOffset( offset );
                    }
                }
            }
            return NativeMethods.CallNextHookEx( hHook, nCode, wParam, lParam );
        }

        #endregion hook

        #region main

        private bool IsAssociatedObjectsItem( ListBoxItem item )
        {
            // IndexFromContainer returns -1 for containers not generated by this ListBox, so items
            // of a nested list are not taken as targets.
            return ( this.AssociatedObject.ItemContainerGenerator.IndexFromContainer( item, true ) >= 0 );
        }
        /// <summary>
        /// ドラッグ動作検知の開始処理
        /// </summary>
        /// <param name="dragItemIndex"></param>
        private void StartDragProcess( int dragItemIndex )
        {
            // The drag handlers are attached only for the drag started by this behavior, so other
            // drags over the list are ignored.
            this.AssociatedObject.DragEnter += AssociatedObject_DragEnter;
            this.AssociatedObject.DragOver += AssociatedObject_DragOver;
            this.AssociatedObject.Drop += AssociatedObject_Drop;
            this.AssociatedObject.DragLeave += AssociatedObject_DragLeave;

            this.dragItemIndex = dragItemIndex;
            ResetDropTargetItem();
        }
        /// <summary>
        /// ドラッグ動作検知終了処理
        /// </summary>
        private void EndDragProcess()
        {
            this.AssociatedObject.DragEnter -= AssociatedObject_DragEnter;
            this.AssociatedObject.DragOver -= AssociatedObject_DragOver;
            this.AssociatedObject.Drop -= AssociatedObject_Drop;
            this.AssociatedObject.DragLeave -= AssociatedObject_DragLeave;

            this.dragItemIndex = -1;
            ResetDropTargetItem();
        }
        /// <summary>
        /// ドロップ先アイテム情報のリセット処理
        /// </summary>
        private void ResetDropTargetItem()
        {
            DropTargetItemIndex = -1;
        }
        /// <summary>
        /// ドロップ先アイテム情報の更新処理
        /// </summary>
        /// <param name="newTarget"></param>
        private void UpdateDropTargetItem( ListBoxItem newTarget )
        {
            // The container's DataContext is the item itself, so its position in ItemsSource is
            // its index. A null target gives -1.
            int index = ( this.AssociatedObject.ItemsSource as IList )?.IndexOf( newTarget?.DataContext ) ?? -1; 
            // The dragged item's own position is not a target, so dropping an item onto itself
            // moves nothing.
            if( this.dragItemIndex == index )
            {
                index = -1;
            }
            this.DropTargetItemIndex = index;
        }
        /// <summary>
        /// ドラッグ動作検知対象の取得処理
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        private ListBoxItem GetListBoxItem( Point position )
        {
            return GetFirstUIElement<ListBoxItem>( position, IsAssociatedObjectsItem );
        }
        private T GetFirstUIElement<T>( Point position, Func<T, bool> checkFunc = null ) where T : UIElement
        {
            // The hit test starts at the deepest visual under the point. The loop then walks up to
            // the first ancestor of type T that passes checkFunc.
            var hitData = VisualTreeHelper.HitTest( this.AssociatedObject, position );
            if( hitData == null )
            {
                return null;
            }

            DependencyObject target = hitData.VisualHit;
            for( ; target != null ; target = VisualTreeHelper.GetParent( target ) )
            {
                if( target is T )
                {
                    if( checkFunc?.Invoke( (T)target ) ?? true )
                    {
                        break;
                    }
                }
            }
            // The result is null when no matching ancestor exists, because the loop then ends with
            // target null.
            return target as T;
        }

        #endregion main

        #region IDisposable実装
        protected virtual void Dispose( bool disposing )
        {
            if( disposed == false )
            {
                // This removes a hook still installed when the behavior is disposed or finalized.
                // The disposed flag makes repeated calls do nothing.
                if( hHook != IntPtr.Zero )
                {
                    NativeMethods.UnhookWindowsHookEx( hHook );
                    hHook = IntPtr.Zero;
                }

                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        #endregion IDisposable実装
    }
}
