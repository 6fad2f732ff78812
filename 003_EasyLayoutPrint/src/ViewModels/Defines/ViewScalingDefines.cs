/*
 * Holds the numbers the view zoom works with: the millimetre-to-pixel factor, page counts for
 * fitting pages, the 10 to 400 percent zoom range, the wheel step sizes, and the labels of the
 * fixed zoom choices. Using the factor, an A4 width of 210 mm becomes about 793.7 px. The fixed
 * choices run from 400 down to 10 percent, matching MIN_VALUE and MAX_VALUE. Their labels are
 * formatted from STFScaleFormat once, when the class loads, so a later culture change leaves them
 * as they were.
 */
using EasyLayoutPrint.Properties;
using System.Collections.Generic;

namespace EasyLayoutPrint.ViewModels.Defines {
    /// <summary>
    /// ViewScalingで使用する各種定義
    /// </summary>
    public static class ViewScalingDefines {
        /// <summary>
        /// 1mm = 3.7795275590551185dot(px)
        /// </summary>
        public static readonly double ONE_DOT_PER_MILLI = 3.7795275590551185d;

        /// <summary>
        /// Scaling計算に使用する最低ページ数
        /// </summary>
        public static readonly int DEFAULT_SCALING_MIN_PAGE_COUNT = 3;

        /// <summary>
        /// This divisor is stored separately from DEFAULT_SCALING_MIN_PAGE_COUNT, although both are
        /// 3, so changing one leaves the other as it is.
        /// </summary>
        public static readonly int LAST_PAGE_VIEW_RANGE_DIVISION_VALUE = 3;

        /// <summary>
        /// A count of 2, held as its own constant for the full-height calculation.
        /// </summary>
        public static readonly int CALC_FULL_HEIGHT_PAGE_COUNT = 2;

        /// <summary>
        /// Viewezoomの最小値(%)
        /// </summary>
        public static readonly int MIN_VALUE = 10;

        /// <summary>
        /// Viewezoomの最大値(%)
        /// </summary>
        public static readonly int MAX_VALUE = 400;

        /// <summary>
        /// マウスホイールスクロールでズームする値
        /// </summary>
        public static readonly int WHEEL_STEP_VALUE = 15;

        /// <summary>
        /// マウスホイールスクロールでズームする値(1桁 境界値)
        /// </summary>
        public static readonly int WHEEL_STEP_VALUE_LOW = 10;

        /// <summary>
        /// マウスホイールスクロールでズームする値(3桁 境界値)
        /// </summary>
        public static readonly int WHEEL_STEP_VALUE_BORDER = 100;

        /// <summary>
        /// ViewZoomで使用する【自動】を除いた文字列と、ViewScalingTypes列挙型の対訳を定義
        /// </summary>
        public static readonly Dictionary<ViewScalingTypes, string> ViewScalingDic
            = new Dictionary<ViewScalingTypes, string>() {
                {ViewScalingTypes.FitWidth, Resources.COBFitWidth},
                {ViewScalingTypes.Overall, Resources.COBOverall},
                {ViewScalingTypes.FourHundred, string.Format(Resources.STFScaleFormat, 400)},
                {ViewScalingTypes.TwoHundred, string.Format(Resources.STFScaleFormat, 200)},
                {ViewScalingTypes.OnHundredFifty, string.Format(Resources.STFScaleFormat, 150)},
                {ViewScalingTypes.OneHundred, string.Format(Resources.STFScaleFormat, 100)},
                {ViewScalingTypes.SeventyFive, string.Format(Resources.STFScaleFormat, 75)},
                {ViewScalingTypes.Fifty, string.Format(Resources.STFScaleFormat, 50)},
                {ViewScalingTypes.TwentyFive, string.Format(Resources.STFScaleFormat, 25)},
                {ViewScalingTypes.Ten, string.Format(Resources.STFScaleFormat, 10)}
            };
    }
}
