/*
 * Shared base for the digital occurrence log screens, holding the service references, the
 * scrolling list of log items and the state of the failed-report banner. GetEmployeeStatus asks
 * the employee service for the current clock-in and stores it. GetDigitalOccurrenceTemplate then
 * uses that stored position and location, so the status call has to succeed first. Errors from the
 * services are shown as alerts and do not reach the caller; the caller gets null or an empty
 * clock-in object instead.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using System.Linq;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Client.Interfaces;
using System;
using System.Windows.Input;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;
using Microsoft.AppCenter.Crashes;

namespace GalbeRio.Views.Common.DailyOccurenceLog.ViewModel
{
    public class BaseDigitalOccurrenceViewModel: BaseViewModel
    {
        internal IIncidentReportFormService _incidentReportFormService;
        internal IDialogService _dialogService;
        internal IEmployeeService _employeeService;
        internal IDigitalOccurenceService _digitalOccurenceService;

        /// <summary>
        /// Initialised here so bindings have a collection before any data loads; the setter raises
        /// a change so that swapping in a new collection updates the list.
        /// </summary>
        private InfiniteScrollCollection<ManagerDigitalOccurenceItemViewModel> _digitalOccurenceLogs = new InfiniteScrollCollection<ManagerDigitalOccurenceItemViewModel>();
        public InfiniteScrollCollection<ManagerDigitalOccurenceItemViewModel> DigitalOccurenceLogs
        {
            get => _digitalOccurenceLogs;
            set
            {
                _digitalOccurenceLogs = value;
                OnPropertyChanged(nameof(DigitalOccurenceLogs));
            }
        }

        /// <summary>
        /// Raised by the ResendFailedReport command; the page subscribes to it to open the resend
        /// screen.
        /// </summary>
        public EventHandler ResendFailedReportHandler;

        private bool _isFailedReportShow;
        public bool IsFailedReportShow
        {
            get => _isFailedReportShow;
            set
            {
                _isFailedReportShow = value;
                OnPropertyChanged(nameof(IsFailedReportShow));
            }
        }

        private string _failedReportMessage;
        public string FailedReportMessage
        {
            get => _failedReportMessage;
            set
            {
                _failedReportMessage = value;
                OnPropertyChanged(nameof(FailedReportMessage));
            }
        }

        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        /// <summary>
        /// Set only by a successful GetEmployeeStatus, and read by GetDigitalOccurrenceTemplate.
        /// </summary>
        internal EmployeeClockIn _employeeClockIn;

        public BaseDigitalOccurrenceViewModel(IDigitalOccurenceService occurenceService,
                                              IDialogService dialogService,
                                              IIncidentReportFormService incidentReportFormService,
                                              IEmployeeService employeeService)
        {
            _incidentReportFormService = incidentReportFormService;
            _dialogService = dialogService;
            _employeeService = employeeService;
            _digitalOccurenceService = occurenceService;
        }

        /// <summary>
        /// Passing true hides the banner straight away. Otherwise the cached report is read on the
        /// main thread and the banner is shown only when one exists; if none is found, the banner
        /// keeps its current state.
        /// </summary>
        public void CheckFailedReportBanner(bool uncheckFailedReport = false)
        {
            if (uncheckFailedReport)
            {
                IsFailedReportShow = false;
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var incidentReport = await CachedData.Instance.CachedIncidentReport.OccurrenceReport();

                    if (incidentReport != null)
                    {
                        IsFailedReportShow = true;
                        // The message is filled with the report's position name and its creation
                        // time, which must be set, in the app's default time and date format.
                        FailedReportMessage = (string.Format(Constants.DigitalOccurrenceLog.DIGITAL_OCCURRENCE_FAILED_MESSAGE,
                                                            incidentReport.PositionName, incidentReport.DateCreated.Value.ToString(Constants.DEFAULT_TIME_DATE_FORMAT)));
                    }
                });
            }
        }

        public async Task<ComplianceTemplate> GetDigitalOccurrenceTemplate()
        {
            ComplianceTemplate complianceTemplateLocationLoad = null;

            try
            {
                IsBusy = true;
                // Templates are fetched for the clocked-in position, and the one whose id matches
                // the configured digital occurrence template id is kept.
                var digitalOccurrenceTemplate = (await _incidentReportFormService.GetTemplates(_employeeClockIn.PositionID, false, string.Empty, false, null, null)).Where(tl => tl.ComplianceFormTemplateID == UserDefaultsManager.IncidentReport.DigitalOccurenceTemplateId).FirstOrDefault();
                // The clock-in's position and location ids must have values. Any exception here,
                // as in the fetch, shows the failed alert and leads to the null return below.
                digitalOccurrenceTemplate.PositionId = _employeeClockIn.PositionID.Value;
                digitalOccurrenceTemplate.PositionName = _employeeClockIn.PositionName;
                digitalOccurrenceTemplate.LocationId = _employeeClockIn.LocationID.Value;
                digitalOccurrenceTemplate.LocationName = _employeeClockIn.LocationName;
                return digitalOccurrenceTemplate;
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }

            return complianceTemplateLocationLoad;
        }

        public async Task<EmployeeClockIn> GetEmployeeStatus()
        {
            // Starts as an empty object, so the caller gets a non-null result with no data when
            // the call fails; _employeeClockIn then keeps its earlier value.
            EmployeeClockIn employeeClockInStatus = new EmployeeClockIn();

            try
            {
                IsBusy = true;
                employeeClockInStatus = await _employeeService.IsEmployeeClockedIn();
                _employeeClockIn = employeeClockInStatus;

            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }

            return employeeClockInStatus;
        }

        public ICommand ResendFailedReport
        {
            get
            {
                return new Command(async (checkedImage) =>
                {
                    // The sender and arguments are passed as null; the handler only needs the
                    // signal.
                    ResendFailedReportHandler?.Invoke(null, null);
                });
            }
        }
    }
}
