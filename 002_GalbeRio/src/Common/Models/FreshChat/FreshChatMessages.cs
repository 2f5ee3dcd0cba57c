/*
 * Newtonsoft.Json mapping for a page of messages in one conversation, together with a paging link.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalbeRio.Common.Models.FreshChat
{
    public class FreshChatMessage
    {
        [JsonProperty(PropertyName = "conversation_id")]
        public string ConversationID { get; set; }

        [JsonProperty(PropertyName = "messages")]
        public List<Message> Messages { get; set; }

        [JsonProperty(PropertyName = "link")]
        public Link Link { get; set; }
    }

    public class MetaData
    {
        /// <summary>
        /// IsResolved has no attribute, so it binds by its own name, and it is held as a string,
        /// not a bool.
        /// </summary>
        public string IsResolved { get; set; }
    }
}
