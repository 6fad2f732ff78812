/*
 * Compares doubles with an absolute tolerance and rounds them to a given number of decimal places.
 * Each rounding rule treats positive and non-positive values as mirror images about zero. The
 * strict comparisons first rule out near-equality through SafeEquals, so values within the
 * tolerance count as neither less nor more.
 */
using System;

namespace Elp.Util
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// Default tolerance for SafeEquals; SafeLessThan and SafeMoreThan always use this value.
        /// </summary>
        public const double Threshold = 1e-5;
        public const int AllowDigits = 5;

        /// <summary>
        /// Base of the scaling coefficient 10^digits used by the rounding methods.
        /// </summary>
        private const int CarryNum = 10;

        /// <summary>
        /// 値が等しいか判定する
        /// </summary>
        /// <param name="self">この値と等しいか判定する</param>
        /// <param name="obj">判定する値</param>
        /// <param name="threshold">許容値</param>
        /// <returns>等しければtrue</returns>
        public static bool SafeEquals(this double self, double obj, double threshold = Threshold)
        {
            // The bound is inclusive: 1.0 and 1.000004 are equal under the default tolerance.
            return Math.Abs(self - obj) <= threshold;
        }

        /// <summary>
        /// ゆるい値の比較(SafeLessThan) を行う
        /// 許容値以内であればfalseを返却
        /// </summary>
        /// <param name="self">この値より</param>
        /// <param name="obj">判定する値</param>
        /// <returns></returns>
        public static bool SafeLessThan(this double self, double obj)
        {
            // For example, 0.999999 against 1.0 is within tolerance, so this returns false rather
            // than true.
            if (self.SafeEquals(obj))
            {
                return false;
            }

            return self < obj;
        }

        /// <summary>
        /// ゆるい値の比較(SafeMoreThan) を行う
        /// 許容値以内であればfalseを返却
        /// </summary>
        /// <param name="self">この値より</param>
        /// <param name="obj">判定する値</param>
        /// <returns></returns>
        public static bool SafeMoreThan(this double self, double obj)
        {
            // For example, 1.000001 against 1.0 is within tolerance, so this returns false rather
            // than true.
            if (self.SafeEquals(obj))
            {
                return false;
            }

            return self > obj;
        }

        /// <summary>
        /// 指定した小数点以下桁数で切り捨てる（四捨五入で繰り上がってしまったため)
        /// </summary>
        /// <param name="self">対象の値</param>
        /// <param name="digits">桁数</param>
        /// <returns>丸められた値</returns>
        public static double ToRoundDown(this double self, int digits)
        {
            // digits 2 gives 100; a negative digits value gives 0.1, 0.01 and so on, which rounds
            // to tens, hundreds and so on.
            double coefficient = Math.Pow(CarryNum, digits);
            // Truncates toward zero: 1.239 at 2 digits gives floor(123.9)/100 = 1.23, and -1.239
            // gives ceiling(-123.9)/100 = -1.23.
            if (self > 0)
            {
                return Math.Floor(self * coefficient) / coefficient;
            }
            else
            {
                return Math.Ceiling(self * coefficient) / coefficient;
            }
        }

        /// <summary>
        /// 指定した小数点以下桁数で切り上げる
        /// </summary>
        /// <param name="self">対象の値</param>
        /// <param name="digits">桁数</param>
        /// <returns>丸められた値</returns>
        public static double ToRoundUp(this double self, int digits = 0)
        {
            double coefficient = Math.Pow(CarryNum, digits);
            // Rounds away from zero: 1.231 at 2 digits gives ceiling(123.1)/100 = 1.24, and -1.231
            // gives floor(-123.1)/100 = -1.24.
            if (self > 0)
            {
                return Math.Ceiling(self * coefficient) / coefficient;
            }
            else
            {
                return Math.Floor(self * coefficient) / coefficient;
            }
        }

        /// <summary>
        /// 指定した小数点以下桁数で四捨五入する
        /// </summary>
        /// <param name="self">対象の値</param>
        /// <param name="digits">桁数</param>
        /// <returns>丸められた値</returns>
        public static double ToHalfAdjust(this double self, int digits)
        {
            double coefficient = Math.Pow(CarryNum, digits);
            // Halves round away from zero: 1.25 at 1 digit gives floor(12.5 + 0.5)/10 = 1.3, and
            // -1.25 gives ceiling(-12.5 - 0.5)/10 = -1.3.
            if (self > 0)
            {
                return Math.Floor((self * coefficient) + 0.5) / coefficient;
            }
            else
            {
                return Math.Ceiling((self * coefficient) - 0.5) / coefficient;
            }
        }

        /// <summary>
        /// 指定した小数点以下桁数で四捨五入する（float）
        /// </summary>
        public static double ToHalfAdjust(this float self, int digits) => ((double)self).ToHalfAdjust(digits);

        /// <summary>
        /// 値の入れ替えを行う
        /// </summary>
        /// <param name="replaceArgsLeft"></param>
        /// <param name="replaceArgsRight"></param>
        public static void Swap(this ref double replaceArgsLeft, ref double replaceArgsRight)
        {
            double tmp = replaceArgsLeft;
            replaceArgsLeft = replaceArgsRight;
            replaceArgsRight = tmp;
        }
    }
}
