/*
 * Adds a refresh token and expiry to the inherited username and password.
 */
using System;

namespace GalbeRio.Client.Models
{
    public class AdvanceAuthorizationRenewalRequest : AdvanceAuthorizationRequest
    {
        public string RefreshToken { get; set; }
        public DateTime ExpirationDateTime { get; set; }
    }
}
