using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalbeRio.Client.BaseHttpClient.APIVersion1
{
    /// <summary>
    /// Paging for the first API version is by page number; the JSON names are mapped explicitly.
    /// </summary>
    public class Pagination<T>
    {
        /// <summary>
        /// List of responses based the search criteria.
        /// </summary>
        [JsonProperty("items")]
        public List<T> Items { get; set; }

        /// <summary>
        /// Current page no.
        /// </summary>
        [JsonProperty("page")]
        public int Page { get; set; }

        /// <summary>
        /// Total records to be displayed in a page.
        /// </summary>
        [JsonProperty("pageSize")]
        public int PageSize { get; set; }
        /// <summary>
        /// Total filtered result
        /// </summary>
        [JsonProperty("totalItemCount")]
        public int TotalItemCount { get; set; }
    }
}
