/*
 * Formats lengths as text in millimetres or inches with a fixed number of decimals per unit: 1 for
 * millimetres, 2 for inches, 0 otherwise. Values come either from pixels via SizeUnitConvertUtil
 * or from micro units scaled here. The unit suffix comes from SizeUnitDefines.SIZE_UNIT_DIC, and
 * is empty when the unit has no entry.
 */
using Elp.Util;
using EasyLayoutPrint.ViewModels.Defines;
using System;

namespace EasyLayoutPrint.Utils
{
    public static class SizeTextCreateUtil
    {
        private const int MilliAccuracy = 1;
        private const int InchAccuracy = 2;
        /// <summary>
        /// Used in two passes: first with the decimals and suffix, so accuracy 2 and suffix U give
        /// "{0:f2}U", then with the value. The doubled braces survive the first pass as single
        /// braces.
        /// </summary>
        private const string SizeFormatBase = "{{0:f{0}}}{1}";
        
        public static string ConvertFromPixel(double pixel, SizeUnitTypes destinationTypes, double dpi = 96)
        {
            int accuracy = 0;
            switch (destinationTypes)
            {
                case SizeUnitTypes.Millimeters:
                    accuracy = MilliAccuracy;
                    break;
                case SizeUnitTypes.Inch:
                    accuracy = InchAccuracy;
                    break;
                default:
                    break;
            }
            
            // AwayFromZero sends midpoints up, so 12.25 mm becomes 12.3 rather than the 12.2 of
            // banker's rounding.
            double result = Math.Round(SizeUnitConvertUtil.ConvertFromPixel(pixel * SizeUnitConvertUtil.DOT_PER_INCH / dpi, destinationTypes), accuracy, MidpointRounding.AwayFromZero);

            string unit = string.Empty;
            if (SizeUnitDefines.SIZE_UNIT_DIC.ContainsKey(destinationTypes))
            {
                unit = SizeUnitDefines.SIZE_UNIT_DIC[destinationTypes];
            }
            return string.Format(string.Format(SizeFormatBase, accuracy, unit), result);
        }

        public static string ConvertFromMicro(double micro, SizeUnitTypes destinationTypes)
        {
            int accuracy = 0;
            double rate = 1;
            switch (destinationTypes)
            {
                case SizeUnitTypes.Millimeters:
                    accuracy = MilliAccuracy;
                    rate = 0.001;
                    break;
                case SizeUnitTypes.Inch:
                    accuracy = InchAccuracy;
                    // One inch is 25400 micro units here, so 25400 gives 1.00 followed by the inch
                    // suffix.
                    rate = 0.0000393700787401575;
                    break;
                // Any other unit keeps rate 1 and 0 decimals, so 1500 prints as "1500" plus
                // whatever suffix the dictionary holds, if any.
                default:
                    break;
            }
            double result = Math.Round(micro * rate, accuracy, MidpointRounding.AwayFromZero);
            string unit = string.Empty;
            if (SizeUnitDefines.SIZE_UNIT_DIC.ContainsKey(destinationTypes))
            {
                unit = SizeUnitDefines.SIZE_UNIT_DIC[destinationTypes];
            }
            return string.Format(string.Format(SizeFormatBase, accuracy, unit), result);
        }

        /// <summary>
        /// ユーザーからの入力値と 内部数値を同値比較する際、同値データ生成時に使用
        /// </summary>
        public static string ConvertViewStringFormatUnit(double value, SizeUnitTypes viewUnitType)
        {
            int accuracy = 0;
            switch (viewUnitType)
            {
                case SizeUnitTypes.Millimeters:
                    accuracy = MilliAccuracy;
                    break;
                case SizeUnitTypes.Inch:
                    accuracy = InchAccuracy;
                    break;
                default:
                    break;
            }
            // No separate rounding step and no suffix, only the unit's decimal count, so 12.345 in
            // millimetres becomes "12.3", the same number form the other methods produce.
            return string.Format(string.Format(SizeFormatBase, accuracy, string.Empty), value);
        }
    }
}
