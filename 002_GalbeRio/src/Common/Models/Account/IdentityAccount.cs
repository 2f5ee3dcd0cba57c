/*
 * Pairs an email address with a region string.
 */
using Newtonsoft.Json;

namespace GalbeRio.Common.Models.Account
{
    public class IdentityAccount
    {
        public string Email { get; set; }

        public string Region { get; set; }
    }
}
