/*
 * Validates one licence form and sends it, with its attachments, to the licence renewal service.
 * The licence object passed in is edited in place: LicenseNumber and ExpiryDate write straight
 * into it, and its server attachment, if any, seeds the inherited Attachments list.
 * SubmitLicenseCommand runs SubmitLicense, which checks the fields in a fixed order and then
 * submits. On success it raises ReloadListEventHandler and NavigationPopEventHandler so the owning
 * page can refresh its list and close. IsBusy, from the base class, blocks a second submit while
 * one is running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.ComplianceRenewal;
using GalbeRio.Helpers;
using GalbeRio.UtilityClass;
using GalbeRio.UtilityClass.CustomImagePicker;

namespace GalbeRio.ViewModels
{
    /// <summary>
    /// Edits one security licence and submits it for approval with its attachments; files picked
    /// on the device are uploaded, the ones already on the server are kept unless removed.
    /// </summary>
    public class LicenseItemViewModel : ComplianceRenewalAttachmentsViewModel
    {
        /// <summary>
        /// UK licence numbers are exactly this many digits.
        /// </summary>
        const int UK_LICENCE_NUMBER_LENGTH = 16;

        readonly IDialogService _dialogService;
        readonly ILicenseRenewalService _licenseRenewalService;

        /// <summary>
        /// Public fields set by the owning page; both are raised only after a successful submit,
        /// and a null handler is skipped.
        /// </summary>
        public EventHandler ReloadListEventHandler;
        public EventHandler NavigationPopEventHandler;

        public SecurityLicense SecurityLicense { get; }

        public string LicenseNumber
        {
            get { return SecurityLicense.LicenseNumber; }
            set
            {
                SecurityLicense.LicenseNumber = value;
                OnPropertyChanged(nameof(LicenseNumber));
            }
        }

        /// <summary>
        /// The picker shows today until an expiry date is picked.
        /// </summary>
        public DateTime ExpiryDate
        {
            get { return SecurityLicense.DueDateDateTime ?? DateTime.Today; }
            set
            {
                SecurityLicense.DueDateDateTime = value;
                OnPropertyChanged(nameof(ExpiryDate));
                // ExpiryDateText is raised as well because it changes from the placeholder to the
                // formatted date once a value exists.
                OnPropertyChanged(nameof(ExpiryDateText));
            }
        }

        public string ExpiryDateText => SecurityLicense.DueDateDateTime.HasValue
            ? SecurityLicense.DueDateDateTime.Value.ToString(Constants.DEFAULT_DAY_MONTH_YEAR_FORMAT)
            : "Tap to set the expiry date";

        public string LoadingMessage => Constants.LOADING_SAVE_REQUEST;

        public LicenseItemViewModel(SecurityLicense securityLicense, IDialogService dialogService, ILicenseRenewalService licenseRenewalService)
        {
            SecurityLicense = securityLicense;
            _dialogService = dialogService;
            _licenseRenewalService = licenseRenewalService;
            // A server attachment is wrapped as a non-local entry so it counts in the attachment
            // check at submit time.
            if (securityLicense.Attachment != null)
            {
                Attachments.Add(new ComplianceRenewalAttachment { IsLocalFile = false, RemoteAttachment = securityLicense.Attachment });
            }
        }

        #region Commands
        public ICommand SubmitLicenseCommand => new Command(async () => await SubmitLicense());
        #endregion

        async Task SubmitLicense()
        {
            // A tap while a submit is running is ignored.
            if (IsBusy)
            {
                return;
            }
            // The checks run in this order and stop at the first failure with its alert; the blank
            // check comes first so Length below is never read on null.
            if (string.IsNullOrWhiteSpace(LicenseNumber))
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.COMPLIANCE_RENEWAL_MISSING_REFERENCE_NUMBER, false);
                return;
            }
            // Only the UK server has a length rule: there a 15- or 17-character number is refused,
            // elsewhere any non-blank number passes.
            if (UserDefaultsManager.Server == ServerEnum.Uk && LicenseNumber.Length != UK_LICENCE_NUMBER_LENGTH)
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_LICENCE_CHARACTER_COUNT_EXCEED_MESSAGE, false);
                return;
            }
            // Checked on the licence, not on ExpiryDate, which would report today for an unset
            // date.
            if (!SecurityLicense.DueDateDateTime.HasValue)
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
                // Sends a snapshot of Attachments together with the base class's
                // _attachmentToBeDeleted list.
                var isSubmitted = await _licenseRenewalService.SubmitLicenseRequest(SecurityLicense, Attachments.ToList(), _attachmentToBeDeleted);
                if (!isSubmitted)
                {
                    // A false result from the service gets the generic failure alert; the finally
                    // block still clears IsBusy.
                    await _dialogService.ShowFailedDisplayAlertView(false);
                    return;
                }
                ReloadListEventHandler?.Invoke(this, EventArgs.Empty);
                // Reload is raised on the current thread; the pop is posted to the main thread
                // since it drives navigation.
                Device.BeginInvokeOnMainThread(() => NavigationPopEventHandler?.Invoke(this, EventArgs.Empty));
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception ex)
            {
                // Unexpected errors are reported to App Center with the method name under the
                // analytics key before the generic alert.
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "LicenseItemViewModel.SubmitLicense" } });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
