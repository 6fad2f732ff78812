/*
 * Converts a SolidColorBrush to its Color for bindings, optionally replacing alpha with a byte
 * passed as the converter parameter. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace EasyLayoutPrint.Utils
{
    public class BrushToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than a SolidColorBrush, including null, becomes transparent.
            Color color = Colors.Transparent;
            SolidColorBrush srcBrush = value as SolidColorBrush;
            if (srcBrush != null)
            {
                color = srcBrush.Color;
                string strAlpha = parameter as string;
                if (strAlpha != null)
                {
                    byte alpha = 255;
                    // TryParse leaves alpha at 0 on failure, so "abc" or "300" gives a fully
                    // transparent color, while "128" gives half opacity.
                    byte.TryParse(strAlpha, out alpha);
                    color.A = alpha;
                }
            }
            return color;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
