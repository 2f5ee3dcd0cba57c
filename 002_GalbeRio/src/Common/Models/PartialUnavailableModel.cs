/*
 * A time-of-day window, held as TimeSpan values, when someone is unavailable.
 */
using System;

namespace GalbeRio.Common.Models
{
    public class PartialUnavailableModel
    {
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
    }
}
