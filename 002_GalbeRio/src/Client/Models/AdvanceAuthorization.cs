/*
 * Holds login tokens. The expiry is stored as text and parsed on each read, so a null or wrongly
 * formatted value throws there.
 */
using System;
using GalbeRio.Common;

namespace GalbeRio.Client.Models
{
    public class AdvanceAuthorization
    {
        public string AccessToken { get; set; }

        public string AccessTokenExpirationDateTimeFormatted { get; set; }

        public DateTime AccessTokenExpirationDateTime => DateTime.ParseExact(AccessTokenExpirationDateTimeFormatted, Constants.DEFAULT_DAY_MONTH_YEAR_TIME_SECONDS_FORMAT, null);

        public string RefreshToken { get; set; }
    }
}
