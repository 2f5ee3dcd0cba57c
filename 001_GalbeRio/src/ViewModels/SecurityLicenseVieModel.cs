/*
 * Loads an employee's security licences from the compliance renewal service into a bindable list
 * and remembers the licence last tapped. GetLicenses sets IsBusy for the length of the call and
 * replaces Licenses with the result. A null context or licence list is turned into an empty list.
 * On failure the previous list stays and an alert is shown; a no-internet failure gets its own
 * alert, and any other failure is also sent to App Center Crashes. ItemTapped only stores the
 * licence in SelectedLicense.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;

namespace GalbeRio.ViewModels
{
    /// <summary>
    /// An employee's security licences.
    /// </summary>
    public class SecurityLicenseVieModel : BaseViewModel
    {
        readonly IDialogService _dialogService;
        readonly IComplianceRenewalService _complianceRenewalService;
        /// <summary>
        /// Starts as an empty list so HasNoLicenses can be read before the first load without
        /// hitting a null.
        /// </summary>
        List<SecurityLicense> _licenses = new List<SecurityLicense>();
        SecurityLicense _selectedLicense;

        public List<SecurityLicense> Licenses
        {
            get { return _licenses; }
            set
            {
                _licenses = value;
                OnPropertyChanged(nameof(Licenses));
                // HasNoLicenses is computed from Licenses, so it has to be raised here as well or
                // an empty-state binding would keep its old value.
                OnPropertyChanged(nameof(HasNoLicenses));
            }
        }

        /// <summary>
        /// Reads Count directly, so it would throw if Licenses were set to null; GetLicenses never
        /// assigns null.
        /// </summary>
        public bool HasNoLicenses => Licenses.Count == 0;

        /// <summary>
        /// The licence last opened from the list.
        /// </summary>
        public SecurityLicense SelectedLicense
        {
            get { return _selectedLicense; }
            set
            {
                _selectedLicense = value;
                OnPropertyChanged(nameof(SelectedLicense));
            }
        }

        public SecurityLicenseVieModel(IDialogService dialogService)
        {
            _dialogService = dialogService;
            // Unlike the dialog service, the compliance service is not passed in but taken from
            // the Xamarin.Forms DependencyService.
            _complianceRenewalService = DependencyService.Get<IComplianceRenewalService>();
        }

        public async Task GetLicenses(int employeeId)
        {
            try
            {
                IsBusy = true;
                var complianceRenewalContext = await _complianceRenewalService.GetComplianceRenewalList(employeeId);
                // For example, a context whose SecurityLicenses is null gives an empty list, so
                // HasNoLicenses becomes true rather than the page failing on a null list.
                Licenses = complianceRenewalContext?.SecurityLicenses ?? new List<SecurityLicense>();
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception ex)
            {
                // Tags the error with the method name under the analytics key so crash reports
                // show where it came from.
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "SecurityLicenseVieModel.GetLicenses" } });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                // Cleared on success and on both failure paths, after the alert has been awaited.
                IsBusy = false;
            }
        }

        public void ItemTapped(SecurityLicense securityLicense)
        {
            SelectedLicense = securityLicense;
        }
    }
}
