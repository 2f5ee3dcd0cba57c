/*
 * Edits one employee renewal in place: the bound properties write straight into the
 * EmployeeRenewal passed to the constructor, so that object holds the edits even before anything
 * is submitted. SelectRenewalTypeCommand raises NavigationSelectionPage, and the chosen type comes
 * back through UpdateEmployeeRenewal. SubmitEmployeeRenewal checks type, reference number, expiry
 * date and attachments in that order, stopping at the first one missing, then sends the renewal
 * with the current attachments and the inherited list of attachments to delete. On success it
 * raises ReloadListEventHandler and then, on the main thread, NavigationPopEventHandler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.ComplianceRenewal;
using GalbeRio.Common.Models.Renewal;
using GalbeRio.UtilityClass;
using GalbeRio.UtilityClass.CustomImagePicker;

namespace GalbeRio.ViewModels
{
    /// <summary>
    /// Edits one employee renewal (its type, reference number, expiry and attachments) and submits
    /// it for approval.
    /// </summary>
    public class RenewalItemViewModel : ComplianceRenewalAttachmentsViewModel
    {
        readonly IDialogService _dialogService;
        readonly ILicenseRenewalService _licenseRenewalService;

        public EventHandler ReloadListEventHandler;
        public EventHandler NavigationPopEventHandler;

        /// <summary>
        /// Raised to let the page open the list of renewal types to pick from.
        /// </summary>
        public EventHandler NavigationSelectionPage;

        public EmployeeRenewal EmployeeRenewal { get; }

        /// <summary>
        /// UpdateEmployeeRenewal copies the type name into Description, so after a pick this shows
        /// the name instead of the placeholder.
        /// </summary>
        public string DescriptionText => string.IsNullOrEmpty(EmployeeRenewal.Description) ? Constants.COMPLIANCE_RENEWAL_TAP_TO_ADD_DESCRIPTION : EmployeeRenewal.Description;

        public string ReferenceNumber
        {
            get { return EmployeeRenewal.ReferenceNumber; }
            set
            {
                EmployeeRenewal.ReferenceNumber = value;
                OnPropertyChanged(nameof(ReferenceNumber));
            }
        }

        /// <summary>
        /// The picker shows today until an expiry date is picked.
        /// </summary>
        public DateTime ExpiryDate
        {
            get { return EmployeeRenewal.Date ?? DateTime.Today; }
            set
            {
                EmployeeRenewal.Date = value;
                OnPropertyChanged(nameof(ExpiryDate));
                // ExpiryDateText is derived from the same Date, so it is raised too.
                OnPropertyChanged(nameof(ExpiryDateText));
            }
        }

        /// <summary>
        /// Reads Date directly rather than ExpiryDate, so the placeholder text stays until a date
        /// is set even though the picker already shows today.
        /// </summary>
        public string ExpiryDateText => EmployeeRenewal.Date.HasValue
            ? EmployeeRenewal.Date.Value.ToString(Constants.DEFAULT_DAY_MONTH_YEAR_FORMAT)
            : "Tap to set the expiry date";

        public string LoadingMessage => Constants.LOADING_SAVE_REQUEST;

        public RenewalItemViewModel(EmployeeRenewal employeeRenewal, ILicenseRenewalService licenseRenewalService, IDialogService dialogService)
        {
            EmployeeRenewal = employeeRenewal;
            _licenseRenewalService = licenseRenewalService;
            _dialogService = dialogService;
            // An existing renewal starts with its remote attachment as the only list entry, marked
            // as not local.
            if (employeeRenewal.Attachment != null)
            {
                Attachments.Add(new ComplianceRenewalAttachment { IsLocalFile = false, RemoteAttachment = employeeRenewal.Attachment });
            }
        }

        /// <summary>
        /// Takes the picked renewal type; a type already requested is refused.
        /// </summary>
        public void UpdateEmployeeRenewal(ComplianceRenewalType complianceRenewalType)
        {
            if (complianceRenewalType == null)
            {
                return;
            }
            // A type flagged Requested is allowed only when it is the renewal's own type, e.g.
            // editing renewal 12 and picking type 12 passes, but picking a requested type 15 is
            // refused and nothing changes.
            if (complianceRenewalType.Requested && complianceRenewalType.ComplianceId != EmployeeRenewal.RenewalID)
            {
                _dialogService.ShowFailedDisplayAlertView(Constants.COMPLIANCE_RENEWAL_ALREADY_SUBMITTED_REQUEST, false);
                return;
            }
            // RenewalID stores the picked type's ComplianceId and is also the id submitted with
            // the request.
            EmployeeRenewal.RenewalID = complianceRenewalType.ComplianceId;
            EmployeeRenewal.Name = complianceRenewalType.Name;
            EmployeeRenewal.Description = complianceRenewalType.Name;
            OnPropertyChanged(nameof(DescriptionText));
        }

        #region Commands
        /// <summary>
        /// Each read of these properties builds a new Command.
        /// </summary>
        public ICommand SelectRenewalTypeCommand => new Command(() => NavigationSelectionPage?.Invoke(this, EventArgs.Empty));

        public ICommand SubmitEmployeeRenewalCommand => new Command(async () => await SubmitEmployeeRenewal());
        #endregion

        async Task SubmitEmployeeRenewal()
        {
            // Guards against a second tap while a submission is still running.
            if (IsBusy)
            {
                return;
            }
            // A RenewalID of 0 means no renewal type has been picked yet.
            if (EmployeeRenewal.RenewalID == 0)
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.COMPLIANCE_RENEWAL_MISSING_CORRECT_DESCRIPTION, false);
                return;
            }
            if (string.IsNullOrWhiteSpace(ReferenceNumber))
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.COMPLIANCE_RENEWAL_MISSING_REFERENCE_NUMBER, false);
                return;
            }
            if (!EmployeeRenewal.Date.HasValue)
            {
                await _dialogService.ShowFailedDisplayAlertView("Please select the expiry date.", false);
                return;
            }
            if (!Attachments.Any())
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.COMPLIANCE_RENEWAL_MISSING_ATTACHMENT, false);
                return;
            }

            try
            {
                IsBusy = true;
                // Attachments is copied with ToList, and _attachmentToBeDeleted comes from the
                // base class.
                var isSubmitted = await _licenseRenewalService.SubmitEmployeeRenewalRequest(EmployeeRenewal, Attachments.ToList(), _attachmentToBeDeleted, EmployeeRenewal.RenewalID);
                if (!isSubmitted)
                {
                    // A false result shows the generic failure and skips the reload and
                    // navigation.
                    await _dialogService.ShowFailedDisplayAlertView(false);
                    return;
                }
                ReloadListEventHandler?.Invoke(this, EventArgs.Empty);
                // The list reload is raised on the current thread first; the pop is posted to the
                // main thread.
                Device.BeginInvokeOnMainThread(() => NavigationPopEventHandler?.Invoke(this, EventArgs.Empty));
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception ex)
            {
                // The method key tags the crash report so it can be traced to this submission.
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "RenewalItemViewModel.SubmitEmployeeRenewal" } });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                // Cleared in every case, including the early returns inside the try.
                IsBusy = false;
            }
        }
    }
}
