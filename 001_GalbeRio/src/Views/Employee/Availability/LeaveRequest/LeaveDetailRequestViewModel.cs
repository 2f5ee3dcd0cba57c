/*
 * Drives the leave request form for a span of days. The constructor copies any pending request's
 * reason and first assigned manager, then starts LoadDetailsCommand. That command fetches the
 * company's leave details, which hold the managers and leave types, and the current employee's
 * leave balance. A pending request's leave type is matched by id once the types arrive. The
 * pickers only raise NavigateToListEventHandler with an origin string, so the page opens the list
 * and sets Manager or TimeSheetEntryType. SubmitCommand requires a manager, a type and a reason,
 * saves them with the leave lists given at construction, and raises PopPageEventHandler on
 * success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models.EmployeeLeave;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Employee.Availability.LeaveRequest
{
    /// <summary>
    /// Leave request for the chosen days: loads the managers and leave types to choose from and
    /// the employee's leave balance, then sends the request to the chosen manager.
    /// </summary>
    public class LeaveDetailRequestViewModel : BaseViewModel
    {
        /// <summary>
        /// These origin strings go out through NavigateToListEventHandler;
        /// LeaveRequestDetailListPage checks for MANAGERS_ORIGIN and treats any other value as the
        /// leave type list.
        /// </summary>
        public const string MANAGERS_ORIGIN = "Managers";
        public const string LEAVE_TYPES_ORIGIN = "LeaveTypes";

        readonly IScheduleService _scheduleService;
        readonly IEmployeeLeaveService _employeeLeaveService;
        readonly IDialogService _dialogService;
        readonly DateTime _startDate;
        readonly DateTime _endDate;
        /// <summary>
        /// These three lists go unchanged to SaveLeaveRequest; this class never reads or changes
        /// them.
        /// </summary>
        readonly List<LeaveRequestModel> _newLeaves;
        readonly List<LeaveRequestModel> _updateLeaves;
        readonly List<CalendarEventModel> _updatedCalendarEventModels;
        /// <summary>
        /// Null for a fresh request; when set, the constructor and LoadDetailsCommand take its
        /// reason, manager and leave type as starting values.
        /// </summary>
        readonly LeaveRequestModel _existingPendingLeave;

        LeaveDetailRequestType _requestType;
        EmployeeDto _manager;
        TimesheetEntryType _timeSheetEntryType;
        string _reason = string.Empty;
        EmployeeLeave _employeeLeave;

        /// <summary>
        /// Raised with the origin of the list to choose from: managers or leave types.
        /// </summary>
        public EventHandler<string> NavigateToListEventHandler;
        public EventHandler PopPageEventHandler;

        public LeaveDetail LeaveDetail { get; private set; }

        public LeaveDetailRequestType RequestType
        {
            get { return _requestType; }
            set
            {
                _requestType = value;
                OnPropertyChanged();
                // LoadingMessage is derived from RequestType, so bindings to it must be told as
                // well.
                OnPropertyChanged(nameof(LoadingMessage));
            }
        }

        /// <summary>
        /// UploadingDetails shows the save message; LoadingDetails, or any other value, shows the
        /// details message.
        /// </summary>
        public string LoadingMessage => RequestType == LeaveDetailRequestType.UploadingDetails ? Constants.LOADING_SAVE_REQUEST : Constants.LOADING_DETAILS;

        public EmployeeDto Manager
        {
            get { return _manager; }
            set
            {
                _manager = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ManagerName));
            }
        }

        public string ManagerName => Manager?.Name ?? Constants.DEFAULT_EMPTY_LABEL;

        public TimesheetEntryType TimeSheetEntryType
        {
            get { return _timeSheetEntryType; }
            set
            {
                _timeSheetEntryType = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(LeaveTypeName));
            }
        }

        public string LeaveTypeName => TimeSheetEntryType?.Name ?? Constants.DEFAULT_EMPTY_LABEL;

        public string Reason
        {
            get { return _reason; }
            set
            {
                _reason = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// _endDate is exclusive, so the last day shown is the day before it: a start on day 3 and
        /// an end on day 6 shows days 3 to 5.
        /// </summary>
        public string DateRangeText => string.Format("{0} - {1}", _startDate.ToString(App.DefaultDateFormat), _endDate.AddDays(-1).ToString(App.DefaultDateFormat));

        /// <summary>
        /// Stays empty until the balance loads; the 0.## format drops trailing zeros, so 7.50 shows
        /// as 7.5 and 10.00 as 10.
        /// </summary>
        public string LeaveBalanceText => _employeeLeave == null ? string.Empty
            : string.Format("{0}: {1:0.##} {2}", Constants.LEAVE_BALANCE_TEXT, _employeeLeave.AnnualLeaveDay, Constants.LEAVE_DAY_UNIT);

        public LeaveDetailRequestViewModel(IScheduleService scheduleService, IEmployeeLeaveService employeeLeaveService, IDialogService dialogService,
                                           LeaveRequestModel existingPendingLeave, DateTime startDate, DateTime endDate,
                                           List<LeaveRequestModel> newLeaves, List<LeaveRequestModel> updateLeaves, List<CalendarEventModel> updatedCalendarEventModels)
        {
            _scheduleService = scheduleService;
            _employeeLeaveService = employeeLeaveService;
            _dialogService = dialogService;
            _startDate = startDate;
            _endDate = endDate;
            _newLeaves = newLeaves;
            _updateLeaves = updateLeaves;
            _updatedCalendarEventModels = updatedCalendarEventModels;
            _existingPendingLeave = existingPendingLeave;

            // A pending request being changed keeps its reason and manager, and its leave type
            // once the types are loaded.
            if (existingPendingLeave?.TimeOffRequest != null)
            {
                // A null reason becomes an empty string, so the bindings and the submit check
                // always get a string.
                Reason = existingPendingLeave.TimeOffRequest.Reason ?? string.Empty;
                if (existingPendingLeave.TimeOffRequest.AssignedManagers != null && existingPendingLeave.TimeOffRequest.AssignedManagers.Count > 0)
                {
                    // Only the first assigned manager is kept for the form.
                    Manager = existingPendingLeave.TimeOffRequest.AssignedManagers[0];
                }
            }

            // Command runs the async lambda without awaiting it, so the constructor returns while
            // loading goes on.
            LoadDetailsCommand.Execute(null);
        }

        /// <summary>
        /// Each read of this property builds a new Command; the same holds for the other commands
        /// below.
        /// </summary>
        public ICommand LoadDetailsCommand => new Command(async () =>
        {
            RequestType = LeaveDetailRequestType.LoadingDetails;
            IsBusy = true;
            try
            {
                LeaveDetail = await _scheduleService.GetLeaveDetail(UserDefaultsManager.CurrentUserCompanyId);
                OnPropertyChanged(nameof(LeaveDetail));
                if (_existingPendingLeave != null)
                {
                    // The type stays null when the pending request's type id is not among the
                    // loaded types, so the user has to pick one again.
                    TimeSheetEntryType = LeaveDetail.TimeSheetEntries.FirstOrDefault(t => t.Id == _existingPendingLeave.TimeSheetEntryTypeID);
                }
                // Runs only after the details load; a failure in either call jumps to the alert,
                // and LeaveBalanceText stays empty if the balance never arrived.
                _employeeLeave = await _employeeLeaveService.GetEmployeeLeave(UserDefaultsManager.CurrentUserEmployeeId);
                OnPropertyChanged(nameof(LeaveBalanceText));
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                // Cleared in finally so the form unlocks after a failure too, though the pickers
                // still refuse while LeaveDetail is null.
                IsBusy = false;
            }
        });

        public ICommand SelectManagerCommand => new Command(() =>
        {
            // Refused while loading or saving, and when the details never loaded, so the list
            // opens only with loaded details.
            if (IsBusy || LeaveDetail == null)
            {
                return;
            }
            NavigateToListEventHandler?.Invoke(this, MANAGERS_ORIGIN);
        });

        public ICommand SelectLeaveTypeCommand => new Command(() =>
        {
            if (IsBusy || LeaveDetail == null)
            {
                return;
            }
            NavigateToListEventHandler?.Invoke(this, LEAVE_TYPES_ORIGIN);
        });

        public ICommand SubmitCommand => new Command(async () =>
        {
            if (IsBusy)
            {
                return;
            }
            // All three are required; a reason made only of spaces counts as empty.
            if (Manager == null || TimeSheetEntryType == null || string.IsNullOrWhiteSpace(Reason))
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.LEAVE_REQUEST_EMPTY, false);
                return;
            }
            // Set before IsBusy so that LoadingMessage already shows the save text when the busy
            // indicator appears.
            RequestType = LeaveDetailRequestType.UploadingDetails;
            IsBusy = true;
            try
            {
                await _scheduleService.SaveLeaveRequest(_startDate, _endDate, _newLeaves, _updateLeaves, _updatedCalendarEventModels,
                                                        Manager, Reason, TimeSheetEntryType.Id);
                // Busy is cleared before the success alert, and the page is popped only after the
                // alert call completes.
                IsBusy = false;
                await _dialogService.ShowDisplayAlertView(string.Empty, Constants.ALERTVIEW_LEAVE_REQUEST_SUCCESS, Constants.ALERTVIEW_OK, false);
                PopPageEventHandler?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception)
            {
                // On failure the page stays open with its fields kept, so the request can be sent
                // again.
                IsBusy = false;
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
        });
    }
}
