namespace EasyLayoutPrint.ViewModels.Defines {
    /// <summary>
    /// ViewRotateButtonで使用する定義
    /// </summary>
    public class ViewRotateDefine {
        /// <summary>
        /// 0は回転しない(デフォルト)
        /// </summary>
        public static readonly int VIEW_DEFAULT_ANGLE = 0;

        /// <summary>
        /// 回転させる角度(-)
        /// </summary>
        public static readonly int VIEW_ROTATED_ANGLE = -90;

        /// <summary>
        /// ロールペーパー座標係数(正)
        /// </summary>
        public static readonly int ROLLPAPER_POSI_COEF = 1;
        /// <summary>
        /// ロールペーパー座標係数(負)
        /// </summary>
        public static readonly int ROLLPAPER_NEGA_COEF = -1;
    }
}
