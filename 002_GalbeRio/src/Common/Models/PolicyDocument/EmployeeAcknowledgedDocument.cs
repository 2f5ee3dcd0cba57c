/*
 * Records that an employee acknowledged a document: when, the signature file name, the type and
 * share flag, and the sign-off and earlier-acknowledgement flags. EmployeePolicyDocument adds its
 * renewal period to DateAcknowledged. The device-time copy is nullable.
 */
using System;
namespace GalbeRio.Common.Models.PolicyDocument
{
    public class EmployeeAcknowledgedDocument
    {
        public int EmployeeDocumentId { get; set; }

        public int EmployeeId { get; set; }

        public DateTime DateAcknowledged { get; set; }

        public string SignatureAzureFileName { get; set; }

        public string DocumentType { get; set; }

        public bool RequiresSignOffBeforeShift { get; set; }

        public bool HasPreviousAcknowledgement { get; set; }

        public int PolicyDocumentId { get; set; }

        public bool IsShared { get; set; }

        public DateTime? DateAcknowledgedDeviceTime { get; set; }
    }
}
