/*
 * Wraps one security licence for read-only display, with an IsEditable flag set at construction.
 * The constructor turns the licence's single attachment, when it has one, into a one-item
 * Attachments list marked as a server file. The page can then show it the same way as attachments
 * being edited. ViewAttachmentCommand is set by the page and raises a change notification.
 */
using System.Collections.Generic;
using System.Windows.Input;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.ComplianceRenewal;

namespace GalbeRio.ViewModels
{
    /// <summary>
    /// One security licence shown read-only, with its attachment; IsEditable offers the edit
    /// button.
    /// </summary>
    public class LicenseItemDisplayViewModel : BaseViewModel
    {
        ICommand _viewAttachmentCommand;

        public SecurityLicense SecurityLicense { get; }

        public bool IsEditable { get; }

        public List<ComplianceRenewalAttachment> Attachments { get; } = new List<ComplianceRenewalAttachment>();

        /// <summary>
        /// Set by the page, which opens the tapped attachment.
        /// </summary>
        public ICommand ViewAttachmentCommand
        {
            get { return _viewAttachmentCommand; }
            set
            {
                _viewAttachmentCommand = value;
                OnPropertyChanged(nameof(ViewAttachmentCommand));
            }
        }

        public LicenseItemDisplayViewModel(SecurityLicense securityLicense, bool isEditable)
        {
            SecurityLicense = securityLicense;
            IsEditable = isEditable;
            // A licence without an attachment leaves the list empty.
            if (securityLicense.Attachment != null)
            {
                Attachments.Add(new ComplianceRenewalAttachment { IsLocalFile = false, RemoteAttachment = securityLicense.Attachment });
            }
        }
    }
}
