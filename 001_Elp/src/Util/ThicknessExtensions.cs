/*
 * Adds opposite sides of a WPF Thickness to give the total horizontal or vertical space it takes;
 * Thickness(10,5,20,5) yields 30 horizontally and 10 vertically.
 */
using System.Windows;

namespace Elp.Util
{
    /// <summary>
    /// Thicknesクラスの拡張メソッド群です。
    /// </summary>
    public static class ThicknessExtensions
    {
        /// <summary>
        /// 左右幅を合計します。
        /// </summary>
        public static double SumHorizontalThickness(this Thickness self)
        {
            return self.Left + self.Right;
        }

        /// <summary>
        /// 上下幅を合計します。
        /// </summary>
        public static double SumVerticalThickness(this Thickness self)
        {
            return self.Top + self.Bottom;
        }
    }
}
