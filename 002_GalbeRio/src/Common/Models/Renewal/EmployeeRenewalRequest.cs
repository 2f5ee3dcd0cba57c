/*
 * One submitted request against an employee renewal, linked by EmployeeRenewalID, with its status
 * and submitter.
 */
using System;

namespace GalbeRio.Common.Models.Renewal
{
    public class EmployeeRenewalRequest
    {
        public int ID { get; set; }
        public int EmployeeRenewalID { get; set; }
        public DateTime? Date { get; set; }
        public string ReferenceNumber { get; set; }
        public int? FileAttachmentID { get; set; }
        public RenewalRequestStatus RequestStatus { get; set; }
        public DateTime CreatedDate { get; set; }
        public int SubmittedByID { get; set; }
    }
}
