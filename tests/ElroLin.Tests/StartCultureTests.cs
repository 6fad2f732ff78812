/*
 * Checks that the Language registry value picks the culture of the app's texts and the language
 * code in the help URL. Each test removes the value afterwards.
 */
using EasyLayoutPrint.Utils;
using Microsoft.Win32;
using Xunit;

namespace ElroLin.Tests
{
    public class StartCultureTests
    {
        /// <summary>
        /// The same key that ALMTests writes its module path under.
        /// </summary>
        private const string KEY = "Software\\Selnevel\\Easy-Layout Editor";

        private static void SetLanguage(string lcid)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KEY))
            {
                // False keeps DeleteValue from throwing when the value is already missing.
                if (lcid == null) key.DeleteValue("Language", false);
                else key.SetValue("Language", lcid);
            }
        }

        /// <summary>App's start: the Language registry value (hex LCID) picks the culture of the texts; unknown or missing values give English.</summary>
        [Fact]
        public void LanguageValueChoosesCultureOfTheTexts()
        {
            try
            {
                // Lowercase hex is accepted here, and the next test writes it in uppercase.
                SetLanguage("040c");
                Assert.Equal("fr-FR", LCIDUtility.GetCultureInfo(RegistryUtility.GetLanguage()).Name);
                // A value the app has no texts for falls back to en-US.
                SetLanguage("0413");
                Assert.Equal("en-US", LCIDUtility.GetCultureInfo(RegistryUtility.GetLanguage()).Name);
                // A missing value also gives en-US.
                SetLanguage(null);
                Assert.Equal("en-US", LCIDUtility.GetCultureInfo(RegistryUtility.GetLanguage()).Name);
            }
            finally
            {
                SetLanguage(null);
            }
        }

        /// <summary>Help menu: the help page address carries the language of the Language registry value.</summary>
        [Fact]
        public void HelpUrlCarriesTheRegistryLanguage()
        {
            try
            {
                SetLanguage("040C");
                string url = HtmlUtil.GetHtmlHelpUrl();
                // Only the start and end are checked, since the parts between them are not fixed
                // by this test.
                Assert.StartsWith("http://redirect.example/rd2.cgi?FNC=ELE&OSV=W&", url);
                Assert.EndsWith("&CTV=CO&LNG=FR&CTN=ELE%2FTop.html", url);
            }
            finally
            {
                SetLanguage(null);
            }
        }
    }
}
