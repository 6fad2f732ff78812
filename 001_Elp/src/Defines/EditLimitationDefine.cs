/*
 * Sets the bounds that editing keeps. Trimming and resizing lengths are given in millimetres and
 * converted to pixels once by SizeUnitConvertUtil when the class initializes; poster mode allows
 * ten times the normal maximum, 30000 mm against 3000 mm. The inch limits are rounded millimetre
 * limits, e.g. 10 mm / 25.4 ≈ 0.39 in and 30 mm ≈ 1.18 in.
 */
using Elp.Util;
using System.Windows;

namespace Elp.Defines
{
    /// <summary>
    /// 各種編集の制限値
    /// </summary>
    public static class EditLimitationDefine
    {
        /// <summary>
        /// 自動配置のオブジェクト間隔
        /// </summary>
        public const double OBJECT_AUTO_PLACEMENT_COEFF = 100;

        /// <summary>
        /// リサイズハンドラマージン
        /// </summary>
        public const double RESIZE_HANDLER_MARGIN_MIN = 0.5;

        /// <summary>
        /// トリミングの最小値
        /// </summary>
        public static readonly double TRIMMING_LENGTH_MIN = SizeUnitConvertUtil.ConvertToPixel(10, SizeUnitTypes.Millimeter);

        /// <summary>
        /// トリミングの最大値
        /// </summary>
        public static readonly double TRIMMING_LENGTH_MAX = SizeUnitConvertUtil.ConvertToPixel(3000, SizeUnitTypes.Millimeter);

        /// <summary>
        /// トリミングの最大値（ポスター印刷時）
        /// </summary>
        public static readonly double TRIMMING_LENGTH_MAX_POSTER = SizeUnitConvertUtil.ConvertToPixel(30000, SizeUnitTypes.Millimeter);

        /// <summary>
        /// リサイズの最小値
        /// </summary>
        public static readonly double RESIZE_LENGTH_MIN = SizeUnitConvertUtil.ConvertToPixel(10, SizeUnitTypes.Millimeter);

        /// <summary>
        /// リサイズの最大値
        /// </summary>
        public static readonly double RESIZE_LENGTH_MAX = SizeUnitConvertUtil.ConvertToPixel(3000, SizeUnitTypes.Millimeter);

        /// <summary>
        /// リサイズの最大値（ポスター印刷時）
        /// </summary>
        public static readonly double RESIZE_LENGTH_MAX_POSTER = SizeUnitConvertUtil.ConvertToPixel(30000, SizeUnitTypes.Millimeter);

        /// <summary>論理ページにオブジェクトをドラッグした時のマージン</summary>
        public static readonly double OBJECT_OVERLAP_LOGICALPAGE_MIN = SizeUnitConvertUtil.ConvertToPixel(10, SizeUnitTypes.Millimeter);

        /// <summary>論理ページのデフォルト初期原点</summary>
        public static readonly Point OBJECT_DEFOULT_POS = new Point(0, 0);

        /// <summary>ポスター分割数</summary>
        public const int PosterSplitMinCount = 1;
        /// <summary>
        /// The split count bounds run from 1 to 10.
        /// </summary>
        public const int PosterSplitMaxCount = 10;

        /// <summary>ポスター分割の隙間量</summary>
        public const int GapQuantityMinMicro = 0;
        /// <summary>
        /// The gap bounds are in micrometres, 0 to 300000 µm (0 to 300 mm), while the default below
        /// is in millimetres. Multiply the default by 1000 before comparing: 15.0 mm is 15000 µm,
        /// which is inside the range.
        /// </summary>
        public const int GapQuantityMaxMicro = 300000;
        public const double GapQuantityDefaultMilli = 15.0;

        /// <summary>グルー幅の最小値（ミリ）</summary>
        public const double GlueWidthMinMilliValue = 10.0;
        /// <summary>グルー幅の最小値（インチ）</summary>
        public const double GlueWidthMinInchValue = 0.39;
        /// <summary>OFF時のグルー幅の最小値（ミリ）</summary>
        public const double GLUEWIDTH_MIN_MILLI_GLUEOFF = 0.0;
        /// <summary>OFF時のグルー幅の最小値（インチ）</summary>
        public const double GLUEWIDTH_MIN_INCH_GLUEOFF = 0.0;

        /// <summary> 最小マージン時の追加マージン値 </summary>
        public const double BORDERLESS_MARGIN_VALUE = 0.0;

        /// <summary> XPSフォルダのポーリング間隔 </summary>
        public const int POLLING_XPSFOLDER_INTERVAL = 500;

        /// <summary> ノドの値の最小値 mm </summary>
        public const double GutterMinSize = 0.0;

        /// <summary> ノドの値の最大値 mm </summary>
        public const double GutterMaxMilliSize = 30.0;
        /// <summary> ノドの値の最大値 inch </summary>
        public const double GutterMaxInchSize = 1.18;

        /// <summary> オブジェクト積み上げ時のオフセット値 </summary>
        public const double DROP_STACK_OBJECT_OFFSET = 30.0;

        /// <summary>
        /// デフォルトのオブジェクトの移動量
        /// </summary>
        public static readonly double OBJECT_MOVE_AMOUNT_MIN = 1;
        /// <summary>
        /// These move amounts are static readonly, not const, so other assemblies read their values
        /// at run time instead of keeping copies made when they were built. OFFSET 5 sits between
        /// MIN 1 and MAX 50.
        /// </summary>
        public static readonly double OBJECT_MOVE_AMOUNT_OFFSET = 5;
        public static readonly double OBJECT_MOVE_AMOUNT_MAX = 50;

        /// <summary> EPPEの最大待ち時間(ms)</summary>
        public const int MAX_WAIT_TIME_EPPE = 60000;
    }
}
