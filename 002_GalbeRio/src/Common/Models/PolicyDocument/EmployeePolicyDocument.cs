/*
 * Attaches an employee's acknowledgement to a policy document and derives whether it is done or
 * has lapsed, comparing against DateTime.Now.
 */
using System;
using Newtonsoft.Json;

namespace GalbeRio.Common.Models.PolicyDocument
{
    public class EmployeePolicyDocument : PolicyDocumentDetail
    {
        public EmployeeAcknowledgedDocument EmployeeAcknowledgedDocument { get; set; }

        public int EmployeeDocumentId { get; set; }

        public string DocumentType { get; set; }

        public bool IsShared { get; set; }

        /// <summary>
        /// Not serialized; it holds only what client code sets.
        /// </summary>
        [JsonIgnore]
        public bool IsFirstIndex { get; set; }

        /// <summary>
        /// Done only when acknowledged and not lapsed; an unacknowledged document is never done.
        /// </summary>
        [JsonIgnore]
        public bool IsDoneStatus { get { return EmployeeAcknowledgedDocument != null && !HasLapsedRenewalPeriod; } }

        [JsonIgnore]
        public bool HasLapsedRenewalPeriod
        {
            get
            {
                if (RequiresRenewal && EmployeeAcknowledgedDocument != null)
                {
                    // Example: acknowledged at time T with RenewalPeriod 12, it lapses once now
                    // passes T plus 12 months. A null period counts as 0, so it lapses just after
                    // T.
                    var lapseIndicator = EmployeeAcknowledgedDocument.DateAcknowledged.AddMonths(RenewalPeriod.HasValue ? RenewalPeriod.Value : 0);
                    return DateTime.Now > lapseIndicator;
                }

                // Reached without an acknowledgement or without renewal, so the result is true
                // only when renewal is required and nothing is acknowledged.
                return RequiresRenewal;
            }
        }
    }
}
