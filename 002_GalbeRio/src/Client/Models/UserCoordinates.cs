/*
 * A device location reading with its accuracy, a timestamp, whether a mock location was in use,
 * and a GPS refresh count.
 */
using System;
using GalbeRio.Common.Models.TimeClock;

namespace GalbeRio.Client.Models
{
    public class UserCoordinates
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double ErrorAccuracy { get; set; }
        public DateTimeOffset TimeStamp { get; set; }
        public bool IsUsingMockLocation { get; set; }
        public int GPSRefreshCount { get; set; }
    }
}
