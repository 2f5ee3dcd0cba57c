/*
 * Works out the state of the stored advanced-server authorization and keeps it usable.
 * AdvanceAuthorizationStatus sorts what UserDefaultsManager.AdvanceServer holds into missing,
 * valid or expired. CheckAndRenewAdvanceAuthorizationStatus builds on that status to refresh an
 * expired token through AuthenticationService and write the result back. GetAccessToken only reads
 * the stored token. SetUserDefaultsToken is the write side after login: it replaces the stored
 * authorization and the user identity fields, and the status checks then see whatever it last
 * stored.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using GalbeRio.Client.Models;
using GalbeRio.Client.Services;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Helpers
{
    public static class AdvanceAuthenticationUtility
    {
        public static AdvanceAuthorizationStatus AdvanceAuthorizationStatus()
        {
            var advanceAuthentication = UserDefaultsManager.AdvanceServer.AdvancedServerAuthentication;

            if (advanceAuthentication == null)
            {
                return Helpers.AdvanceAuthorizationStatus.NotExist;
            }

            // The token counts as valid only while its expiry lies strictly after the current UTC
            // time: with an expiry of 10:00 UTC, a check at 09:59 gives Valid and a check at
            // exactly 10:00 gives Expired.
            if (!(advanceAuthentication.AccessTokenExpirationDateTime <= DateTime.Now.ToUniversalTime()))
            {
                return Helpers.AdvanceAuthorizationStatus.Valid;
            }

            return Helpers.AdvanceAuthorizationStatus.Expired;
        }

        public static async Task<AdvanceAuthorization> CheckAndRenewAdvanceAuthorizationStatus()
        {
            // The status is read once up front, and each case then reads the stored authorization
            // again rather than reusing a captured object.
            var status = AdvanceAuthorizationStatus();
            var autheticationService = new AuthenticationService();

            switch(status)
            {
                case GalbeRio.Client.Helpers.AdvanceAuthorizationStatus.Valid:
                    return UserDefaultsManager.AdvanceServer.AdvancedServerAuthentication;
                case GalbeRio.Client.Helpers.AdvanceAuthorizationStatus.NotExist:
                    //If we reach this point will mean that we are upgradingm from deprecated build (be careful about constants)
                    throw new ArgumentException("Deprecated Token Management");
                case GalbeRio.Client.Helpers.AdvanceAuthorizationStatus.Expired:
                    var advanceAuthorization = UserDefaultsManager.AdvanceServer.AdvancedServerAuthentication;
                    // The refresh token is exchanged for a new authorization, and the response's
                    // Data replaces the stored one so later status checks see the new expiry.
                    var refreshTokenResponse = await autheticationService.RefreshAccessToken(advanceAuthorization.RefreshToken);
                    UserDefaultsManager.AdvanceServer.AdvancedServerAuthentication = refreshTokenResponse.Data;
                    return refreshTokenResponse.Data;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static string GetAccessToken()
        {
            if (UserDefaultsManager.AdvanceServer.AdvancedServerAuthentication == null)
            {
                return String.Empty;
            }

            AdvanceAuthorizationStatus status = AdvanceAuthorizationStatus();

            switch (status)
            {
                case Helpers.AdvanceAuthorizationStatus.Valid:
                // Expired tokens are returned as they are here, with no refresh; renewing is done
                // only by CheckAndRenewAdvanceAuthorizationStatus.
                case Helpers.AdvanceAuthorizationStatus.Expired:
                    return UserDefaultsManager.AdvanceServer.AdvancedServerAuthentication.AccessToken;
                default:
                    return String.Empty;
            }
        }

        public static void SetUserDefaultsToken(AuthenticationModel authentication)
        {
            UserDefaultsManager.AccessToken = authentication.Access_Token;
            UserDefaultsManager.CurrentUserEmail = authentication.Username;
            UserDefaultsManager.CurrentUserName = authentication.Username;

            // A new authorization object replaces any earlier one as a whole, including its
            // refresh token.
            UserDefaultsManager.AdvanceServer.AdvancedServerAuthentication = new AdvanceAuthorization
            {
                AccessToken = authentication.AccessToken,
                AccessTokenExpirationDateTimeFormatted = authentication.AccessTokenExpirationDateTimeFormatted,
                RefreshToken = authentication.RefreshToken
            };
        }
    }
}
