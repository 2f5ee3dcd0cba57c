/*
 * Newtonsoft.Json mapping for a chat user, with contact fields, an avatar and custom name/value
 * properties.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalbeRio.Common.Models.FreshChat
{
    public class FreshChatUser
    {
        /// <summary>
        /// With no attribute, "id" binds here through Newtonsoft's case-insensitive name matching.
        /// </summary>
        public string Id { get; set; }

        [JsonProperty(PropertyName = "first_name")]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName = "last_name")]
        public string LastName { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "avatar")]
        public Avatar Avatar { get; set; }

        [JsonProperty(PropertyName = "phone")]
        public string Phone { get; set; }

        /// <summary>
        /// Free-form name/value pairs. Both parts are kept as strings.
        /// </summary>
        [JsonProperty(PropertyName = "properties")]
        public List<Property> Properties { get; set; }
    }

    public class Avatar
    {
        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }

        /// <summary>
        /// JsonIgnore keeps the local upload file out of JSON in both directions, so only Url
        /// round-trips.
        /// </summary>
        [JsonIgnore]
        public MultipartRequestFile MultipartRequestFile { get; set; }
    }

    public class Property
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }
    }
}
