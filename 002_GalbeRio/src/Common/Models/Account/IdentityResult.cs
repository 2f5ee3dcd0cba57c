/*
 * Groups a ping region with a list of IdentityAccount entries; the list is null until assigned.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalbeRio.Common.Models.Account
{
    public class IdentityResult
    {
        public string PingRegion { get; set; }

        public List<IdentityAccount> Accounts { get; set; }
    }
}
