using EasyLayoutPrint.Utils;
using Xunit;

namespace ElroLin.Tests
{
    public class StartCultureTests
    {
        /// <summary>App's start: the Language registry value (hex LCID) picks the culture of the texts; unknown or missing values give English.</summary>
        [Fact]
        public void LanguageValueChoosesCultureOfTheTexts()
        {
            Assert.Equal("fr-FR", LCIDUtility.GetCultureInfo("040c").Name);
            Assert.Equal("zh-Hans", LCIDUtility.GetCultureInfo("0804").Name);
            Assert.Equal("en-US", LCIDUtility.GetCultureInfo("0413").Name);
            Assert.Equal("en-US", LCIDUtility.GetCultureInfo(null).Name);
        }
    }
}
