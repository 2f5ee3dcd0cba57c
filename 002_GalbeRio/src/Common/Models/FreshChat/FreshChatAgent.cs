/*
 * Newtonsoft.Json mappings for an agent list response. Each JsonProperty attribute ties a
 * snake_case JSON key to a property.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalbeRio.Common.Models.FreshChat
{
    public class FreshChatAgent
    {
        [JsonProperty(PropertyName = "agents")]
        public List<Agent> Agents { get; set; }
    }

    public class Agent
    {
        [JsonProperty(PropertyName = "role_id")]
        public string RoleID { get; set; }

        [JsonProperty(PropertyName = "role_name")]
        public string RoleName { get; set; }

        [JsonProperty(PropertyName = "is_deactivated")]
        public bool IsDeactivated { get; set; }

        [JsonProperty(PropertyName ="is_deleted")]
        public bool IsDeleted { get; set; }

        [JsonProperty(PropertyName="locale")]
        public string Locale { get; set; }

        [JsonProperty(PropertyName="id")]
        public string ID { get; set; }

        /// <summary>
        /// The JSON key comes from the attribute, so the C# property name has no effect on how
        /// "first_name" is read or written.
        /// </summary>
        [JsonProperty(PropertyName="first_name")]
        public string FirtName { get; set; }

        [JsonProperty(PropertyName="last_name")]
        public string LastName { get; set; }

        [JsonProperty(PropertyName="email")]
        public string Email { get; set; }

        /// <summary>
        /// Reuses the Avatar class from FreshChatUser.cs, so only its url is bound from JSON.
        /// </summary>
        [JsonProperty(PropertyName="avatar")]
        public Avatar Avatar { get; set; }
    }
}
