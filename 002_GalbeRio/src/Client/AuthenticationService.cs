using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Models;
using GalbeRio.Client.Services;

namespace GalbeRio.Client
{
    /// <summary>
    /// Sign-in calls: access token, user accounts, single sign-on, company switch and token refresh.
    /// </summary>
    public class AuthenticationService : BaseService
    {
        /// <summary>
        /// Trades the refresh token for a new access and refresh token pair.
        /// </summary>
        public async Task<ResponseData<AdvanceAuthorization>> RefreshAccessToken(string refreshToken)
        {
            return await CustomSendAsync<ResponseData<AdvanceAuthorization>>(EndpointName.FirstEndpoints.RefreshToken, bodyRequest: new { RefreshToken = refreshToken }, hasAuthorizationExpiryChecker: false);
        }
    }
}
