/*
 * Holds equal width and height offsets for dragging objects across n-in-1 logical pages.
 */
namespace Elp.Defines
{
    /// <summary>
    /// n in 1 定数定義を纏めたクラス。
    /// </summary>
    public class Nin1Define
    {
        /// <summary>
        /// オブジェクトをドラッグアンドドロップして複数ページにまたがった時に発動するしきい値の定数
        /// </summary>
        public static readonly double NIN1_LOGICALPAGE_OFFSET_WIDTH = 11.20;
        public static readonly double NIN1_LOGICALPAGE_OFFSET_HEIGHT = 11.20;
    }

}
