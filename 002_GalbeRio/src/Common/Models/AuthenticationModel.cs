/*
 * Turns a login HTTP response, or a company-switch response, into one AuthenticationModel whose
 * Status holds the outcome: empty on success, a wrong-credentials message on HTTP 400, and null
 * for any other failure. The token expiry is kept as a formatted string and parsed only when read.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;


namespace GalbeRio.Common.Models
{
    public class AuthenticationModel
    {
        public string Access_Token { get; set; }
        public string Token_Type { get; set; }
        public float Expires_In { get; set; }
        public string Username { get; set; }
        public string IsTcAdmin { get; set; }
        public string Issued { get; set; }
        public string Expires { get; set; }
        public string Role { get; set; }
        public string PersonId { get; set; }

        public string Status { get; set; }
        public string AccessToken { get; set; }
        public string AccessTokenExpirationDateTimeFormatted { get; set; }
        public DateTime AccessTokenExpirationDateTime
        {
            get
            {
                // The string is parsed on every read using the fixed format from Constants, so a
                // null or differently formatted value throws here rather than when the JSON is
                // read.
                return DateTime.ParseExact(AccessTokenExpirationDateTimeFormatted, Constants.DEFAULT_DAY_MONTH_YEAR_TIME_SECONDS_FORMAT, null);
            }
        }
        public string RefreshToken { get; set; }
    }

    public class AuthenticationConverter
    {
        public static AuthenticationModel AuthenticationModel(HttpResponseMessage response)
        {
            var authenticationModel = new AuthenticationModel();
            try
            {
                // .Result blocks the calling thread until the body is read. JSON whose top level
                // is null gives a null model, so the next line throws and control goes to the
                // catch.
                authenticationModel = JsonConvert.DeserializeObject<AuthenticationModel>(response.Content.ReadAsStringAsync().Result);
                authenticationModel.Status = response.IsSuccessStatusCode ? string.Empty : ((int)response.StatusCode == 400 ? "The username or password is incorrect." : null);
            }
            catch (Exception)
            {
                // This covers that null case and a body that is not JSON. The status code alone
                // then sets Status, so a 400 with an unreadable body still reports bad
                // credentials.
                authenticationModel = authenticationModel ?? new AuthenticationModel();
                authenticationModel.Status = (int)response.StatusCode == 400 ? "The username or password is incorrect." : null;
            }

            return authenticationModel;
        }

        public static AuthenticationModel Map(Account.SwitchCompanyResponse response)
        {
            AuthenticationModel authenticationModel = new AuthenticationModel();
            try
            {
                authenticationModel.Access_Token = response.Access_Token;
                authenticationModel.Role = response.Role;
                authenticationModel.Username = response.Username;
                authenticationModel.PersonId = response.PersonId;
                authenticationModel.AccessToken = response.AccessToken;
                authenticationModel.RefreshToken = response.RefreshToken;
                authenticationModel.AccessTokenExpirationDateTimeFormatted = response.AccessTokenExpirationDateTimeFormatted;
                // Status is set last, so it is empty only when every copy above ran without
                // throwing. A null response leaves Status null.
                authenticationModel.Status = string.Empty;
            }
            catch (Exception)
            {
            }

            return authenticationModel;
        }
    }
}
