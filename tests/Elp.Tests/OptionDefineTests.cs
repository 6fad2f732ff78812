/*
 * Checks that the default size unit follows the LC_ALL locale: inch for en_US, millimeter for
 * ja_JP.
 */
using System;
using Elp.Defines;
using Elp.Util;
using Xunit;

namespace Elp.Tests
{
    public class OptionDefineTests
    {
        [Fact]
        public void LocaleUserSizeUnit_IsInchForTheUSSystemAndMillimeterOtherwise()
        {
            try
            {
                // GetLocaleUserSizeUnit reads the locale at call time, so changing LC_ALL between
                // calls changes the result.
                Environment.SetEnvironmentVariable("LC_ALL", "en_US.UTF-8");
                Assert.Equal(SizeUnitTypes.Inch, OptionDefine.GetLocaleUserSizeUnit());
                Environment.SetEnvironmentVariable("LC_ALL", "ja_JP.UTF-8");
                Assert.Equal(SizeUnitTypes.Millimeter, OptionDefine.GetLocaleUserSizeUnit());
            }
            finally
            {
                // Null removes the variable again for later tests.
                Environment.SetEnvironmentVariable("LC_ALL", null);
            }
        }
    }
}
