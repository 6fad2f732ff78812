/*
 * Date helpers: parsing that yields DateTime.MinValue instead of failing, and a test for elapsed
 * hours.
 */
using System;
using System.Globalization;

namespace Elp.Util {
    public static class DateTimeUtil {

        public static DateTime GetDateTimeFromString(string strDateTime, CultureInfo culture) {

            try {
                DateTime output = DateTime.MinValue;
                if (DateTime.TryParse(strDateTime, culture, DateTimeStyles.None, out output)) {
                    return output;
                } else {
                    return DateTime.MinValue;
                }

            } catch {
                return DateTime.MinValue;
            }
        }

        public static bool HasPassedHours(DateTime date1, DateTime date2, int hours) {
            DateTime date2BeforeHours = date2.AddHours(-hours);
            // True when date1 is at least hours before date2, e.g. date2 12:00 with hours 3 gives
            // true for 09:00 or earlier.
            return (date1.CompareTo(date2BeforeHours) <= 0);
        }

    }
}
