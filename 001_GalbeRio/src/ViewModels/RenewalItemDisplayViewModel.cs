/*
 * Holds one employee renewal for read-only display, wrapping its server-side attachment, when
 * there is one, in the attachment list the view binds to.
 */
using System.Collections.Generic;
using System.Windows.Input;
using GalbeRio.Common.Models.ComplianceRenewal;
using GalbeRio.Common.Models.Renewal;

namespace GalbeRio.ViewModels
{
    /// <summary>
    /// One employee renewal shown read-only, with its attachment; IsEditable offers the edit
    /// button.
    /// </summary>
    public class RenewalItemDisplayViewModel : BaseViewModel
    {
        ICommand _viewAttachmentButtonTapped;

        public EmployeeRenewal EmployeeRenewal { get; }

        public bool IsEditable { get; }

        /// <summary>
        /// Holds at most one item: the constructor adds the renewal's remote attachment, marked as
        /// not a local file; without one the list stays empty.
        /// </summary>
        public List<ComplianceRenewalAttachment> Attachments { get; } = new List<ComplianceRenewalAttachment>();

        /// <summary>
        /// Set by the page, which opens the tapped attachment.
        /// </summary>
        public ICommand ViewAttachmentButtonTapped
        {
            get { return _viewAttachmentButtonTapped; }
            set
            {
                _viewAttachmentButtonTapped = value;
                // Raising the change lets a command assigned after the view has bound still reach
                // it.
                OnPropertyChanged(nameof(ViewAttachmentButtonTapped));
            }
        }

        public RenewalItemDisplayViewModel(EmployeeRenewal employeeRenewal, bool isEditable)
        {
            EmployeeRenewal = employeeRenewal;
            IsEditable = isEditable;
            if (employeeRenewal.Attachment != null)
            {
                Attachments.Add(new ComplianceRenewalAttachment { IsLocalFile = false, RemoteAttachment = employeeRenewal.Attachment });
            }
        }
    }
}
