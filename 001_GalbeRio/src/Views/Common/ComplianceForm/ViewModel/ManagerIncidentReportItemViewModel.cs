/*
 * Wraps one submitted incident report in a manager's list and sends changes to its two flags,
 * approved and shown in the customer portal, to the incident report service. Each flag has its own
 * busy property. Both flags can therefore be in flight at once, but one flag cannot be sent twice
 * at the same time. After a call succeeds, the local report takes the server's value, or the
 * flipped value if the reply is null, and a change notice refreshes the binding. Failures from
 * both calls go to one handler that picks the alert by exception type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.ComplianceForm.ViewModel
{
    /// <summary>
    /// One row of the manager's incident report list: the report and its approve and
    /// show-to-customer switches, each sent to the server on its own.
    /// </summary>
    public class ManagerIncidentReportItemViewModel : BaseViewModel
    {
        #region Fields
        private readonly IIncidentReportFormService _incidentReportFormService;
        /// <summary>
        /// The dialog service comes from the dependency service when the object is built. The
        /// report service is passed into the constructor.
        /// </summary>
        private readonly IDialogService _dialogService = DependencyService.Get<IDialogService>();
        #endregion

        #region Properties
        private ComplianceSubmitted _incidentReport;
        public ComplianceSubmitted IncidentReport
        {
            get { return _incidentReport; }
            set
            {
                _incidentReport = value;
                OnPropertyChanged(nameof(IncidentReport));
                // IsApproved and IsShowToCustomer read from the report, so replacing the report
                // must also refresh them.
                OnPropertyChanged(nameof(IsApproved));
                OnPropertyChanged(nameof(IsShowToCustomer));
            }
        }

        /// <summary>
        /// A report the server has not marked reads as not approved.
        /// </summary>
        public bool IsApproved
        {
            get { return IncidentReport?.IsApproved ?? false; }
        }

        public bool IsShowToCustomer
        {
            get { return IncidentReport?.IsEnableToShowInCustomerPortal ?? false; }
        }

        private bool _isBusyIsApproved;
        public bool IsBusyIsApproved
        {
            get { return _isBusyIsApproved; }
            set
            {
                _isBusyIsApproved = value;
                OnPropertyChanged(nameof(IsBusyIsApproved));
            }
        }

        private bool _isBusyShowToCustomer;
        public bool IsBusyShowToCustomer
        {
            get { return _isBusyShowToCustomer; }
            set
            {
                _isBusyShowToCustomer = value;
                OnPropertyChanged(nameof(IsBusyShowToCustomer));
            }
        }
        #endregion

        #region Constructor
        public ManagerIncidentReportItemViewModel(ComplianceSubmitted incidentReport, IIncidentReportFormService incidentReportFormService)
        {
            _incidentReportFormService = incidentReportFormService;
            IncidentReport = incidentReport;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Flips the approved flag on the server; the other flag is sent as null so it stays as it
        /// is. A second tap while the first is still running is ignored.
        /// </summary>
        public async Task UpdateApproveStatus()
        {
            if (IsBusyIsApproved)
                return;

            IsBusyIsApproved = true;
            try
            {
                // IncidentReport must not be null here, since its ComplianceID is read. The
                // company ID comes from UserDefaultsManager.
                var updatedReport = await _incidentReportFormService.UpdateStatus(IncidentReport.ComplianceID, UserDefaultsManager.CurrentUserCompanyId, !IsApproved, null);
                // IsApproved is read before the assignment, so a null reply still flips the local
                // flag: true becomes false and false becomes true. A non-null reply wins even if
                // it differs.
                IncidentReport.IsApproved = updatedReport?.IsApproved ?? !IsApproved;
                // The report is changed in place and the IncidentReport setter does not run, so
                // the notice has to be raised here.
                OnPropertyChanged(nameof(IsApproved));
            }
            catch (Exception e)
            {
                // On failure the local flag is left as it was, so the switch shows the old state.
                await ShowUpdateError(e, nameof(UpdateApproveStatus));
            }
            finally
            {
                // The guard is released even after a failure, so the next tap is accepted.
                IsBusyIsApproved = false;
            }
        }

        /// <summary>
        /// Flips whether the customer portal shows this report; the approved flag is sent as null.
        /// </summary>
        public async Task UpdateShowToCustomerStatus()
        {
            if (IsBusyShowToCustomer)
                return;

            IsBusyShowToCustomer = true;
            try
            {
                var updatedReport = await _incidentReportFormService.UpdateStatus(IncidentReport.ComplianceID, UserDefaultsManager.CurrentUserCompanyId, null, !IsShowToCustomer);
                // Same rule as the approve flag: the server's value if it replied, otherwise the
                // opposite of the value read before the call.
                IncidentReport.IsEnableToShowInCustomerPortal = updatedReport?.IsEnableToShowInCustomerPortal ?? !IsShowToCustomer;
                OnPropertyChanged(nameof(IsShowToCustomer));
            }
            catch (Exception e)
            {
                await ShowUpdateError(e, nameof(UpdateShowToCustomerStatus));
            }
            finally
            {
                IsBusyShowToCustomer = false;
            }
        }

        /// <summary>
        /// No connection gives the no-internet alert. A server validation error gives an alert with
        /// its message and code. Any other exception is logged to crash analytics under this class
        /// and the given method name, then shown as a generic failure.
        /// </summary>
        async Task ShowUpdateError(Exception exception, string methodName)
        {
            switch (exception)
            {
                case NoInternetException _:
                    await _dialogService.ShowNoInternetExceptionAlertView();
                    break;
                case ApiValidationException apiException:
                    var validationResult = apiException.GetValidationResult();
                    await _dialogService.ShowFailedDisplayAlertView(validationResult.Message, validationResult.Code, false);
                    break;
                default:
                    Crashes.TrackError(exception, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, $"{nameof(ManagerIncidentReportItemViewModel)}.{methodName}" } });
                    await _dialogService.ShowFailedDisplayAlertView(false);
                    break;
            }
        }
        #endregion
    }
}
