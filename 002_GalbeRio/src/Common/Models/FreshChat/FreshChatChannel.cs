/*
 * Newtonsoft.Json mappings for a channel list response. The response holds the channels, paging
 * counts and navigation links. Channel, MessagePart, Pagination, Link and PageDetail are nested
 * objects inside that payload. Link is also reused by FreshChatMessage for its "link" field.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalbeRio.Common.Models.FreshChat
{
    public class FreshChatChannel
    {
        [JsonProperty(PropertyName = "channels")]
        public List<Channel> Channels { get; set; }

        [JsonProperty(PropertyName = "pagination")]
        public Pagination Pagination { get; set; }

        [JsonProperty(PropertyName = "links")]
        public Link Links { get; set; }
    }

    public class Channel
    {
        /// <summary>
        /// Id has no JsonProperty attribute. Newtonsoft matches property names case-insensitively
        /// when reading, so an "id" key still binds to it, but serializing writes "Id".
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Newtonsoft parses the JSON date string into this DateTime. A missing key leaves the
        /// value at DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "updated_time")]
        public DateTime UpdatedTime { get; set; }

        [JsonProperty(PropertyName = "enabled")]
        public bool Enabled { get; set; }

        [JsonProperty(PropertyName = "public")]
        public bool Public { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Uses the same Message type as the message lists in FreshChatConversation and
        /// FreshChatMessage.
        /// </summary>
        [JsonProperty(PropertyName = "welcome_message")]
        public Message WelcomeMessage { get; set; }
    }

    /// <summary>
    /// One part of a message, holding a text body, an image, or both. The image reuses Avatar, so
    /// only its url is read.
    /// </summary>
    public class MessagePart
    {
        [JsonProperty(PropertyName = "text")]
        public Content Text { get; set; }

        [JsonProperty(PropertyName = "image")]
        public Avatar Image { get; set; }
    }

    public class Content
    {
        [JsonProperty(PropertyName = "content")]
        public string Detail { get; set; }
    }

    /// <summary>
    /// Page counters come back from the server alongside the channel list. Each missing key is left
    /// at 0.
    /// </summary>
    public class Pagination
    {
        [JsonProperty(PropertyName = "total_items")]
        public int TotalItems { get; set; }

        [JsonProperty(PropertyName = "total_pages")]
        public int TotalPages { get; set; }

        [JsonProperty(PropertyName = "current_page")]
        public int CurrentPage { get; set; }

        [JsonProperty(PropertyName = "items_per_page")]
        public int ItemPerPage { get; set; }
    }

    /// <summary>
    /// Carries the first and last page links as nested objects, plus a flat rel/href pair.
    /// </summary>
    public class Link
    {
        [JsonProperty(PropertyName = "first_page")]
        public PageDetail FirstPage { get; set; }

        [JsonProperty(PropertyName = "last_page")]
        public PageDetail LastPage { get; set; }

        [JsonProperty(PropertyName = "rel")]
        public string Rel { get; set; }

        [JsonProperty(PropertyName = "href")]
        public string HREF { get; set; }
    }

    public class PageDetail
    {
        [JsonProperty(PropertyName = "href")]
        public string HREF { get; set; }

        [JsonProperty(PropertyName = "rel")]
        public string Rel { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
    }
}
