/*
 * Converts lengths between WPF pixels at a fixed 96 per inch and inches, millimetres and
 * micrometres, using 2.54 cm per inch. ConvertFromPixel and ConvertToPixel go through inches, and
 * the micrometre methods pivot on micrometres. The ToOneTenthMm family turns pixels into counts of
 * 0.1 mm, cut through DoubleExtensions.ToRoundDown, Math.Floor or Math.Ceiling. A unit that no
 * switch handles yields 0. GetAccuracy supplies the display decimal places for each unit.
 */
using System;

namespace Elp.Util
{
    /// <summary>
    /// 寸法単位の変換クラスです。
    /// </summary>
    public static class SizeUnitConvertUtil
    {
        /// <summary>DPI</summary>
        public const double DOT_PER_INCH = 96.0;
        /// <summary>１インチのサイズ</summary>
        public const double INCH_SIZE = 2.54;
        /// <summary>センチサイズ</summary>
        public const double CENTI_SIZE = 10;
        /// <summary>マイクロ→ミリの変換桁数</summary>
        public const double MICRO_TO_MILLI = 0.001;
        /// <summary>ミリ→メーターの変換桁数</summary>
        public const double MILLI_TO_METRE = 0.001;
        /// <summary>値表示で丸め込む少数の単位。0.01インチ単位</summary>
        public const double INCH_DECIMAL_VIEW_DIGIT = 0.01;
        /// <summary>値表示で丸め込む少数の桁数。2桁</summary>
        public const int INCH_DIGIT = 2;
        /// <summary>値表示で丸め込む少数の単位。0.1ミリ単位</summary>
        public const double MILLI_DECIMAL_VIEW_DIGIT = 0.1;
        /// <summary>値表示で丸め込む少数の桁数</summary>
        public const int MILLI_DIGIT = 1;
        /// <summary>値表示で丸め込む少数の単位。1単位</summary>
        public const double DEFAULT_DECIMAL_VIEW_DIGIT = 1;

        /// <summary>
        /// 値をピクセルから該当の寸法単位に変換します。
        /// </summary>
        public static double ConvertFromPixel(this double value, SizeUnitTypes destinationTypes)
        {
            // result starts at 0, so a SizeUnitTypes value without a case returns 0 instead of
            // throwing.
            double result = 0;

            switch (destinationTypes)
            {
                case SizeUnitTypes.Inch:
                    {
                        result = value / DOT_PER_INCH;
                        break;
                    }
                case SizeUnitTypes.Millimeter:
                    {
                        // Pixels become inches, then centimetres, then millimetres: 96 px gives 1
                        // in, then 2.54 cm, then 25.4 mm.
                        result = value / DOT_PER_INCH * INCH_SIZE * 10;
                        break;
                    }
                case SizeUnitTypes.Micrometer:
                    {
                        // Same path scaled by 10000 from centimetres: 96 px gives 25400 µm.
                        result = value / DOT_PER_INCH * INCH_SIZE * 10000;
                        break;
                    }
                default:
                    break;
            }

            return result;
        }
        /// <summary>
        /// ドット数を送り高さコードに変換します。
        /// </summary>
        public static double ToOneTenthMm(double pixel)
        {
            // 切り下げ処理を行う
            return DoubleExtensions.ToRoundDown(pixel / DOT_PER_INCH * INCH_SIZE * CENTI_SIZE * CENTI_SIZE, 5);
        }
        /// <summary>
        /// ドット数を送り高さコードに変換します。(Floor)
        /// </summary>
        public static double ToOneTenthMmFloor(double pixel)
        {
            // Multiplying pixels by 254/96 gives tenths of a millimetre, and Floor drops the
            // fraction. Example: 10 px is 26.458..., which becomes 26 here and 27 in the Ceiling
            // variant.
            return Math.Floor(pixel / DOT_PER_INCH * INCH_SIZE * CENTI_SIZE * CENTI_SIZE);
        }
        /// <summary>
        /// ドット数を送り高さコードに変換します。(Ceiling)
        /// </summary>
        public static double ToOneTenthMmCeiling(double pixel)
        {
            return Math.Ceiling(pixel / DOT_PER_INCH * INCH_SIZE * CENTI_SIZE * CENTI_SIZE);
        }
        /// <summary>
        /// 値を該当の寸法単位からピクセルに変換します。
        /// </summary>
        public static double ConvertToPixel(double value, SizeUnitTypes originalTypes)
        {
            double result = 0;

            switch (originalTypes)
            {
                case SizeUnitTypes.Inch:
                    {
                        result = value * DOT_PER_INCH;
                        break;
                    }
                case SizeUnitTypes.Millimeter:
                    {
                        // Worked example: 25.4 mm × 96 / 2.54 / 10 = 96 px.
                        result = (value * DOT_PER_INCH) / INCH_SIZE / CENTI_SIZE;
                        break;
                    }
                case SizeUnitTypes.Micrometer:
                    {
                        // Micrometres are scaled as if they were millimetres, then multiplied by
                        // 0.001: 25400 µm gives 96 px.
                        result = (value * DOT_PER_INCH) / INCH_SIZE / CENTI_SIZE * MICRO_TO_MILLI;
                        break;
                    }
                default:
                    break;
            }

            return result;
        }
        /// <summary>
        /// 値に解像度を掛け合わせた値を返します。
        /// </summary>
        /// <param name="orgResolution">オリジナルの解像度</param>
        /// <param name="value">元の値</param>
        /// <returns>計算後の値</returns>
        public static double CalcBasedResolutionValue(double orgResolution, double value)
        {
            // A double division by zero would give Infinity or NaN without an error, so a zero
            // resolution throws with the message "Zero Division" instead.
            if (orgResolution == 0)
            {
                throw new Exception("Zero Division");
            }

            // Rescales a dot count from orgResolution dots per inch to 96-per-inch pixels: 300
            // dots at 300 dpi become 96 px.
            return value / orgResolution * DOT_PER_INCH;
        }

