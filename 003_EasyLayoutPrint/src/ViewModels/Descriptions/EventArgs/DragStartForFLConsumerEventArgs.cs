/*
 * Carries the start of a left-button drag for the frame layout, with a list of points instead of a
 * single start point.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace EasyLayoutPrint.ViewModels.Descriptions.EventArgs {
    /// <summary>
    /// MouseLeftButtonのイベント追跡時の引数コンテナ
    /// </summary>
    public class DragStartForFLConsumerEventArgs : DragStartEventArgs {
        /// <summary>
        /// ／<see cref="DragStartForFLConsumerEventArgs"/>のコンストラクタ
        /// </summary>
        /// <param name="e"><see cref="MouseButtonEventArgs"/>のインスタンス</param>
        /// <param name="dragItem">フレームバッファ上の対象アイテム</param>
        /// <param name="dragStartPosList">調整領域の判定に必要な座標を格納するリスト</param>
        public DragStartForFLConsumerEventArgs(MouseButtonEventArgs e, object dragItem, IList<Point> dragStartPosList)
                            : base(e, dragItem, new Point()) {
            // The base receives a default Point of (0, 0), so callers must read the start
            // positions from this list, not from the base start point.
            DragStartPosList = dragStartPosList;
        }

        public IList<Point> DragStartPosList { get; set; }
    }
}
