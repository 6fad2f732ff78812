/*
 * Lets the user reorder the job list by dragging an item in the ListBox and dropping it on another
 * item, which moves the entry in ListBoxItemsSource. A left press over an item captures the mouse.
 * The following button-down then runs a blocking DragDrop.DoDragDrop, with drag event handlers and
 * a low-level Windows mouse hook installed only for its duration. During the drag, DragOver tracks
 * the target index and scrolls near the viewport edges, while the hook turns wheel notches into
 * vertical scrolling. Dispose removes any hook still left installed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using Elp.Config;
using EasyLayoutPrint.Utils;
using NativeMethods = EasyLayoutPrint.Utils.NativeMethods;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// ドラッグドロップを行うためのBehavior
    /// </summary>
    public class JobListDragDropBehavior : Behavior<ListBox>, IDisposable
    {
        /// <summary>
        /// IsDragProcessingの依存関係プロパティ
        /// </summary>
        public static readonly DependencyProperty IsDragProcessingProperty
            = DependencyProperty.Register(nameof(IsDragProcessing), typeof(bool), typeof(JobListDragDropBehavior), new PropertyMetadata(false));

        /// <summary>
        /// DropTargetItemIndexの依存関係プロパティ
        /// </summary>
        public static readonly DependencyProperty DropTargetItemIndexProperty
            = DependencyProperty.Register(nameof(DropTargetItemIndex), typeof(int), typeof(JobListDragDropBehavior), new PropertyMetadata(-1));

        /// <summary>
        /// ListBoxItemsSourceの依存関係プロパティ
        /// </summary>
        public static readonly DependencyProperty ListBoxItemsSourceProperty
            = DependencyProperty.Register(nameof(ListBoxItemsSource), typeof(ObservableCollection<XpsFileManagement>), typeof(JobListDragDropBehavior));

        /// <summary>
        /// ドラッグ動作中フラグを取得する
        /// </summary>
        /// <remarks>IsDragProcessingの依存関係プロパティアクセサ</remarks>
        public bool IsDragProcessing
        {
            get => (bool)this.GetValue(IsDragProcessingProperty);
            set => this.SetValue(IsDragProcessingProperty, value);
        }
        /// <summary>
        /// ドロップ先のアイテム位置を取得する
        /// </summary>
        /// <remarks>DropTargetItemIndexの依存関係プロパティアクセサ</remarks>
        public int DropTargetItemIndex
        {
            // Stays -1 when the pointer is over no item, over another list's item, or over the
            // item being dragged.
            get => (int)this.GetValue(DropTargetItemIndexProperty);
            set => this.SetValue(DropTargetItemIndexProperty, value);
        }
        /// <summary>
        /// ListBoxに紐づけるソース項目を取得する
        /// </summary>
        /// <remarks>ListBoxItemsSourceの依存関係プロパティアクセサ</remarks>
        public ObservableCollection<XpsFileManagement> ListBoxItemsSource
        {
            // Drop moves entries in this collection using indexes taken from the ListBox's
            // ItemsSource, so both must be the same list in the same order.
            get => (ObservableCollection<XpsFileManagement>)GetValue(ListBoxItemsSourceProperty);
            set => SetValue(ListBoxItemsSourceProperty, value);
        }

        /// <summary>
        /// ドラッグアイテムの位置を保持する
        /// </summary>
        private int dragItemIndex = -1;
        /// <summary>
        /// フックハンドラを保持する
        /// </summary>
        private IntPtr hHook = IntPtr.Zero;
        /// <summary>
        /// 対象ListBoxのScrollViewer
        /// </summary>
        private ScrollViewer scrollViewer;
        /// <summary>
        /// 破棄フラグを保持する
        /// </summary>
        private bool disposed;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public JobListDragDropBehavior()
        {
            disposed = false;
        }

        /// <summary>
        /// <see cref="JobListDragDropBehavior" />のファイナライザ
        /// </summary>
        ~JobListDragDropBehavior()
        {
            // ファイナライザからはアンマネージリソースのみ解放する
            Dispose(false);
        }

        /// <summary>
        /// アタッチされた時の処理
        /// </summary>
        protected override void OnAttached()
        {
            // Only the press handlers and Loaded are wired here; the drag event handlers are added
            // per drag in StartDragProcess.
            base.OnAttached();

            // 対象ListBoxのEventHandler
            AssociatedObject.MouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        /// <summary>
        /// デタッチされた時の処理
        /// </summary>
        protected override void OnDetaching()
        {
            // スクロールビューアを解除する
            scrollViewer = null;
            // 対象ListBoxのEventHandler解除
            AssociatedObject.MouseLeftButtonDown -= AssociatedObject_MouseLeftButtonDown;
            // The drag event handlers are not removed here; EndDragProcess removes them after each
            // drag.
            AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
            AssociatedObject.Loaded -= AssociatedObject_Loaded;

            base.OnDetaching();
        }

        /// <summary>
        /// 対象のListBoxがレイアウトが完了した時のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元の対象</param>
        /// <param name="e">ルーテッドイベント引数</param>
        public void AssociatedObject_Loaded(object sender, RoutedEventArgs e )
        {
            // 対象ListBoxを含むScrollViewerを取得する
            scrollViewer = GetFirstUIElement<ScrollViewer>(
                    new Point(AssociatedObject.ActualWidth / 2, AssociatedObject.ActualHeight / 2));
        }

        /// <summary>
        /// 対象ListBoxの左ボタンダウン時のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元の対象</param>
        /// <param name="e">マウスボタンイベント引数</param>
        private void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only presses over this ListBox's own items can start a drag, and a press on a
            // CheckBox inside an item is left uncaptured.
            ListBoxItem target = GetListBoxItem(e.GetPosition(AssociatedObject));
            //ドラッグ対象が特定のコントロールでなければ
            CheckBox checkBox = GetFirstUIElement<CheckBox>(e.GetPosition(AssociatedObject));
            // Capture sends the following mouse input to the ListBox.
            if(null != target && null == checkBox)
            {
                // マウスをキャプチャする
                AssociatedObject.CaptureMouse();
            }
        }
        /// <summary>
        /// 対象ListBoxの左ボタンダウン時のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元の対象</param>
        /// <param name="e">マウスボタンイベント引数</param>
        private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A drag needs both an item under the pointer and a selected item.
            ListBox list = sender as ListBox;

            // 対象項目(子要素 Vistual)が取得できるなら処理をする
            if(null != GetListBoxItem(e.GetPosition(AssociatedObject)) && null != list?.SelectedItem)
            {
                //Mouseダウン時スタート
                StartDragProcess((AssociatedObject.ItemsSource as IList)?.IndexOf(list.SelectedItem) ?? -1);

                // マウスフックハンドラを設定する
                GCHandle gcHandle = GCHandle.Alloc((NativeMethods.HookProc)HookProc);
                // モジュールハンドルを取得する
                IntPtr hInst = NativeMethods.GetModuleHandle(null);
                // The GCHandle keeps the hook delegate reachable, so it is not collected while
                // Windows can still call it. Thread id 0 with WH_MOUSE_LL installs a low-level
                // hook for all mouse input, and the handle is freed only after the hook is
                // removed.
                hHook = NativeMethods.SetWindowsHookEx(
                        NativeMethods.WH_MOUSE_LL,(NativeMethods.HookProc)gcHandle.Target, hInst, 0);

                // ドラッグ処理を開始する
                DragDrop.DoDragDrop(list, list.SelectedItem, DragDropEffects.Move | DragDropEffects.Scroll);

                // マウスフックハンドラを解除する
                if (hHook != IntPtr.Zero)
                {
                    // DoDragDrop has returned by this point, after a drop or a cancel, so the hook
                    // is removed before the GCHandle is freed; Dispose also removes a hook left
                    // installed if this point is not reached.
                    NativeMethods.UnhookWindowsHookEx(hHook);
                    hHook = IntPtr.Zero;
                }
                gcHandle.Free();

                //Mouseアップ時
                EndDragProcess();
            }

            // マウスキャプチャーを解除する
            AssociatedObject.ReleaseMouseCapture();
        }

        /// <summary>
        /// 対象ListBoxが有効なドロップ エリア内に移動した時のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元の対象</param>
        /// <param name="e">ドラッグイベント引数</param>
        private void AssociatedObject_DragEnter(object sender, DragEventArgs e)
        {
            // DragEnter, DragOver, DragLeave and Drop are subscribed only between StartDragProcess
            // and EndDragProcess, so they react only during a drag started here.
            ListBoxItem target = GetListBoxItem(e.GetPosition(AssociatedObject));
            UpdateDropTargetItem(target);
        }

        /// <summary>
        /// 対象ListBoxが有効なドロップ エリア外に移動した時のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元の対象</param>
        /// <param name="e">ドラッグイベント引数</param>
        private void AssociatedObject_DragLeave(object sender, DragEventArgs e)
        {
            // Leaving the list clears the target, so releasing outside it moves nothing.
            UpdateDropTargetItem(null);
        }

        /// <summary>
        /// 対象ListBoxにドラッグ アイテムが移動したときのイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元の対象</param>
        /// <param name="e">ドラッグイベント引数</param>
        private void AssociatedObject_DragOver(object sender, DragEventArgs e)
        {
            // ドロップターゲットアイテムを更新する
            ListBoxItem target = GetListBoxItem(e.GetPosition(AssociatedObject));
            UpdateDropTargetItem(target);

            // ドラッグ アイテムが表示範囲の端に近づいた時にスクロールを行う
            if (null != target)
            {
                if (null != scrollViewer)
                {
                    // Scrolling applies only when the content is taller than the viewport.
                    if (0 < scrollViewer.ScrollableHeight)
                    {
                        double currentOffset = scrollViewer.VerticalOffset;
                        // Offsets are compared with item indexes here, so VerticalOffset and
                        // ViewportHeight are read as item counts; when the pointer is back over
                        // the dragged item, the drag index serves as the reference.
                        int baseOffsetIndex = DropTargetItemIndex != -1 ? DropTargetItemIndex : dragItemIndex;
                        double basePosition = baseOffsetIndex - currentOffset;

                        // スクロール位置を決める
                        double scrollOffset = scrollViewer.VerticalOffset;
                        // With VerticalOffset 5 and target index 6, basePosition is 1, below 2, so
                        // the list scrolls up to 4. Index 0 is excluded from scrolling up. With
                        // ViewportHeight 10, offset 5 and target 13, basePosition is 8, above 7,
                        // so it scrolls down to 6.
                        if( 0 != baseOffsetIndex && 2 > basePosition )
                        {
                            scrollOffset = currentOffset - 1;
                        }
                        else if( scrollViewer.ViewportHeight - 3 < basePosition )
                        {
                            scrollOffset = currentOffset + 1;
                        }

                        // スクロール処理
                        if (0 <= scrollOffset && scrollViewer.ScrollableHeight >= scrollOffset && scrollViewer.VerticalOffset != scrollOffset)
                        {
                            // Moves at most one unit per DragOver, only within 0 to
                            // ScrollableHeight, and only when the offset actually changes.
                            scrollViewer.ScrollToVerticalOffset(scrollOffset);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 対象ListBoxにドロップが発生したときのイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元の対象</param>
        /// <param name="e">ドラッグイベント引数</param>
        private void AssociatedObject_Drop(object sender, DragEventArgs e)
        {
            // ドロップターゲットアイテムを更新する
            ListBoxItem target = GetListBoxItem(e.GetPosition(AssociatedObject));
            // The target is recomputed at the drop point rather than taken from the last DragOver.
            UpdateDropTargetItem(target);

            // 移動元と移動先のどちらのアイテムも正常に取得できるか
            if (-1 != dragItemIndex && -1 != DropTargetItemIndex)
            {
                // アイテムを移動させる
                XpsFileManagement item = ListBoxItemsSource[dragItemIndex];
                // Take the list A B C D E. Dragging index 1 onto index 3 removes B, giving A C D
                // E, then inserts at 3, giving A C D B E, so a downward move lands after the
                // target. Dragging 3 onto 1 gives A D B C E, so an upward move lands before it.
                ListBoxItemsSource.RemoveAt(dragItemIndex);
                ListBoxItemsSource.Insert(DropTargetItemIndex, item);
            }
        }

        /// <summary>
        /// マウスメッセージフックプロシージャ
        /// </summary>
        /// <remarks>
        /// ドラッグ＆ドロップ中のマウスホイールスクロールを取る
        /// </remarks>
        /// <returns>フックの戻り値</returns>
        private IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // Only nCode 0 (HC_ACTION) carries a message to act on; every code is still passed on
            // below.
            if (0 == nCode)
            {
                // lParam points to the low-level mouse data, whose mouseData high word carries the
                // wheel delta.
                NativeMethods.MSLLHOOKSTRUCT msll = (NativeMethods.MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(NativeMethods.MSLLHOOKSTRUCT));

                // ホイール操作かチェックする
                int msg = (int)wParam;
                // Horizontal and vertical wheel messages both move the vertical offset.
                if(NativeMethods.WM_MOUSEHWHEEL == msg || NativeMethods.WM_MOUSEWHEEL == msg)
                {
                    // One forward notch puts +120 in the high word, and the shift on an int keeps
                    // its sign. Then 120 / 120 * -1 gives -1, so the offset moves up one unit.
                    // Deltas smaller than 120 give 0 and do not scroll.
                    if(null != scrollViewer)
                    {
                        // WHEELDELTA（120）で割ってスクロール量を何行分か調べる
                        int delta = (msll.mouseData >> 16) / NativeMethods.WHEELDELTA * -1;

                        // 取得したスクロール量を元にスクロール位置を計算する
                        double scrollOffset = scrollViewer.VerticalOffset + delta;

                        // スクロールを実行する
                        scrollViewer.ScrollToVerticalOffset(scrollOffset);
                    }                    
                }
            }
            // Every message is passed to the next hook, so wheel input is not swallowed.
            return NativeMethods.CallNextHookEx(hHook, nCode, wParam, lParam);
        }

        /// <summary>
        /// ドラックドロップ処理を開始する際の共通部分
        /// </summary>
        /// <param name="dragItemIndex">ドラッグ項目となるアイテムの位置</param>
        private void StartDragProcess(int dragItemIndex)
        {
            // ListBoxのEventHandler
            AssociatedObject.DragEnter += AssociatedObject_DragEnter;
            AssociatedObject.DragOver  += AssociatedObject_DragOver;
            AssociatedObject.Drop      += AssociatedObject_Drop;
            AssociatedObject.DragLeave += AssociatedObject_DragLeave;

            IsDragProcessing = true;
            // This is -1 when ItemsSource is not an IList, in which case Drop moves nothing.
            this.dragItemIndex = dragItemIndex;
            ResetDropTargetItem();
        }

        /// <summary>
        /// ドラックドロップ処理を終了する際の共通部分
        /// </summary>
        private void EndDragProcess()
        {
            // ListBoxのEventHandler解除
            AssociatedObject.DragEnter -= AssociatedObject_DragEnter;
            AssociatedObject.DragOver -= AssociatedObject_DragOver;
            AssociatedObject.Drop -= AssociatedObject_Drop;
            AssociatedObject.DragLeave -= AssociatedObject_DragLeave;

            // Restores the idle state: flag false, no drag index and no target.
            IsDragProcessing = false;
            dragItemIndex = -1;
            ResetDropTargetItem();
        }

        /// <summary>
        /// ドロップ対象のアイテムの情報をリセットする
        /// </summary>
        private void ResetDropTargetItem()
        {
            DropTargetItemIndex = -1;
        }

        /// <summary>
        /// 対象ListBoxのドロップ対象となっているListBoxItemを更新する
        /// </summary>
        /// <param name="newTarget">新しくドロップ対象となっているListBoxItem</param>
        private void UpdateDropTargetItem(ListBoxItem newTarget)
        {
            // 新しくドロップ対象となっている対象項目(子要素 Vistual)の位置を取得する
            int dropTargetItemIndex = (AssociatedObject.ItemsSource as IList)?.IndexOf(newTarget?.DataContext) ?? -1;

            // ソースアイテムだった時はドロップ位置を未設定にする
            if(dragItemIndex == dropTargetItemIndex)
            {
                // Pointing back at the dragged item counts as no target, so a drop there leaves
                // the list as it is.
                dropTargetItemIndex = -1;
            }

            // A null target looks up a null DataContext, which gives -1 unless the source list
            // holds a null entry.
            DropTargetItemIndex = dropTargetItemIndex;
        }

        /// <summary>
        /// 対象ListBoxの指定座標にある対象ItemのListBoxItemを取得する
        /// </summary>
        /// <param name="position">指定座標</param>
        /// <returns>取得したListBoxItem</returns>
        private ListBoxItem GetListBoxItem(Point position)
        {
            // Filtering by IsAssociatedObjectsItem skips ListBoxItems that belong to a list nested
            // inside an item.
            return GetFirstUIElement<ListBoxItem>(position, IsAssociatedObjectsItem);
        }

        /// <summary>
        /// 対象ListBox指定座標の配下にある対象型の最初のUIElementを取得する
        /// </summary>
        /// <typeparam name="T">対象の型</typeparam>
        /// <param name="position">指定座標</param>
        /// <param name="checkFunc">取得するTかを確認する関数</param>
        /// <returns>取得したUIElement</returns>
        private T GetFirstUIElement<T>(Point position, Func<T, bool> checkFunc = null) where T : UIElement
        {
            // 指定座標のヒットテストを行う
            HitTestResult hitTestResult = VisualTreeHelper.HitTest(AssociatedObject, position);
            // A point where the ListBox renders nothing gives no hit, so callers get null.
            if(null == hitTestResult)
            {
                return null;
            }

            // 指定した型になるまで取得するループ
            DependencyObject targetComponent = hitTestResult.VisualHit;
            // Walks up from the hit visual through its parents, possibly past the ListBox itself,
            // until an element of type T passes checkFunc.
            while (null != targetComponent)
            {
                // 指定した型か確認する
                if (targetComponent is T)
                {
                    // 更に指定がある場合はその確認をし、合致するならループを抜ける
                    if (null == checkFunc || checkFunc((T)targetComponent))
                    {
                        break;
                    }
                }
                // 次の要素を取得していく
                targetComponent = VisualTreeHelper.GetParent(targetComponent);
            }

            // Reaching the root without a match leaves targetComponent null, so null is returned.
            return targetComponent as T;
        }

        /// <summary>
        /// 対象アイテムが対象ListBoxに含まれるかを返す
        /// </summary>
        /// <param name="item">確認する対象アイテム</param>
        /// <returns>対象ListBoxに含まれているならTrueを返す</returns>
        private bool IsAssociatedObjectsItem(ListBoxItem item)
        {
            // IndexFromContainer returns -1 for containers this ListBox did not generate.
            return AssociatedObject.ItemContainerGenerator.IndexFromContainer(item, true) >= 0;
        }

        #region IDisposable の実装

        /// <summary>
        /// リソースを解放する
        /// </summary>
        /// <param name="disposing">リソースの解放を呼び出したタイプを指定</param>
        protected virtual void Dispose(bool disposing)
        {
            // このインスタンスが既に破棄されていないか確認する
            if (!disposed)
            {
                // フックハンドラが有る場合は解除する
                if (hHook != IntPtr.Zero)
                {
                    // Runs from both Dispose and the finalizer; the disposed flag makes later
                    // calls do nothing.
                    NativeMethods.UnhookWindowsHookEx(hHook);
                    hHook = IntPtr.Zero;
                }

                // このインスタンスが破棄されたことを記しておく
                disposed = true;
            }
        }

        /// <summary>
        /// オブジェクトの解放を要求する
        /// </summary>
        public void Dispose()
        {
            // リソースを解放する
            Dispose(true);

            // このオブジェクトのファイナライザの呼び出しを抑止する。
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
