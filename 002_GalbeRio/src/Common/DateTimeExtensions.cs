/*
 * Week-range and Unix-time helpers for DateTime and long. The week methods all go through
 * StartOfWeek with the start day from GetCompanyStartingDay, which reads
 * UserDefaultsManager.CompanyStartOfWeek. They treat DateTime.MinValue as "use the current local
 * time". Three of them write the shared static date field and then read it back.
 */
using System;
using GalbeRio.Helpers;
namespace GalbeRio.Common
{
    public static class DateTimeExtensions
    {
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            // DayOfWeek runs from Sunday 0 to Saturday 6. With a Monday start, Wednesday gives
            // 3-1=2, so it goes back two days. Sunday gives 0-1=-1, plus 7 is 6, so it goes back
            // six days to the previous Monday.
            int diff = dt.DayOfWeek - startOfWeek;
            if (diff < 0)
            {
                diff += 7;
            }
            return dt.AddDays(-1 * diff).Date;
        }

        public static DateTime GetStartTime(this DateTime dt)
        {
            // MinValue stands for no date given, so the current week is used. The rebuilt value is
            // at midnight.
            date = dt == DateTime.MinValue ? StartOfWeek(DateTime.Now, GetCompanyStartingDay()) : StartOfWeek(dt, GetCompanyStartingDay());
            return new DateTime(date.Year, date.Month, date.Day, 00, 00, 00);
        }

        public static DateTime GetStartDayOfTheWeek(this DateTime dt)
        {
            date = dt == DateTime.MinValue ? StartOfWeek(DateTime.Now, GetCompanyStartingDay()) : StartOfWeek(dt, GetCompanyStartingDay());
            return new DateTime(date.Year, date.Month, date.Day, 00, 00, 00);
        }

        public static DateTime GetEndDayOfTheWeek(this DateTime dt)
        {
            var thisWeekStartDay = dt.GetStartDayOfTheWeek();
            // The result is the start day plus six days plus 23:59:59. A week from Monday 00:00
            // ends on Sunday at 23:59:59, and a time with fractional seconds after that lies
            // outside it.
            var endOfTheWeek = thisWeekStartDay.AddDays(6); // 6 days after the selected
            var lastTime = new TimeSpan(23, 59, 59);
            return endOfTheWeek + lastTime;
        }

        public static DateTime GetStartTimeDayOfTheWeek(this DateTime dt)
        {
            var today = DateTime.Today;
            return dt.GetStartDayOfTheWeek();
        }

        public static DateTime GetEndTime(this DateTime dt)
        {
            date = dt == DateTime.MinValue ? StartOfWeek(DateTime.Now, GetCompanyStartingDay()) : StartOfWeek(dt, GetCompanyStartingDay());
            // This gives the same instant as GetEndDayOfTheWeek, reached by setting 23:59:59 on
            // the first day before adding six days.
            return new DateTime(date.Year, date.Month, date.Day, 23, 59, 59).AddDays(6);
        }

        public static DayOfWeek GetCompanyStartingDay()
        {
            switch (UserDefaultsManager.CompanyStartOfWeek)
            {
                case 0:
                    return DayOfWeek.Sunday;
                case 1:
                    return DayOfWeek.Monday;
                case 2:
                    return DayOfWeek.Tuesday;
                case 3:
                    return DayOfWeek.Wednesday;
                case 4:
                    return DayOfWeek.Thursday;
                case 5:
                    return DayOfWeek.Friday;
                case 6:
                    return DayOfWeek.Saturday;
                // Values outside 0 to 6 give Sunday, the same as 0.
                default:
                    return DayOfWeek.Sunday;
            }
        }

        static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        public static long ToUnixEpoch(this DateTime dateTime)
        {
            // Subtract ignores Kind, and the cast truncates fractional seconds toward zero.
            return (long)(dateTime.Subtract(UnixEpoch)).TotalSeconds;
        }

        public static DateTime ToDateTime(this long unixTime)
        {
            // ToLocalTime treats the Unspecified-kind epoch as UTC and converts the sum to local
            // time.
            return UnixEpoch.AddSeconds(unixTime).ToLocalTime();
        }

        public static DateTime ChangeTime(this DateTime dateTime, int hours, int minutes, int seconds, int milliseconds)
        {
            return new DateTime(
                dateTime.Year,
                dateTime.Month,
                dateTime.Day,
                hours,
                minutes,
                seconds,
                milliseconds,
                dateTime.Kind);
        }

        private static DateTime date;
    }
}
