/*
 * Newtonsoft.Json mapping for a conversation. It carries the app and channel ids, the messages,
 * the status, the participating user ids and the creation time.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalbeRio.Common.Models.FreshChat
{
    public class FreshChatConversation
    {
        [JsonProperty(PropertyName = "app_id")]
        public string AppID { get; set; }
        [JsonProperty(PropertyName = "channel_id")]
        public string ChannelID { get; set; }
        [JsonProperty(PropertyName = "messages")]
        public List<Message> Messages { get; set; }
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }
        /// <summary>
        /// The singular property name holds the whole "users" array. Each element binds only its
        /// id.
        /// </summary>
        [JsonProperty(PropertyName = "users")]
        public List<User> User { get; set; }
        [JsonProperty(PropertyName = "created_time")]
        public DateTime CreatedDateTime { get; set; }
    }

    public class User
    {
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }
    }
}
