/*
 * Length units. The views' other spellings are aliases: every metric spelling is Millimeter.
 */
namespace Elp.Util
{
    /// <summary>
    /// 単位
    /// </summary>
    public enum SizeUnitTypes
    {
        Inch,
        Millimeter,
        Micrometer,
        Pixel,
        POINT,
        None,
        INCH = Inch,
        inch = Inch,
        MILLIMETER = Millimeter,
        MilliMeter = Millimeter,
        Millimeters = Millimeter,
        Milimeter = Millimeter,
        Milli = Millimeter,
        MM = Millimeter,
        Mm = Millimeter,
        mm = Millimeter,
        Centimeter = Millimeter,
        PX = Pixel,
    }
}
