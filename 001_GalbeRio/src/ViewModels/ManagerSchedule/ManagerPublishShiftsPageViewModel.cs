/*
 * Backs the publish page for one customer and one week. It lists the people with shifts to
 * publish, lets the manager approve overtime, and sends the publish request. The week is fixed in
 * the constructor from the selected date, and every request uses those two bounds. The page is
 * expected to run LoadEmployeeListCommand first, since HasOvertimeHours, HasSkillNotMatch and the
 * shift ids in PublishShifts are all read from Employees. It can then call ApproveOvertime and
 * PublishShifts, which return a bool for the page to act on. RequestType tells the view which
 * request the current IsBusy belongs to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Helpers;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    /// <summary>
    /// The staff whose shifts in the selected week are ready to publish, the channels that tell
    /// them, and the publish request with its overtime and skill overrides.
    /// </summary>
    public class ManagerPublishShiftsPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Fixed for the page's life: the customer's location id and the first and last day of the
        /// selected week.
        /// </summary>
        readonly int _customerId;
        readonly DateTime _startWeek;
        readonly DateTime _endWeek;
        readonly IPublishShiftsService _publishShiftsService;
        readonly IDialogService _dialogService;

        ManagerUpdateManagerPublishShiftsPageRequestType _requestType;
        public ManagerUpdateManagerPublishShiftsPageRequestType RequestType
        {
            get { return _requestType; }
            set
            {
                _requestType = value;
                OnPropertyChanged(nameof(RequestType));
            }
        }

        List<PublishByPersonDetailsModel> _employees = new List<PublishByPersonDetailsModel>();
        public List<PublishByPersonDetailsModel> Employees
        {
            get { return _employees; }
            set
            {
                _employees = value;
                OnPropertyChanged(nameof(Employees));
            }
        }

        bool _isEmail;
        public bool IsEmail
        {
            get { return _isEmail; }
            set
            {
                _isEmail = value;
                OnPropertyChanged(nameof(IsEmail));
            }
        }

        bool _isMobileSMS;
        public bool IsMobileSMS
        {
            get { return _isMobileSMS; }
            set
            {
                _isMobileSMS = value;
                OnPropertyChanged(nameof(IsMobileSMS));
            }
        }

        bool _isMobileNotification;
        public bool IsMobileNotification
        {
            get { return _isMobileNotification; }
            set
            {
                _isMobileNotification = value;
                OnPropertyChanged(nameof(IsMobileNotification));
            }
        }

        /// <summary>
        /// True once the overtime of this week's shifts is approved with the manager's password.
        /// </summary>
        public bool IsOvertimeApproved { get; private set; }

        /// <summary>
        /// Computed on every read from Employees; no change is raised for them when Employees is
        /// replaced, so the page reads them after the load finishes.
        /// </summary>
        public bool HasOvertimeHours => Employees.Any(e => e.HasOvertimeHours);

        public bool HasSkillNotMatch => Employees.Any(e => !e.IsSkillCompliant);

        public ManagerPublishShiftsPageViewModel(int customerId, DateTime selectedDateTime, IPublishShiftsService publishShiftsService, IDialogService dialogService)
        {
            _customerId = customerId;
            // Start and end of the week that holds the selected date, as the date helpers define
            // it; every request below uses this pair.
            _startWeek = selectedDateTime.GetStartDayOfTheWeek();
            _endWeek = selectedDateTime.GetEndDayOfTheWeek();
            _publishShiftsService = publishShiftsService;
            _dialogService = dialogService;
        }

        public ICommand LoadEmployeeListCommand => new Command(async () =>
        {
            // Set before IsBusy so the view already knows which request the busy state belongs to.
            RequestType = ManagerUpdateManagerPublishShiftsPageRequestType.LoadEmployeeList;
            IsBusy = true;
            try
            {
                // A null list is stored as empty so the Any checks and the shift id gathering
                // never read null.
                Employees = await _publishShiftsService.GetV2PublishByPersonDetails(_customerId, UserDefaultsManager.CurrentUserCompanyId, _startWeek, _endWeek) ?? new List<PublishByPersonDetailsModel>();
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        });

        /// <summary>
        /// Checks the password against the company's overtime lock; a refusal shows an alert.
        /// </summary>
        public async Task<bool> ApproveOvertime(string password)
        {
            IsBusy = true;
            try
            {
                var response = await _publishShiftsService.ApproveOvertimeShift(password, UserDefaultsManager.CurrentUserCompanyId);
                // A null response counts as refused. After an exception the flag keeps its earlier
                // value, false unless a previous call approved it, and that value is what the
                // method returns.
                IsOvertimeApproved = response != null && response.IsApproved;
                if (!IsOvertimeApproved)
                {
                    await _dialogService.ShowFailedDisplayAlertView("Overtime was not approved", false);
                }
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }

            return IsOvertimeApproved;
        }

        /// <summary>
        /// Publishes every listed shift. Returns true when the server published them; failures
        /// show their alert and return false.
        /// </summary>
        public async Task<bool> PublishShifts(SkillNotMatchOverrideViewResponse skillMatchOverride)
        {
            RequestType = ManagerUpdateManagerPublishShiftsPageRequestType.PublishShift;
            IsBusy = true;
            try
            {
                // A person row with no shift list stands for a single shift.
                var shiftIds = Employees.SelectMany(e => e.Shifts ?? new List<PublishByPersonDetailsModel> { e })
                                        .Select(s => s.ScheduleShiftId)
                                        .Distinct()
                                        .ToList();

                // For the ids gathered above, a row with shifts 10 and 11 and a row with no list
                // but ScheduleShiftId 12 give [10, 11, 12]. A repeated id is sent once, and a row
                // whose list is empty adds nothing. The request covers the week in StartTime and
                // EndTime, names the week by its first day, and carries the chosen notice channels
                // and any skill override.
                var request = new PublishShiftRequestModel
                {
                    LocationId = _customerId,
                    IsEmail = IsEmail,
                    IsMobileSMS = IsMobileSMS,
                    IsMobileNotification = IsMobileNotification,
                    StartTime = _startWeek,
                    EndTime = _endWeek,
                    PublishedWeek = _startWeek,
                    Ids = shiftIds,
                    SkillMatchOverrideRequest = skillMatchOverride
                };

                // Only a null response counts as failure here; any returned object is taken as
                // published.
                var response = await _publishShiftsService.PublishShifts(request);
                if (response == null)
                {
                    await _dialogService.ShowFailedDisplayAlertView("Publishing of shifts failed", false);
                    return false;
                }

                return true;
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                // Validation errors from the API show the server's own message instead of the
                // generic text.
                await _dialogService.ShowFailedDisplayAlertView(ex.Message, false);
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }

            // Reached only after one of the catch blocks has shown its alert.
            return false;
        }
    }
}
