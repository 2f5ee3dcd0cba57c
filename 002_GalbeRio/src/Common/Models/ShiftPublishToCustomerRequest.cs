/*
 * Adds a customer ID, shift IDs, shift-to-customer pairs and shared staff entries to the base
 * publish-week fields.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class ShiftPublishToCustomerRequest : ShiftToShareRequest
    {
        public List<ShiftIDCustomerId> ShiftIDCustomerIds { get; set; }
        public IEnumerable<CustomerSharedStaff> SharedStaff { get; set; }
        public int CustomerID { get; set; }
        public List<int> ShiftIDs { get; set; }
    }
}
