/*
 * Base document shape shared by employee and patrol site documents: names, stored file names,
 * signature, acknowledgement and renewal rules, and origin.
 */
using Newtonsoft.Json;

namespace GalbeRio.Common.Models.PolicyDocument
{
    public class PolicyDocumentDetail
    {
        public int PolicyDocumentDetailID { get; set; }

        public string Name { get; set; }

        public string FileName { get; set; }

        public string AzureFileName { get; set; }

        public bool RequiresSignature { get; set; }

        public bool RequiresAcknowledgementBeforeNextShift { get; set; }

        public bool RequiresRenewal { get; set; }

        /// <summary>
        /// A count of months; EmployeePolicyDocument treats null as 0.
        /// </summary>
        public int? RenewalPeriod { get; set; }

        public bool IsActive { get; set; }

        public int AssignedBy { get; set; }

        public int PolicyDocumentID { get; set; }

        public string DocumentOrigin { get; set; }

        public bool AllowStaffToView { get; set; }

        [JsonIgnore]
        public bool IsViewOnly
        {
            // View-only needs staff viewing allowed with neither acknowledgement nor signature
            // required; not serialized.
            get { return AllowStaffToView && RequiresAcknowledgementBeforeNextShift == false && RequiresSignature == false;}
        }
    }
}
