using EasyLayoutPrint.Utils;
using Elp.Util;
using Xunit;

namespace ElroLin.Tests
{
    public class SizeTextTests
    {
        /// <summary>Object size and favorite size texts: millimetres show one decimal, inches two, other units none.</summary>
        [Fact]
        public void EachUnitShowsItsOwnNumberOfDecimals()
        {
            Assert.Equal("12.3", SizeTextCreateUtil.ConvertViewStringFormatUnit(12.34, SizeUnitTypes.Millimeters));
            Assert.Equal("1.50", SizeTextCreateUtil.ConvertViewStringFormatUnit(1.5, SizeUnitTypes.Inch));
            Assert.Equal("13", SizeTextCreateUtil.ConvertViewStringFormatUnit(12.6, SizeUnitTypes.Pixel));
        }
    }
}
