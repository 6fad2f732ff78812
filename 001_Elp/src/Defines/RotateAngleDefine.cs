/*
 * Names rotation angles in degrees and maps any whole-number angle into the range 0 to 359.
 */
namespace Elp.Defines
{
    public static class RotateAngleDefine
    {
        public const int ANGLE_0 = 0;
        public const int ANGLE_LEFT90 = -90;
        public const int ANGLE_RIGHT90 = 90;
        public const int ANGLE_180 = 180;
        public const int ANGLE_LEFT270 = -270;
        public const int ANGLE_RIGHT270 = 270;
        public const int ANGLE_360 = 360;

        /// <summary>
        /// The C# % operator keeps the sign of the dividend, so -450 % 360 is -90, and the loop
        /// adds 360 once to give 270. An input of 810 gives 90 directly. The loop runs at most
        /// once, because the remainder is always above -360.
        /// </summary>
        public static int ConvertAngle(int srcAngle)
        {
            int ret = srcAngle % ANGLE_360;
            for (; ret < 0; ret += ANGLE_360)
            { }

            return ret;
        }

    }
}