        /// <summary>
        /// マイクロメートル単位の値を任意の単位に変換する
        /// </summary>
        /// <param name="value"></param>
        /// <param name="destinationTypes"></param>
        /// <returns>単位変換した値</returns>
        public static double ConvertFromMicrometer(double value, SizeUnitTypes destinationTypes)
        {
            double result = 0;

            switch (destinationTypes)
            {
                case SizeUnitTypes.Inch:
                    {
                        // Micrometres go to millimetres, then centimetres, then inches: 25400 µm ×
                        // 0.001 / 10 / 2.54 = 1 inch.
                        result = (value * MICRO_TO_MILLI / CENTI_SIZE) / INCH_SIZE;
                        break;
                    }
                case SizeUnitTypes.Millimeter:
                    {
                        result = value / 1000;  //1000 µm => 1mm
                        break;
                    }
                case SizeUnitTypes.Micrometer:
                    {
                        result = value; //1 µm => 1µm
                        break;
                    }
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// 任意の単位の値をマイクロメートル単位に変換する
        /// </summary>
        /// <param name="value"></param>
        /// <param name="destinationTypes"></param>
        /// <returns>単位変換した値</returns>
        public static double ConvertToMicrometer(double value, SizeUnitTypes destinationTypes)
        {
            double result = 0;

            switch (destinationTypes)
            {
                case SizeUnitTypes.Inch:
                    {
                        // Here destinationTypes names the unit of the input value. Dividing by
                        // 0.001 multiplies by 1000, so 1 inch × 1000 × 10 × 2.54 gives 25400 µm.
                        result = (value / MICRO_TO_MILLI) * CENTI_SIZE * INCH_SIZE;
                        break;
                    }
                case SizeUnitTypes.Millimeter:
                    {
                        result = value * 1000;  //1 mm => 1000 µm
                        break;
                    }
                case SizeUnitTypes.Micrometer:
                    {
                        result = value; //1 µm => 1µm
                        break;
                    }
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// 単位毎にピクセルからサイズ単位に変換する時の精度を返す
        /// </summary>
        /// <param name="unitType">単位</param>
        /// <returns>精度</returns>
        public static int GetAccuracy(SizeUnitTypes unitType)
        {
            // The initial 1 is always overwritten: Inch gives INCH_DIGIT (2), while Millimeter,
            // Micrometer and any other value fall to MILLI_DIGIT (1).
            int result = 1;

            switch (unitType)
            {
                case SizeUnitTypes.Inch:
                    {
                        result = INCH_DIGIT;
                        break;
                    }
                case SizeUnitTypes.Millimeter:
                default:
                    {
                        result = MILLI_DIGIT;
                        break;
                    }
            }

            return result;
        }
    }
}
