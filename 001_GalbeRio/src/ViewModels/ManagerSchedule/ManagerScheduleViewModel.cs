/*
 * Keeps the form fields of a shift being added or edited as change-notifying properties.
 * StartTimeOfDay and EndTimeOfDay wrap StartTime and EndTime, so time pickers change only the time
 * part. The look-up methods call the schedule service or the site position service and write the
 * results into the selected service rate, pay group or role template. When one of them fails it
 * shows a no-internet or generic alert and leaves the earlier selection in place. Customer, date
 * and the subcontractor-sharing flag are fixed at construction. Of the three events, this class
 * itself raises only ShowEditNotesPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models;
using GalbeRio.Client.Models.ComplianceRoleTemplate;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Helpers;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    /// <summary>
    /// Shared state of the add and edit shift pages: the shift's site, times, staff, notes,
    /// service rate, pay group and role template, and the look-ups that fill their defaults.
    /// </summary>
    public class ManagerScheduleViewModel : BaseViewModel
    {
        protected readonly IScheduleService _scheduleService;
        protected readonly IDialogService _dialogService;

        public EventHandler<EmployeeShiftModel> SuccessSaveEventHandler;
        public EventHandler PopPageEventHandler;
        /// <summary>
        /// Raised by ShowEditNotesCommand with null sender and arguments.
        /// </summary>
        public EventHandler ShowEditNotesPage;

        #region Properties

        /// <summary>
        /// Its LocationId is the customer id passed to the service-rate and site-position look-ups.
        /// </summary>
        public AssignedLocationModel Customer { get; }

        public DateTime SelectedDateTime { get; }

        public bool HasCustomerSubcontractorSharing { get; }

        /// <summary>
        /// End options in EndTypeEnum order, so an option's index is its EndTypeEnum value.
        /// </summary>
        public List<string> EndOptions { get; } = new List<string> { "Time", "Close", "Required" };

        /// <summary>
        /// Meal break lengths in minutes, every 5 minutes up to two hours.
        /// </summary>
        public List<int> MealBreakOptions { get; } = Enumerable.Range(0, 25).Select(i => i * 5).ToList();

        RequestType _requestType;
        public RequestType RequestType
        {
            get { return _requestType; }
            set
            {
                _requestType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The setter also notifies StartTimeOfDay, so a picker bound to the TimeSpan refreshes
        /// when the whole DateTime changes.
        /// </summary>
        DateTime _startTime;
        public DateTime StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(StartTimeOfDay));
            }
        }

        /// <summary>
        /// The setter also notifies EndTimeOfDay for the same reason as StartTime.
        /// </summary>
        DateTime _endTime;
        public DateTime EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(EndTimeOfDay));
            }
        }

        /// <summary>
        /// Time of day of StartTime, for the time picker; the date part is kept.
        /// </summary>
        public TimeSpan StartTimeOfDay
        {
            get { return StartTime.TimeOfDay; }
            // Adds the picked time to midnight of the current day: a start at 09:00 set to 14:30
            // keeps its day and becomes 14:30. A value of 24 hours or more would carry into a
            // later day.
            set { StartTime = StartTime.Date + value; }
        }

        /// <summary>
        /// Time of day of EndTime, for the time picker; the date part is kept.
        /// </summary>
        public TimeSpan EndTimeOfDay
        {
            get { return EndTime.TimeOfDay; }
            // EndTime is not checked against StartTime here, so picking an end time of day earlier
            // than the start leaves EndTime before StartTime unless their dates differ.
            set { EndTime = EndTime.Date + value; }
        }

        PositionModel _selectedSite;
        public PositionModel SelectedSite
        {
            get { return _selectedSite; }
            set
            {
                _selectedSite = value;
                OnPropertyChanged();
            }
        }

        ShiftEmployeeOrSubcontractor _selectedEntity;
        public ShiftEmployeeOrSubcontractor SelectedEntity
        {
            get { return _selectedEntity; }
            set
            {
                _selectedEntity = value;
                OnPropertyChanged();
                // HasConflict is computed from the selected entity, so it is notified here; later
                // changes to the employee's conflict flags do not notify it.
                OnPropertyChanged(nameof(HasConflict));
            }
        }

        /// <summary>
        /// True when the selected employee has an availability or schedule conflict.
        /// </summary>
        public bool HasConflict => SelectedEntity?.Employee != null && (SelectedEntity.Employee.HasAvailConflict || SelectedEntity.Employee.HasScheduleConflict);

        bool _isShiftConflictBusy;
        public bool IsShiftConflictBusy
        {
            get { return _isShiftConflictBusy; }
            set
            {
                _isShiftConflictBusy = value;
                OnPropertyChanged();
            }
        }

        int _selectedMealBreakOption;
        public int SelectedMealBreakOption
        {
            get { return _selectedMealBreakOption; }
            set
            {
                _selectedMealBreakOption = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set to "Time", the first EndOptions entry, by the constructor; the string is stored, not
        /// its index.
        /// </summary>
        string _selectedEndOption;
        public string SelectedEndOption
        {
            get { return _selectedEndOption; }
            set
            {
                _selectedEndOption = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// All note fields start as empty strings rather than null.
        /// </summary>
        string _note = string.Empty;
        public string Note
        {
            get { return _note; }
            set
            {
                _note = value;
                OnPropertyChanged();
            }
        }

        string _siteNote = string.Empty;
        public string SiteNote
        {
            get { return _siteNote; }
            set
            {
                _siteNote = value;
                OnPropertyChanged();
            }
        }

        string _longNote = string.Empty;
        public string LongNote
        {
            get { return _longNote; }
            set
            {
                _longNote = value;
                OnPropertyChanged();
            }
        }

        string _internalNote = string.Empty;
        public string InternalNote
        {
            get { return _internalNote; }
            set
            {
                _internalNote = value;
                OnPropertyChanged();
            }
        }

        string _customerNote = string.Empty;
        public string CustomerNote
        {
            get { return _customerNote; }
            set
            {
                _customerNote = value;
                OnPropertyChanged();
            }
        }

        string _invoiceNote = string.Empty;
        public string InvoiceNote
        {
            get { return _invoiceNote; }
            set
            {
                _invoiceNote = value;
                OnPropertyChanged();
            }
        }

        string _poNumber = string.Empty;
        public string PONumber
        {
            get { return _poNumber; }
            set
            {
                _poNumber = value;
                OnPropertyChanged();
            }
        }

        bool _canViewNote;
        public bool CanViewNote
        {
            get { return _canViewNote; }
            set
            {
                _canViewNote = value;
                OnPropertyChanged();
            }
        }

        SitePosition _selectedSitePosition;
        public SitePosition SelectedSitePosition
        {
            get { return _selectedSitePosition; }
            set
            {
                _selectedSitePosition = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Written by GetDefaultServiceSelection and by GetSitePositionDefaults; whichever finishes
        /// last decides the selection.
        /// </summary>
        CustomerRate _selectedCustomerRate;
        public CustomerRate SelectedCustomerRate
        {
            get { return _selectedCustomerRate; }
            set
            {
                _selectedCustomerRate = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The site's default service rate, as last loaded.
        /// </summary>
        public CustomerRate DefaultCustomerRate { get; set; }

        bool _isSiteServiceSelectionVisible;
        public bool IsSiteServiceSelectionVisible
        {
            get { return _isSiteServiceSelectionVisible; }
            set
            {
                _isSiteServiceSelectionVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Written by GetDefaultPayGroupOption and by GetSitePositionDefaults; whichever finishes
        /// last decides the selection.
        /// </summary>
        PayGroup _selectedPayGroup;
        public PayGroup SelectedPayGroup
        {
            get { return _selectedPayGroup; }
            set
            {
                _selectedPayGroup = value;
                OnPropertyChanged();
            }
        }

        ComplianceRoleTemplate _selectedComplianceRoleTemplate;
        public ComplianceRoleTemplate SelectedComplianceRoleTemplate
        {
            get { return _selectedComplianceRoleTemplate; }
            set
            {
                _selectedComplianceRoleTemplate = value;
                OnPropertyChanged();
            }
        }

        ComplianceRoleTemplate _defaultComplianceRoleTemplate;
        /// <summary>
        /// The site's role template; setting it also selects it for the shift.
        /// </summary>
        public ComplianceRoleTemplate DefaultComplianceRoleTemplate
        {
            get { return _defaultComplianceRoleTemplate; }
            set
            {
                _defaultComplianceRoleTemplate = value;
                OnPropertyChanged();
                // Because the selection follows the default, setting the default after
                // GetSitePositionDefaults replaces any template that call chose.
                SelectedComplianceRoleTemplate = value;
            }
        }

        #endregion

        public ManagerScheduleViewModel(IScheduleService scheduleService, IDialogService dialogService, AssignedLocationModel customer, DateTime selectedDateTime, bool hasCustomerSubcontractorSharing)
        {
            _scheduleService = scheduleService;
            _dialogService = dialogService;
            Customer = customer;
            SelectedDateTime = selectedDateTime;
            HasCustomerSubcontractorSharing = hasCustomerSubcontractorSharing;
            // Gives the end picker a selection before the page binds to it.
            SelectedEndOption = EndOptions.First();
        }

        #region Commands

        public ICommand ShowEditNotesCommand => new Command(() =>
        {
            ShowEditNotesPage?.Invoke(null, null);
        });

        public ICommand RemoveSelectedEmployeeCommand => new Command(() =>
        {
            // Going through the setter also notifies HasConflict, which becomes false with no
            // entity.
            SelectedEntity = null;
        });

        /// <summary>
        /// GetDefaultServiceSelection handles service failures itself, so IsBusy is lowered here
        /// without a finally.
        /// </summary>
        public ICommand RefreshDefaultServiceCommand => new Command(async () =>
        {
            IsBusy = true;
            await GetDefaultServiceSelection();
            IsBusy = false;
        });

        #endregion

        public bool CheckStaffEligibility(ShiftEmployeeOrSubcontractor shiftEmployeeOrSubcontractor)
        {
            // An item with a null Subcontractor makes the lifted comparison null > 0 false. So
            // only items with auto publish on and a subcontractor id above 0 are eligible; id 0
            // fails too. The argument itself must not be null.
            if (shiftEmployeeOrSubcontractor.IsAutoPublishEnabled && shiftEmployeeOrSubcontractor.Subcontractor?.SubcontractorID > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads the default service rate of the customer for the selected site and selects it.
        /// Service selection is shown only when the site has a default rate.
        /// </summary>
        protected async Task GetDefaultServiceSelection()
        {
            // With no site there is nothing to look up; the current rate and the selection's
            // visibility are left as they are.
            if (SelectedSite == null)
            {
                return;
            }

            try
            {
                // A null default rate clears SelectedCustomerRate as well as hiding the selection.
                // On an exception, DefaultCustomerRate, the selection and the visibility keep
                // their earlier values.
                DefaultCustomerRate = await _scheduleService.GetDefaultCustomerRate(Customer.LocationId, SelectedSite.Id);
                SelectedCustomerRate = DefaultCustomerRate;
                IsSiteServiceSelectionVisible = DefaultCustomerRate != null;
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
        }

        /// <summary>
        /// Selects the default pay group of the employee at the site for the shift's start.
        /// </summary>
        public async Task GetDefaultPayGroupOption(int siteId, int employeeId)
        {
            try
            {
                // Uses StartTime as it is now, so the times should be set first; changing
                // StartTime afterwards does not repeat this query.
                SelectedPayGroup = await _scheduleService.GetDefaultPayGroupOption(siteId, employeeId, StartTime);
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
        }

        /// <summary>
        /// Returns the pay groups to pick from, or null after an alert when the call fails.
        /// </summary>
        public async Task<List<PayGroup>> GetPayGroupOptions()
        {
            try
            {
                // IsBusy is raised inside the try, so the finally lowers it on every path, the
                // successful return included.
                IsBusy = true;
                return await _scheduleService.GetPayGroupOptions(string.Empty, 0);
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

            // Reached only after an alert from one of the catches; callers must handle null.
            return null;
        }

        /// <summary>
        /// Applies the selected site position's defaults: pay group, service rate and role
        /// template, each only when the position has one.
        /// </summary>
        public async Task GetSitePositionDefaults()
        {
            // Needs both a site and a position; the employee is optional and goes as null when
            // nothing is selected or the selection has no Employee.
            if (SelectedSitePosition == null || SelectedSite == null)
            {
                return;
            }

            try
            {
                IsBusy = true;
                // The site position service is resolved through Xamarin's DependencyService at
                // call time, not injected like the schedule service.
                var defaults = await DependencyService.Get<ISitePositionService>().GetSitePositionDefaults(SelectedEntity?.Employee?.EmployeeId, SelectedSite.Id, SelectedSitePosition.SitePositionId, Customer.LocationId);
                if (defaults == null)
                {
                    // Returning inside the try still runs the finally, so IsBusy is lowered when
                    // there are no defaults.
                    return;
                }

                if (defaults.PayGroupId != null)
                {
                    // Each default is applied only when its id has a value. Defaults holding only
                    // a service id change SelectedCustomerRate and nothing else. The new objects
                    // are built from the returned id and name.
                    SelectedPayGroup = new PayGroup(defaults.PayGroupId.Value, defaults.PayGroupName);
                }

                if (defaults.ServiceId != null)
                {
                    SelectedCustomerRate = new CustomerRate(defaults.ServiceId.Value, defaults.ServiceName);
                }

                if (defaults.ComplianceRoleTemplateId != null)
                {
                    // Only the selection changes, not DefaultComplianceRoleTemplate, so a later
                    // set of the default overrides this choice.
                    SelectedComplianceRoleTemplate = new ComplianceRoleTemplate(defaults.ComplianceRoleTemplateId.Value, defaults.ComplianceRoleTemplateName);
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
        }
    }
}
