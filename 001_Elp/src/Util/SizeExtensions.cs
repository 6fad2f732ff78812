/*
 * Classifies a WPF Size by comparing width and height; portrait needs width strictly less than
 * height, so a square size counts as both landscape and square.
 */
using System.Windows;

namespace Elp.Util
{
    public static class SizeExtensions
    {
        public static bool IsPortrait(this Size self)
        {
            return self.Width < self.Height;
        }
        public static bool IsLandscape(this Size self)
        {
            return !self.IsPortrait();
        }
        public static bool IsSquare(this Size self)
        {
            return self.Width == self.Height;
        }
    }
}
