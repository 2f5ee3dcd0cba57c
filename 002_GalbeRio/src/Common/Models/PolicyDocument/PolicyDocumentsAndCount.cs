/*
 * Pairs the number of unacknowledged documents with a Pagination of EmployeePolicyDocument items.
 */
using GalbeRio.Client.BaseHttpClient.APIVersion1;

namespace GalbeRio.Common.Models.PolicyDocument
{
    public class PolicyDocumentsAndCount
    {
        public int UnacknowledgedCount { get; set; }

        public Pagination<EmployeePolicyDocument> PaginatedList { get; set; }
    }
}
