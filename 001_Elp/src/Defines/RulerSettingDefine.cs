/*
 * Gives inch and millimetre rulers their conversions between the unit and pixels at 96 per inch,
 * the round-up used for labels, and each unit's step sizes and label formats.
 */
using System;

namespace Elp.Defines
{
    /// <summary>
    /// ルールバー設定定義クラス(インチ)。
    /// </summary>
    public class RulerInchDefine : RulerDefine
    {
        /// <summary>
        /// This is the scale for rounding up to one decimal place: 1.21 becomes ceil(12.1) / 10 =
        /// 1.3, and -1.25 becomes -1.2 because Math.Ceiling moves toward positive infinity.
        /// </summary>
        private const double CeilingThreshold = 10.0;

        /// <summary>
        /// Turns pixels into inches at 96 pixels per inch: 192 gives 2.
        /// </summary>
        public override double PixelToType(double pixel)
        {
            return pixel / PIXEL_PER_INCH; // インチ
        }

        /// <summary>
        /// This goes the other way, inches to pixels: 0.5 gives 48.
        /// </summary>
        public override double StepToPixel(double step)
        {
            return PIXEL_PER_INCH * step;
        }

        /// <summary>
        /// 端数表示の数値
        /// </summary>
        public override double CeilingValueTypeFormat(double value)
        {
            // value * 10.0
            // 40.46 * 10.0 = 404.60000000000002
            // Math.Ceiling(404.60000000000002) = 405

            // 405 / 10.0 = 40.5
            return Math.Ceiling(value * CeilingThreshold) / CeilingThreshold;
        }

        /// <summary>
        /// 小目盛のデフォルト値
        /// </summary>
        public override double SMALL_STEP_DEFAULT { get; } = 1;

        /// <summary>
        /// 大目盛のデフォルト値
        /// </summary>
        public override double BIG_STEP_DEFAULT { get; } = 10;

        /// <summary>
        /// 細かくして目盛拡大率
        /// </summary>
        public override double STEP_ZOOM_BOUNDARY { get; } = 50;

        /// <summary>
        /// ルーラの目盛の表示書式
        /// </summary>
        public override string SCALE_FORMAT { get; } = @"F1";
    }

    /// <summary>
    /// ルールバー設定定義クラス(ミリ)。
    /// </summary>
    public class RulerMillimeterDefine : RulerDefine
    {
        /// <summary>
        /// This is the step for rounding millimetres up to the next multiple of ten: 121 becomes
        /// 130, 120 stays 120, and -125 becomes -120.
        /// </summary>
        private const double CeilingThreshold = 10.0;

        /// <summary>
        /// Converts pixels to millimetres: dividing by 96 gives inches, and MILLI_PER_INCH from
        /// RulerDefine then scales the result.
        /// </summary>
        public override double PixelToType(double pixel)
        {
            return pixel / PIXEL_PER_INCH * MILLI_PER_INCH; // ミリメートル
        }

        /// <summary>
        /// Converts millimetres to pixels. The factor is 96 / 25.4, so 20 mm gives about 75.59
        /// pixels.
        /// </summary>
        public override double StepToPixel(double step)
        {
            return 3.7795275590551185 * step;
        }

        /// <summary>
        /// 端数表示の数値
        /// </summary>
        public override double CeilingValueTypeFormat(double value)
        {
            // value / 10.0
            // 540.46 / 10.0 = 54.046000000000006
            // Math.Ceiling(54.046000000000006) = 55

            // 55 * 10.0 = 550
            return Math.Ceiling(value / CeilingThreshold) * 10.0;
        }

        /// <summary>
        /// 小目盛のデフォルト値
        /// </summary>
        public override double SMALL_STEP_DEFAULT { get; } = 20;

        /// <summary>
        /// 大目盛のデフォルト値
        /// </summary>
        public override double BIG_STEP_DEFAULT { get; } = 100;

        /// <summary>
        /// 細かくして目盛拡大率
        /// </summary>
        public override double STEP_ZOOM_BOUNDARY { get; } = 30;

        /// <summary>
        /// ルーラの目盛の表示書式
        /// </summary>
        public override string SCALE_FORMAT { get; } = @"F0";
    }
}
