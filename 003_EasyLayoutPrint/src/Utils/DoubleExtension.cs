/*
 * Compares doubles by their absolute difference against a tolerance, with a fixed default
 * tolerance when none is given.
 */
using System;

namespace EasyLayoutPrint.Utils
{
    public static class DoubleExtension
    {
        public static readonly double DOBULE_TOLERANCE = 4.94E-322;
        /// <summary>
        /// 許容誤差を考慮したdouble値の等値比較を行います
        /// </summary>
        /// <param name="a">double 値</param>
        /// <param name="b">double 値</param>
        /// <returns>bool</returns>
        public static bool IsEqualsWithTolerance(double a, double b)
        {
            return IsEqualsWithTolerance(a, b, DOBULE_TOLERANCE);
        }

        /// <summary>
        /// 許容誤差を指定して、double値の等値比較を行います
        /// </summary>
        /// <param name="a">double 値</param>
        /// <param name="b">double 値</param>
        /// <param name="tolerance">許容誤差</param>
        /// <returns>bool</returns>
        public static bool IsEqualsWithTolerance(double a, double b, double tolerance)
        {
            // Example: 0.1 + 0.2 and 0.3 differ by about 5.6E-17, far above the default, so they
            // compare unequal. NaN on either side always gives false.
            return Math.Abs(a - b) <= tolerance;
        }

    }
}
