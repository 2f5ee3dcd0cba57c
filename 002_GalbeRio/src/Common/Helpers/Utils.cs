using System;
using System.Collections.Generic;
namespace GalbeRio.Common.Helpers
{
    public class Utils
    {
        /// <summary>
        /// These formats are public static fields, so changing them at runtime alters every later
        /// display.
        /// </summary>
        public static string DefaultDateFormat = "ddd d MMM";

        public static string TimeFormat = "hh:mm tt";

        public static string WholeDayTimeFormat = "HH:mm";

        /// <summary>
        /// Gets the display text of datetime.
        /// </summary>
        /// <returns>The display text.</returns>
        /// <param name="dateTime">Date time.</param>
        public static string GetTimeDisplayText(DateTime dateTime, bool is24HrFormat = true)
        {
            // DateTime.MinValue is treated as no value and yields an empty string; otherwise
            // 24-hour "HH:mm" or 12-hour "hh:mm tt", e.g. 14:05 or 02:05 PM.
            return dateTime != DateTime.MinValue ? is24HrFormat ? dateTime.ToString(WholeDayTimeFormat) : dateTime.ToString(TimeFormat) : string.Empty;
        }

        /// <summary>
        /// Every calendar day from the start date to the end date, both included, each at
        /// midnight; an end before the start gives no days.
        /// </summary>
        public static IEnumerable<DateTime> AllDatesBetween(DateTime startDate, DateTime endDate)
        {
            for (var date = startDate.Date; date <= endDate.Date; date = date.AddDays(1))
            {
                yield return date;
            }
        }
    }
}
