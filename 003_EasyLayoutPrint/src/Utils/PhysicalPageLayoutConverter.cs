/*
 * Lays the edit pages' sheets out as the ruler and position calculators place them
 * (RulerSizeCalculator*, DisplayPositionCalculator). Bound to RulerWidth for a width, it gives the
 * wrapping panel one gap more than the ruler, so exactly the calculated columns fit. Bound to
 * ViewScalingRate for a Thickness, it gives a sheet's margin: the page-index label height (a
 * fixed screen size) above it, the gap to its right and the gap below it. The parameter
 * "DuplexFront" gives the narrower gap between a duplex front and its back; "PageIndexLabel" gives
 * the label's top, relative to the sheet, where PageIndexGrid draws the sheet's number.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using EasyLayoutPrint.Views.Defines;

namespace EasyLayoutPrint.Utils
{
    public class PhysicalPageLayoutConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double source = System.Convert.ToDouble(value);
            // ページ番号ラベルは画面上の高さなので表示倍率で割る(定規計算と同じく倍率が0の間は加えない)
            double labelHeight = source > 0 ? PageLayoutDefine.PHYSICAL_PAGE_INDEX_LABEL_HEIGHT / source : 0;
            if ("PageIndexLabel".Equals(parameter))
            {
                // ページ番号ラベルは用紙の上、ラベルの高さ分
                return -labelHeight;
            }
            if (targetType != typeof(Thickness))
            {
                // 定規幅 + 間隔1つ
                return source + PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY;
            }

            double rightGap = "DuplexFront".Equals(parameter)
                ? PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY_DUPLEX_BACK
                : PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY;
            return new Thickness(0, labelHeight, rightGap, PageLayoutDefine.PHYSICAL_PAGE_GAPQUANTITY_BOTTOM);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
