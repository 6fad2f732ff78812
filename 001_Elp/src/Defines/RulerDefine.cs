/*
 * Ruler constants shared by every unit, plus an abstract per-unit description that the factory
 * picks by size unit type. Subclasses supply step sizes, the label format and the pixel
 * conversions. The two inch constants give 96 / 25.4, about 3.78 pixels per millimetre.
 */
using Elp.Util;

namespace Elp.Defines
{
    public abstract class RulerDefine
    {
        // 1インチ：96ピクセル
        public const double PIXEL_PER_INCH = 96;
        // 1インチ：25.4ミリメートル
        public const double MILLI_PER_INCH = 25.4;
        public const double DecimatingRulerSpacing = 10;
        /// <summary>
        /// デフォルトの太い目盛りの間隔
        /// </summary>
        public const int DefaultBigScaleSpacingLineNum = 5;

        public abstract double SMALL_STEP_DEFAULT { get; }
        public abstract double BIG_STEP_DEFAULT { get; }
        public abstract double STEP_ZOOM_BOUNDARY { get; }
        public abstract string SCALE_FORMAT { get; }
        public const double MarksLocationUpBigScaleHeight = 2;
        public const double MarksLocationDownBigScaleHeight = 1.5;
        public const double MinScaleTextNumPixel = 755.9055118110236;

        /// <summary>
        /// Returns a new instance on every call. Any unit type other than Inch or Millimeter yields
        /// null.
        /// </summary>
        public static RulerDefine GetRulerDefineInstance(Elp.Util.SizeUnitTypes unitType)
        {
            switch (unitType)
            {
                case SizeUnitTypes.Inch:
                    return new RulerInchDefine();
                case SizeUnitTypes.Millimeter:
                    return new RulerMillimeterDefine();
                default:
                    return null;
            }
        }

        /// <summary>
        /// 指定されたpixel値から表示上の見かけのpixel値を算出します。
        /// </summary>
        public abstract double PixelToType(double pixel);
        /// <summary>
        /// 指定されたstep値から画面表示上のpixel値に変換します。
        /// </summary>
        public abstract double StepToPixel(double step);
        /// <summary>
        /// 指定された値を単位に合わせた形式に丸めます。
        /// </summary>
        public abstract double CeilingValueTypeFormat(double value);
    }
}
