using System;
using Xamarin.Forms;

namespace GalbeRio.Helpers
{
    /// <summary>
    /// The app's display helpers, on top of the shared time formatting in
    /// GalbeRio.Common.Helpers.Utils.
    /// </summary>
    public class Utils : Common.Helpers.Utils
    {
        /// <summary>
        /// The platform's small label size; callers add or take points from it for titles and
        /// notes.
        /// </summary>
        public static double GetFontSize()
        {
            return Device.GetNamedSize(NamedSize.Small, typeof(Label));
        }

        /// <summary>
        /// Seconds since 1 January 1970 UTC, as local time.
        /// </summary>
        public static DateTime FromUnixTime(long unixTime)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime;
        }
    }
}
