/*
 * Holds one page of results plus the link used to request the next page.
 */
using System.Collections.Generic;

namespace GalbeRio.Client.BaseHttpClient.APIVersion2
{
    public class Pagination<T>
    {
        public IList<T> Data { get; set; }

        public string NextLink { get; set; }

        private string PreviousLink { get; set; }
    }
}
