using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Models;
using GalbeRio.Client.Services;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.Account;

namespace GalbeRio.Client
{
    /// <summary>
    /// Sign-in calls: access token, user accounts, single sign-on, company switch and token refresh.
    /// </summary>
    public class AuthenticationService : BaseService
    {
        /// <summary>
        /// Path of the account lookup on the identity endpoint, which tells the region an e-mail
        /// address belongs to.
        /// </summary>
        const string IdentityLookupPath = "/account/identity";

        /// <summary>
        /// Trades the user name and password for an access token. A wrong password comes back as
        /// an ApiValidationException raised by the client's validation check.
        /// </summary>
        public async Task<AuthenticationModel> GetAccessToken(string username, string password)
        {
            var content = $"grant_type=password&username={Uri.EscapeDataString(username)}&password={Uri.EscapeDataString(password)}";
            var response = await CustomSendAsync(EndpointName.FirstEndpoints.GetAccessTokenDetails, stringContent: content, hasAuthorizationExpiryChecker: false);
            return AuthenticationConverter.AuthenticationModel(response);
        }

        /// <summary>
        /// Every account the person may switch between, one per company.
        /// </summary>
        public async Task<List<ZenUserAccount>> GetUserAccounts(int personId)
        {
            var personIdParam = new KeyValuePair<string, string>("personId", personId.ToString());
            return await CustomSendAsync<List<ZenUserAccount>>(EndpointName.FirstEndpoints.GetUserAccounts, new[] { personIdParam });
        }

        /// <summary>
        /// The single sign-on page of the company that owns the domain, on the server currently
        /// set.
        /// </summary>
        public async Task<string> GetSingleSignOnUrl(string domain)
        {
            var domainParam = new KeyValuePair<string, string>("domain", domain);
            return await CustomSendAsync<string>(EndpointName.FirstEndpoints.GetSingleSignOnUrl, new[] { domainParam });
        }

        /// <summary>
        /// Signs in as another of the user's accounts without a password; the tokens come back in
        /// the shape of a normal sign-in.
        /// </summary>
        public async Task<AuthenticationModel> GetBypassLogin(int userId)
        {
            var userIdParam = new KeyValuePair<string, string>("userId", userId.ToString());
            var response = await CustomSendAsync<SwitchCompanyResponse>(EndpointName.FirstEndpoints.GetSwitchCompanyAccessToken, new[] { userIdParam });
            return response == null ? null : AuthenticationConverter.Map(response);
        }

        /// <summary>
        /// Looks the e-mail address up on the identity endpoint, before any server is chosen.
        /// Returns null when the lookup answers with an error.
        /// </summary>
        public async Task<IdentityResult> GetIdentity(string email)
        {
            var url = AppSettingsManager.Instance.AppSettings.IdentityEndpoint + IdentityLookupPath + "?email=" + Uri.EscapeDataString(email);
            return await GetClient().CustomGetAsync<IdentityResult>(url);
        }

        /// <summary>
        /// Trades the refresh token for a new access and refresh token pair.
        /// </summary>
        public async Task<ResponseData<AdvanceAuthorization>> RefreshAccessToken(string refreshToken)
        {
            return await CustomSendAsync<ResponseData<AdvanceAuthorization>>(EndpointName.FirstEndpoints.RefreshToken, bodyRequest: new { RefreshToken = refreshToken }, hasAuthorizationExpiryChecker: false);
        }
    }
}
