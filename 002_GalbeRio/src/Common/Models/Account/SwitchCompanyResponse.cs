/*
 * Carries the tokens, role and identity returned when switching company; the token expiry arrives
 * as text and is parsed when read.
 */
using System;
namespace GalbeRio.Common.Models.Account
{
    public class SwitchCompanyResponse
    {
        public string Access_Token { get; set; }

        public string Role { get; set; }

        public string Email { get; set; }

        public string Username { get; set; }

        public string PersonId { get; set; }

        public string AccessToken { get; set; }

        public string AccessTokenExpirationDateTimeFormatted { get; set; }
        /// <summary>
        /// Parses on every read using the current culture, since the provider is null. Text not
        /// matching Constants.DEFAULT_DAY_MONTH_YEAR_TIME_SECONDS_FORMAT throws FormatException,
        /// and a null value throws ArgumentNullException.
        /// </summary>
        public DateTime AccessTokenExpirationDateTime { get { return DateTime.ParseExact(AccessTokenExpirationDateTimeFormatted, Constants.DEFAULT_DAY_MONTH_YEAR_TIME_SECONDS_FORMAT, null); } }

        public string RefreshToken { get; set; }
    }
}
