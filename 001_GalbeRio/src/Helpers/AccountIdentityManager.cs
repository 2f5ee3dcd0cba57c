using System;
using System.Linq;
using System.Threading.Tasks;
using GalbeRio.Client;

namespace GalbeRio.Helpers
{
    /// <summary>
    /// Finds the server an account lives on from its e-mail address, before the user is signed in.
    /// </summary>
    public class AccountIdentityManager
    {
        private readonly AuthenticationService _authenticationService;

        public AccountIdentityManager(AuthenticationService authenticationService)
        {
            _authenticationService = authenticationService;
        }

        /// <summary>
        /// Takes the region of the account with this e-mail address, else the region the lookup
        /// reports. When the lookup gives no region that names a server, the first server, Au, is
        /// returned.
        /// </summary>
        public async Task<ServerEnum> GetUserServer(string email)
        {
            var identity = await _authenticationService.GetIdentity(email);

            var region = identity?.Accounts?
                .FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase))?
                .Region ?? identity?.PingRegion;

            if (Enum.TryParse(region, true, out ServerEnum server) && server != ServerEnum.None)
            {
                return server;
            }

            return ServerEnum.Au;
        }
    }
}
