/*
 * Indices 0 to 3 go clockwise from the top-left corner, filling an array of POINT_COUNT entries.
 */
namespace Elp.Defines
{
    public static class PointDefine
    {
        public const int POINT_COUNT = 4;
        public static readonly int LEFT_TOP_INDEX = 0;
        public static readonly int RIGHT_TOP_INDEX = 1;
        public static readonly int RIGHT_BOTTOM_INDEX = 2;
        public static readonly int LEFT_BOTTOM_INDEX = 3;
        public static readonly double SHIFT_POINT = 5.0d;
    }
}
