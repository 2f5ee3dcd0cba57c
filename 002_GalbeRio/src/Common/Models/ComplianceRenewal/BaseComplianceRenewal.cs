/*
 * A shared abstract model for renewal items, plus small holders for attachments and renewal-type
 * selections. Each subclass supplies the id, the display strings, a process status label and an
 * expiry check. EmployeeRenewal below is one such subclass: when ProcessStatus has no specific
 * value, its ProcessStatusLabel falls back to CheckExpiry. The two label properties choose their
 * wording from the runtime type of the instance.
 */
namespace GalbeRio.Common.Models.ComplianceRenewal
{
    public abstract class BaseComplianceRenewal
    {
        public abstract int Id { get; }
        public Attachment Attachment { get; set; }
        public abstract string DisplayDescription { get; }
        public abstract string DisplayReferenceNumber { get; }
        public abstract string DisplayDateTime { get; }
        public bool HasRequiredFieldsWarning { get; set; }
        public bool HasRequestProcess { get; set; }
        /// <summary>
        /// Nullable, so an item can carry no process state at all; the subclass label logic then
        /// decides the text from dates instead.
        /// </summary>
        public ProcessStatusEnum? ProcessStatus { get; set; }
        public abstract string ProcessStatusLabel { get; }
        public abstract string CheckExpiry();
        /// <summary>
        /// Uses an `is` type test, so SecurityLicense and any class derived from it get the licence
        /// wording, and every other subclass, EmployeeRenewal included, gets "COMPLIANCE".
        /// </summary>
        public string RenewalTypeLabel
        {
            get
            {
                if (this is SecurityLicense)
                {
                    return "SECURITY LICENCE";
                }
                return "COMPLIANCE";
            }

        }
        /// <summary>
        /// Same type test as RenewalTypeLabel. The text ends with " : " so a caller can append the
        /// number directly after it.
        /// </summary>
        public string NumberTypeLabel
        {
            get
            {
                if (this is SecurityLicense)
                {
                    return "Licence Number : ";
                }
                return "Reference Number : ";
            }
        }
    }

    public class ComplianceRenewalType : BaseSelectionModel
    {
        public int ComplianceId { get; set; }
        public string Name { get; set; }
        public ComplianceRenewalTypeEnum ComplianceType { get; set; }
        public bool Requested { get; set; }
        /// <summary>
        /// The selection list shows Name as its text.
        /// </summary>
        public override string SelectionListDisplayText => Name;
    }

    public class EmployeeSecurityLicenseProcessAttachment
    {
        public int? EmployeeSecurityLicenseProcessID { get; set; }
        public AttachmentInformation Attachment { get; set; }
        public int CreatedBy { get; set; }
    }

    /// <summary>
    /// Can carry either a remote Attachment or a local multipart file, and IsLocalFile records
    /// which of the two is set.
    /// </summary>
    public class ComplianceRenewalAttachment
    {
        public bool IsLocalFile { get; set; }
        public Attachment RemoteAttachment { get; set; }
        public MultipartRequestFile LocalFile { get; set; }
    }

    public class EmployeeRenewalProcessAttachment
    {
        public int? RenewalID { get; set; }
        public AttachmentInformation Attachment { get; set; }
        public int CreatedBy { get; set; }
    }

    public class EmployeeRenewalAttachment
    {
        public int? EmployeeRenewalProcessID { get; set; }
        public AttachmentInformation Attachment { get; set; }
        public int CreatedBy { get; set; }
    }
}
