/*
 * Edit screen model for one existing scheduled shift. The constructor copies an EmployeeShiftModel
 * into the inherited schedule fields and keeps the original site, employee and sharing flags.
 * Commands and CheckShiftChanges compare the current choices with those originals to pick a save
 * path. SaveShiftRequest sends an update, SaveUnpublishedShift sends an unpublish-and-save, and
 * DeleteShift removes the shift. Each of the three sets RequestType and IsBusy, reports failures
 * through the dialog service, and on success raises its success event, shows an alert and raises
 * PopPageEventHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Helpers;
using GalbeRio.ViewModels.ManagerSchedule;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    public class ManagerEditShiftPageViewModel : ManagerScheduleViewModel
    {
        /// <summary>
        /// Server id of the shift being edited; every update, unpublish, delete and conflict
        /// request carries it.
        /// </summary>
        private int _scheduleShiftId;

        public int ScheduleShiftId
        {
            get { return _scheduleShiftId; }
            private set
            {
                _scheduleShiftId = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Null while the shift has never been published. UpdateCommand and DeleteShiftCommand use
        /// this to choose between acting at once and raising
        /// ShowUpdatePublishShiftPageEventHandler.
        /// </summary>
        private int? _publishedShiftId;

        private int? PublishedShiftId
        {
            get { return _publishedShiftId; }
            set
            {
                _publishedShiftId = value;
                OnPropertyChanged();
            }
        }
        private bool _isSharedShiftCopy;

        public bool IsSharedShiftCopy
        {
            get { return _isSharedShiftCopy; }
            set
            {
                _isSharedShiftCopy = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Result of GetEditableFieldStatus, fixed in the constructor: true unless this is a shared
        /// copy that did not originate in the current user's company.
        /// </summary>
        private bool _hasEditableShiftSharingField;

        public bool HasEditableShiftSharingField
        {
            get { return _hasEditableShiftSharingField; }
            set
            {
                _hasEditableShiftSharingField = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True when the shift's auto-publish is off or it is not a shared copy, per
        /// HasEditableFields. Clearing the role template also clears the employee while this is
        /// set.
        /// </summary>
        private bool _hasAutoPublishShiftFieldRestriction;

        public bool HasAutoPublishShiftFieldRestriction
        {
            get { return _hasAutoPublishShiftFieldRestriction; }
            set
            {
                _hasAutoPublishShiftFieldRestriction = value;
                OnPropertyChanged();
            }
        }


        private bool _autoPublishEnabled;

        public bool AutoPublishEnabled
        {
            get { return _autoPublishEnabled; }
            set
            {
                _autoPublishEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Snapshots taken in the constructor. CheckShiftChanges compares them with the current
        /// SelectedSite and SelectedEntity to decide between an update and an unpublish-and-save.
        /// </summary>
        private PositionModel _originalSelectedSite;
        private EmployeeModel _originalSelectedEmployee;
        private readonly bool _isSharedShift;
        private readonly int _shiftOriginCompanyId;
        private readonly bool _isDelegated;
        private readonly IRecurringInvoiceService _recurringInvoiceService;

        /// <summary>
        /// Computed from ScheduleConflicts, so the ScheduleConflicts setter raises change
        /// notifications for it.
        /// </summary>
        public bool HasScheduleConflicts
        {
            get
            {
                if (ScheduleConflicts == null) { return false; }
                else { return ScheduleConflicts.Count >= 1; }
            }
        }
        /// <summary>
        /// Builds a fresh list on every read, one group per distinct conflict Title. For example,
        /// three conflicts titled A, A and B give two groups holding two items and one item.
        /// </summary>
        public List<GroupScheduleConflictList> GroupScheduleConflicts
        {
            get
            {
                if (ScheduleConflicts == null) { return new List<GroupScheduleConflictList>(); }
                else
                {
                    return ScheduleConflicts.GroupBy(sc => sc.Title).Select(sc => new GroupScheduleConflictList() { Title = sc.Key, ScheduleConflicts = sc.ToList() }).ToList();
                }
            }
        }

        private List<ScheduleConflict> _scheduleConflicts = new List<ScheduleConflict>();
        /// <summary>
        /// The setter also notifies GroupScheduleConflicts and HasScheduleConflicts, which are
        /// derived from this list and have no backing fields.
        /// </summary>
        public List<ScheduleConflict> ScheduleConflicts
        {
            get { return _scheduleConflicts; }
            set
            {
                _scheduleConflicts = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(GroupScheduleConflicts));
                OnPropertyChanged(nameof(HasScheduleConflicts));
            }
        }

        /// <summary>
        /// Receives ScheduleShiftId after a successful delete.
        /// </summary>
        public EventHandler<int> DeleteSuccessEventHandler;
        /// <summary>
        /// Raised for a published shift so the page can handle the update or delete; the argument
        /// says which action was requested.
        /// </summary>
        public EventHandler<ManagerUpdatePublishedShiftType> ShowUpdatePublishShiftPageEventHandler;
        /// <summary>
        /// Set by DeleteShiftCommand and read by DeleteShift, so it must be set before a delete
        /// that goes through the published-shift page.
        /// </summary>
        private string _rejectReason = string.Empty;

        /// <summary>
        /// The base constructor receives the services, customer, date and subcontractor-sharing
        /// flag; the rest of the fields are copied from the shift model.
        /// </summary>
        public ManagerEditShiftPageViewModel(EmployeeShiftModel employeeShiftModel, IDialogService dialogService, IScheduleService scheduleService, IRecurringInvoiceService recurringInvoiceService, DateTime selectedDateTime, AssignedLocationModel customer, bool hasCustomerSubcontractorSharing)
            : base(scheduleService, dialogService, customer, selectedDateTime, hasCustomerSubcontractorSharing)
        {
            ScheduleShiftId = employeeShiftModel.Id;
            PublishedShiftId = employeeShiftModel.PublishedShiftId;

            // Null when no position of the customer has the shift's PositionID. The save methods
            // then stop with "Site not found".
            SelectedSite = Customer.Positions.FirstOrDefault(pos => pos.Id == employeeShiftModel.PositionID);
            DefaultComplianceRoleTemplate = employeeShiftModel.RoleTemplate;
            ScheduleConflicts = employeeShiftModel.ScheduleConflicts ?? new List<ScheduleConflict> { };
            // IsSharedShiftCopy, _isSharedShift and _shiftOriginCompanyId are assigned before
            // GetEditableFieldStatus runs below, because it reads all three.
            IsSharedShiftCopy = employeeShiftModel.IsSharedShiftCopy;
            _recurringInvoiceService = recurringInvoiceService;
            AutoPublishEnabled = employeeShiftModel.AutoPublishEnabled;
            _isSharedShift = employeeShiftModel.IsSharedShift;
            _shiftOriginCompanyId = employeeShiftModel.ShiftOriginCompanyId;
            _originalSelectedEmployee = employeeShiftModel.Employee;
            // Looked up the same way as SelectedSite. If neither is found, both ids are null and
            // CheckShiftChanges treats the site as unchanged.
            _originalSelectedSite = Customer.Positions.FirstOrDefault(pos => pos.Id == employeeShiftModel.PositionID);
            _isDelegated = employeeShiftModel.IsSubContractorDelegated;
            HasEditableShiftSharingField = GetEditableFieldStatus();
            HasAutoPublishShiftFieldRestriction = HasEditableFields(employeeShiftModel);


            // Seconds are dropped, so a shift starting at 09:30:45 is edited as 09:30:00.
            StartTime = new DateTime(employeeShiftModel.StartTime.Year, employeeShiftModel.StartTime.Month, employeeShiftModel.StartTime.Day, employeeShiftModel.StartTime.Hour, employeeShiftModel.StartTime.Minute, 0);
            EndTime = new DateTime(employeeShiftModel.EndTime.Year, employeeShiftModel.EndTime.Month, employeeShiftModel.EndTime.Day, employeeShiftModel.EndTime.Hour, employeeShiftModel.EndTime.Minute, 0);
            // An employee takes precedence over a subcontractor. If neither is set, SelectedEntity
            // keeps its base value.
            if (employeeShiftModel.Employee != null)
            {
                SelectedEntity = new ShiftEmployeeOrSubcontractor(employeeShiftModel.Employee, employeeShiftModel.Employee.SubcontractorId);
            }
            else if (employeeShiftModel.Subcontractor != null)
            {
                SelectedEntity = new ShiftEmployeeOrSubcontractor(employeeShiftModel.Subcontractor);

            }
            // The EndType enum value is used as an index into EndOptions, and saving casts the
            // index back to EndTypeEnum. The order of EndOptions must therefore match the enum
            // numbering.
            SelectedEndOption = EndOptions[(int)employeeShiftModel.EndType];
            SelectedMealBreakOption = employeeShiftModel.BreakMinutes;
            Note = employeeShiftModel.Notes ?? string.Empty;
            SiteNote = employeeShiftModel.PositionNote ?? string.Empty;
            LongNote = employeeShiftModel.LongNotes ?? string.Empty;
            InternalNote = employeeShiftModel.InternalNotes ?? string.Empty;
            CustomerNote = employeeShiftModel.CustomerNote ?? string.Empty;
            InvoiceNote = employeeShiftModel.InvoiceNote ?? string.Empty;
            PONumber = employeeShiftModel.PONumber ?? string.Empty;
            CanViewNote = employeeShiftModel.CanViewNotes;
            SelectedSitePosition = employeeShiftModel.SitePosition;
            SelectedCustomerRate = employeeShiftModel.CustomerRate;
            // Keeps the shift's own customer rate as the default. When there is none, the default
            // service selection is loaded.
            DefaultCustomerRate = SelectedCustomerRate;
            if (DefaultCustomerRate == null)
            {
                // The command runs asynchronously and the constructor does not wait for it, so the
                // next line reads SelectedCustomerRate as it is when the load starts.
                LoadSelectedDataCommand.Execute(null);
            }
            IsSiteServiceSelectionVisible = SelectedCustomerRate != null;
            SelectedPayGroup = employeeShiftModel.PayGroup;
        }

        /// <summary>
        /// Returns true for a normal shift. For a shared copy it returns true only when the shift
        /// is marked shared and its origin company is the current user's company; otherwise it
        /// returns false.
        /// </summary>
        private bool GetEditableFieldStatus()
        {
            //If it is not a shared shift return true
            if (!IsSharedShiftCopy) { return true; }

            // If the current User CompanyId matches the origin CompanyId return true
            if (_isSharedShift && _shiftOriginCompanyId == UserDefaultsManager.CurrentUserCompanyId) { return true; }

            // Return false any other cases.
            return false;
        }

        /// <summary>
        /// Picks a save path for a published shift. A change of site always goes to an
        /// unpublish-and-save. Keeping the same employee, or a shared copy with auto-publish, goes
        /// to a plain update. The notification flags are passed through to whichever path is
        /// chosen.
        /// </summary>
        public async Task CheckShiftChanges(bool hasEmailNotification, bool hasMobileNotification, bool hasSMSNotification)
        {
            if (_originalSelectedSite?.Id != SelectedSite?.Id)
            {
                await SaveUnpublishedShift(hasEmailNotification, hasMobileNotification, hasSMSNotification);
                return;
            }

            if (_originalSelectedEmployee != null && SelectedEntity?.Employee?.EmployeeId == _originalSelectedEmployee.EmployeeID)
            {
                await SaveShiftRequest(hasEmailNotification, hasMobileNotification, hasSMSNotification);
            }
            else if (_isSharedShift && _isSharedShiftCopy && AutoPublishEnabled)
            {
                await SaveShiftRequest(hasEmailNotification, hasMobileNotification, hasSMSNotification);
            }
            else
            {
                // Parsed as `Sub == 0 ? EmpSub : (Sub ?? EmpSub)`. A subcontractor id of 0, or no
                // subcontractor, falls back to the employee's subcontractor; a subcontractor id of
                // 7 gives 7.
                var subcontractorID = SelectedEntity?.Subcontractor?.SubcontractorID == 0 ?
                                      SelectedEntity?.Employee?.SubcontractorId :
                                      SelectedEntity?.Subcontractor?.SubcontractorID ?? SelectedEntity?.Employee?.SubcontractorId;

                // When auto-publish, delegation or sharing applies and the new selection has the
                // same subcontractor as the original employee, the shift stays published.
                if (((AutoPublishEnabled || _isDelegated) || _isSharedShift) && _originalSelectedEmployee?.SubcontractorId != null
                        && _originalSelectedEmployee.SubcontractorId == subcontractorID)
                {
                    await SaveShiftRequest(hasEmailNotification, hasMobileNotification, hasSMSNotification);
                }
                else if (SelectedEntity?.Type == ShiftEmployeeOrSubcontractorType.Employee)
                {
                    await SaveShiftRequest(hasEmailNotification, hasMobileNotification, hasSMSNotification);
                }
                else if (SelectedEntity == null && _isSharedShift && _isSharedShiftCopy)
                {
                    await SaveShiftRequest(hasEmailNotification, hasMobileNotification, hasSMSNotification);
                }
                else
                {
                    await SaveUnpublishedShift(hasEmailNotification, hasMobileNotification, hasSMSNotification);
                }
            }
        }

        /// <summary>
        /// A new Command is built on each read. After the template is cleared, the employee is
        /// removed only while the auto-publish restriction applies.
        /// </summary>
        public System.Windows.Input.ICommand RemoveSelectedComplianceRoleTemplateEditCommand
        {
            get
            {
                return new Command(() =>
                {
                    SelectedComplianceRoleTemplate = null;

                    if (!HasAutoPublishShiftFieldRestriction)
                        return;

                    // Remove the Selected Employee as well as the Autopublish is disabled.
                    RemoveSelectedEmployeeCommand.Execute(null);
                });
            }
        }

        /// <summary>
        /// An unpublished shift is saved straight away. A published shift first goes through the
        /// maximum-hours check and, if required, the critical compliance check. It then either
        /// raises the published-shift page event or falls back to an unpublish-and-save.
        /// </summary>
        public System.Windows.Input.ICommand UpdateCommand
        {

            get
            {
                return new Command(async (item) =>
                {
                    // Ignores taps while another request is running.
                    if (IsBusy) { return; }
                    RequestType = RequestType.Update;

                    if (PublishedShiftId == null)
                    {
                        await SaveShiftRequest();
                        return;
                    }

                    // Null means no exceedance, no employee selected, or a failed lookup; in each
                    // case the checks below are skipped.
                    ShiftExcessMaximumHour excessHour = await GetShiftExcessMaximumHourAsync();

                    // Super admins only see a warning and continue. Admins and managers are
                    // stopped by the next block.
                    if (excessHour != null && UserDefaultsManager.IsSuperAdmin)
                    {
                        await _dialogService.ShowDisplayAlertView("Maximum Hours Warning", $"Staff member has exceeded {excessHour.MaxHours} hour(s) : {excessHour.ExcessHours} hour(s)", Constants.ALERTVIEW_OK, false);
                    }

                    if (excessHour != null && (UserDefaultsManager.IsAdmin || UserDefaultsManager.IsManager))
                    {
                        await _dialogService.ShowDisplayAlertView("Publish Warning", $"Staff member has exceeded {excessHour.MaxHours} hour(s) : {excessHour.ExcessHours} hour(s) that will prevent their shifts being published", Constants.ALERTVIEW_OK, false);
                        return;
                    }

                    // An EmployeeId of 0 is treated as no employee and sent as null; for example,
                    // 42 stays 42 and 0 becomes null.
                    var employeeId = SelectedEntity?.Employee?.EmployeeId == 0 ?
                        null : SelectedEntity?.Employee?.EmployeeId;
                    var isEmployeeSubcontractor = SelectedEntity?.Subcontractor?.SubcontractorID > 0;

                    // The compliance check applies only when the company enables it, a role
                    // template is chosen, an employee is set, and the selection is not a
                    // subcontractor with a positive id.
                    var criticalComplianceCheckRequired = CachedData.Instance.CompanyConfig.CriticalComplianceMatchingEnabled &&
                        SelectedComplianceRoleTemplate != null && employeeId != null && !isEmployeeSubcontractor;

                    if (!criticalComplianceCheckRequired)
                    {
                        ShowUpdatePublishShiftPageEventHandler?.Invoke(null, ManagerUpdatePublishedShiftType.UpdateShift);
                        return;
                    }

                    // employeeId.Value is safe here because criticalComplianceCheckRequired
                    // already requires employeeId to be non-null.
                    var employeeCriticalComplianceStatus = await CheckTobePublishedEmployeeCriticalComplianceStatus(employeeId.Value);

                    // Null means the lookup failed and its error alert has already been shown, so
                    // nothing more is done.
                    if (employeeCriticalComplianceStatus == null) { return; }

                    // Spaces are removed from the staff role before it is compared with the role
                    // constants.
                    var employeeTitle = employeeCriticalComplianceStatus.StaffRole.Replace(" ", string.Empty);
                    // A super admin always passes. An admin or manager passes only with a valid
                    // licence. Every other role goes on to the warning and the unpublish-and-save
                    // below.
                    if (employeeTitle == Constants.ROLE_SUPER_ADMIN_TYPE
                                || ((employeeTitle == Constants.ROLE_ADMIN_TYPE || employeeTitle == Constants.ROLE_MANAGER_TYPE)
                                 && employeeCriticalComplianceStatus.HasValidLicense))
                    {
                        ShowUpdatePublishShiftPageEventHandler?.Invoke(null, ManagerUpdatePublishedShiftType.UpdateShift);

                        return;
                    }
                    // SelectedEntity is non-null here because an employee id was required for the
                    // check.
                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_WARNING_TITLE, string.Format("{0} has non compliant renewal/licence. The changes will be updated.", SelectedEntity.DisplayName), "Save and Unpublish", false);

                    // Save the Unpublished shift.
                    await SaveUnpublishedShift(false, false, false);
                });
            }
        }

        /// <summary>
        /// Sends the edited shift through UnpublishShift. isSuccess stays null when an exception
        /// was already reported or the site is missing, so the finally block shows no second alert
        /// in those cases.
        /// </summary>
        private async Task SaveUnpublishedShift(bool hasEmailNotification, bool hasMobileNotification, bool hasSMSNotification)
        {
            RequestType = RequestType.Update;
            IsBusy = true;
            bool? isSuccess = null;
            try
            {
                // Same zero-to-null rule for the employee id as in UpdateCommand.
                var employeeId = SelectedEntity?.Employee?.EmployeeId == 0 ?
                    null : SelectedEntity?.Employee?.EmployeeId;
                int? subcontractorId = null;

                // A subcontractor id is sent only when customer subcontractor sharing is on;
                // otherwise it stays null.
                if (HasCustomerSubcontractorSharing)
                {
                    subcontractorId = SelectedEntity?.Subcontractor?.SubcontractorID == 0 ? SelectedEntity?.Employee?.SubcontractorId : SelectedEntity?.Subcontractor?.SubcontractorID ?? SelectedEntity?.Employee?.SubcontractorId;
                }

                // Returning here still runs the finally block, which only resets IsBusy because
                // isSuccess is null.
                if (SelectedSite == null)
                {
                    await _dialogService.ShowFailedDisplayAlertView("Site not found", false);
                    return;
                }

                var request = new ScheduleShiftInfoRequestModel
                {
                    Id = ScheduleShiftId,
                    EmployeeId = employeeId,
                    SubcontractorId = subcontractorId,
                    LocationId = Customer.LocationId,
                    PositionId = SelectedSite.Id,
                    BreakMinutes = SelectedMealBreakOption,
                    StartTime = StartTime,
                    EndTime = EndTime,
                    DateSelected = SelectedDateTime,
                    PublishedShiftId = PublishedShiftId,
                    Notes = Note,
                    LongNotes = LongNote,
                    PositionNote = SiteNote,
                    InternalNotes = InternalNote,
                    CustomerNote = CustomerNote,
                    InvoiceNote = InvoiceNote,
                    PONumber = PONumber,
                    CanViewNotes = CanViewNote,
                    EndOption = (EndTypeEnum)EndOptions.IndexOf(SelectedEndOption),
                    ServiceId = SelectedCustomerRate?.CustomerRateId,
                    PayGroupId = SelectedPayGroup?.PayGroupId,
                    RoleTemplateId = SelectedComplianceRoleTemplate?.RoleTemplateId,
                    SitePositionId = SelectedSitePosition?.SitePositionId
                };
                // The notification flags are passed as email, SMS, mobile, which differs from the
                // order of this method's parameters.
                var shift = await _scheduleService.UnpublishShift(request, hasEmailNotification, hasSMSNotification, hasMobileNotification);

                // A returned shift with a positive Id counts as saved. Null or an Id of 0 counts
                // as failure.
                if (shift != null && shift.Id > 0)
                {
                    isSuccess = true;
                }
                else
                {
                    isSuccess = false;
                }

            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(ex.Message, false);
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
                // On success: raise SuccessSaveEventHandler, show the success alert, then raise
                // PopPageEventHandler. On a false result, show the generic failure alert.
                if (isSuccess != null && isSuccess.Value)
                {
                    SuccessSaveEventHandler?.Invoke(null, null);
                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_SUCCESS_TITLE, "Successfully saved employee shift", Constants.ALERTVIEW_OK, false);
                    PopPageEventHandler?.Invoke(null, null);
                }
                if (isSuccess != null && !isSuccess.Value)
                {
                    await _dialogService.ShowFailedDisplayAlertView("Saving of shift failed", false);
                }

            }
        }

        /// <summary>
        /// Method that checks the MaximumHours against current selected Shifts and returns the ExcessHours information.
        /// </summary>
        /// <returns>The Excess Maximum Hours.</returns>
        private async Task<ShiftExcessMaximumHour> GetShiftExcessMaximumHourAsync()
        {
            try
            {
                IsBusy = true;
                int? employeeId = SelectedEntity?.Employee?.EmployeeId == 0 ?
                    null : SelectedEntity?.Employee?.EmployeeId;

                // The week bounds come from the StartTime extension methods and are passed with
                // the shift's own times, break, site, position and pay group.
                DateTime startWeek = StartTime.GetStartTime();
                DateTime endWeek = StartTime.GetEndTime();
                // Without a real employee there is nothing to check, and null is returned.
                if (employeeId != null)
                {
                    ShiftSupplementaryDetail shiftSupplementaryDetail = await _scheduleService.GetMobileShiftSupplementaryDetail(UserDefaultsManager.CurrentUserCompanyId, startWeek, endWeek, ScheduleShiftId, employeeId.Value, StartTime,
                     EndTime, SelectedMealBreakOption, SelectedSite.Id, SelectedSitePosition?.SitePositionId, SelectedPayGroup?.PayGroupId);

                    if (shiftSupplementaryDetail == null) { return null; }
                    // Returns the first maximum-hours entry whose ExcessHours is above zero. For
                    // example, entries with 0 and 3 excess hours return the 3-hour one.
                    return shiftSupplementaryDetail.MaximumHourDetails != null
                        ? shiftSupplementaryDetail.MaximumHourDetails.Where(md => md.ExcessHours > 0).FirstOrDefault()
                        : null;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Looks up the employee's critical compliance for the selected role template over the
        /// shift's times. Errors are shown here and turned into null, which the caller treats as a
        /// signal to stop. SelectedComplianceRoleTemplate must be non-null.
        /// </summary>
        private async Task<CriticalComplianceStatus> CheckTobePublishedEmployeeCriticalComplianceStatus(int employeeId)
        {
            try
            {
                IsBusy = true;
                return await _scheduleService.GetCriticalComplianceStatus(employeeId, SelectedComplianceRoleTemplate.RoleTemplateId, StartTime, EndTime);
            }
            catch (ApiValidationException validationException)
            {
                await _dialogService.ShowFailedDisplayAlertView(validationException.Message, false);
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }

            return null;
        }

        /// <summary>
        /// A new Command on each read. It marks the request as initial-details loading and sets
        /// IsBusy around GetDefaultServiceSelection.
        /// </summary>
        private ICommand LoadSelectedDataCommand
        {
            get
            {
                return new Command(async (employeeShiftModel) =>
                {
                    RequestType = RequestType.GetInitialDetails;
                    IsBusy = true;
                    await GetDefaultServiceSelection();
                    IsBusy = false;
                });
            }
        }

        /// <summary>
        /// Method to check if the Autopublish and Editable is still enabled. 
        /// Returns True if the Autopublish or Editable field is Disabled.
        /// </summary>
        public bool HasEditableFields(EmployeeShiftModel employeeShiftModel)
        {
            // For example, a shared copy with auto-publish returns false; turning off
            // auto-publish, or any shift that is not a shared copy, returns true.
            return !employeeShiftModel.AutoPublishEnabled || !employeeShiftModel.IsSharedShiftCopy;
        }

        /// <summary>
        /// The command parameter becomes the reject reason; anything that is not a string gives
        /// null.
        /// </summary>
        public System.Windows.Input.ICommand DeleteShiftCommand
        {
            get
            {
                return new Command(async (rejectReasonObject) =>
                {
                    _rejectReason = rejectReasonObject as string;
                    // An unpublished shift is deleted at once with no notifications. A published
                    // one raises the page event instead, so the delete happens later through
                    // DeleteShift.
                    if (PublishedShiftId == null)
                    {
                        await DeleteShift(false, false, false);
                    }
                    else
                    {
                        ShowUpdatePublishShiftPageEventHandler?.Invoke(null, ManagerUpdatePublishedShiftType.DeleteShift);
                    }
                });
            }
        }

        /// <summary>
        /// Runs on the thread pool and returns without waiting. It needs an employee and a site,
        /// and silently does nothing when the request fails.
        /// </summary>
        public void GetEmployeeShiftConflicts()
        {
            Task.Run(async () =>
            {
                if (SelectedEntity?.Employee == null || SelectedSite == null)
                {
                    { return; }
                }

                IsShiftConflictBusy = true;

                try
                {
                    // The start and end combine the selected day's date with the time of day of
                    // StartTime and EndTime. For example, the selected day with StartTime 09:15
                    // gives 09:15 on that day.
                    var shift = new ShiftEmployeesRequest
                    {
                        LocationId = Customer.LocationId,
                        SelectedStartTime = new DateTime(SelectedDateTime.Year, SelectedDateTime.Month, SelectedDateTime.Day, StartTime.Hour, StartTime.Minute, StartTime.Second),
                        SelectedEndTime = new DateTime(SelectedDateTime.Year, SelectedDateTime.Month, SelectedDateTime.Day, EndTime.Hour, EndTime.Minute, EndTime.Second),
                        PositionId = SelectedSite.Id,
                        WeekStart = SelectedDateTime.GetStartTime(),
                        WeekEnd = SelectedDateTime.GetEndTime(),
                        ScheduleShiftId = ScheduleShiftId,
                        EmployeeId = SelectedEntity.Employee.EmployeeId
                    };

                    ScheduleEmployeeInfo scheduleConflict = await _scheduleService.GetMobileShiftConflict(shift);

                    // The conflict results are written into the selected employee, and the
                    // notifications below make the page re-read SelectedEntity and HasConflict.
                    SelectedEntity.Employee.ConflictMessage = scheduleConflict.ConflictMessage;
                    SelectedEntity.Employee.HasAvailConflict = scheduleConflict.HasAvailConflict;
                    SelectedEntity.Employee.HasScheduleConflict = scheduleConflict.HasScheduleConflict;

                    OnPropertyChanged(nameof(SelectedEntity));
                    OnPropertyChanged(nameof(HasConflict));
                }
                catch (Exception)
                {
                    { return; }
                }
                finally
                {
                    IsShiftConflictBusy = false;
                }
            });
        }

        /// <summary>
        /// Same request building and result handling as SaveUnpublishedShift, but sent through
        /// UpdateShift. After a successful save that has a published shift id, a recurring draft
        /// invoice request is made for that published shift.
        /// </summary>
        public async Task SaveShiftRequest(bool hasEmailNotification = false, bool hasMobileNotification = false, bool hasSmsNotification = false)
        {
            RequestType = RequestType.Update;
            IsBusy = true;
            bool? isSuccess = null;
            try
            {
                // Same zero-to-null employee id rule as the other requests.
                var employeeId = SelectedEntity?.Employee?.EmployeeId == 0 ?
                    null : SelectedEntity?.Employee?.EmployeeId;
                int? subcontractorId = null;

                if (HasCustomerSubcontractorSharing)
                {
                    // Same subcontractor fallback as in CheckShiftChanges, applied only with
                    // customer subcontractor sharing.
                    subcontractorId = SelectedEntity?.Subcontractor?.SubcontractorID == 0 ? SelectedEntity?.Employee?.SubcontractorId : SelectedEntity?.Subcontractor?.SubcontractorID ?? SelectedEntity?.Employee?.SubcontractorId;
                }
                if (SelectedSite == null)
                {
                    await _dialogService.ShowFailedDisplayAlertView("Site not found", false);
                    return;
                }
                var request = new ScheduleShiftInfoRequestModel
                {
                    Id = ScheduleShiftId,
                    EmployeeId = employeeId,
                    SubcontractorId = subcontractorId,
                    LocationId = Customer.LocationId,
                    PositionId = SelectedSite.Id,
                    BreakMinutes = SelectedMealBreakOption,
                    StartTime = StartTime,
                    EndTime = EndTime,
                    DateSelected = SelectedDateTime,
                    PublishedShiftId = PublishedShiftId,
                    Notes = Note,
                    LongNotes = LongNote,
                    PositionNote = SiteNote,
                    InternalNotes = InternalNote,
                    CustomerNote = CustomerNote,
                    InvoiceNote = InvoiceNote,
                    PONumber = PONumber,
                    CanViewNotes = CanViewNote,
                    EndOption = (EndTypeEnum)EndOptions.IndexOf(SelectedEndOption),
                    ServiceId = SelectedCustomerRate?.CustomerRateId,
                    PayGroupId = SelectedPayGroup?.PayGroupId,
                    RoleTemplateId = SelectedComplianceRoleTemplate?.RoleTemplateId,
                    SitePositionId = SelectedSitePosition?.SitePositionId
                };
                // The notification flags go to the service as email, SMS, mobile.
                var shift = await _scheduleService.UpdateShift(request, hasEmailNotification, hasSmsNotification, hasMobileNotification);

                if (shift != null && shift.Id > 0)
                {
                    if (shift.PublishedShiftId != null || shift.PublishedShiftId > 0)
                    {
                        // The invoice request runs inside the try block, so a failure there is
                        // reported by the catch blocks and isSuccess stays null.
                        await _recurringInvoiceService.CreateRecurringDraftInvoiceRequest(new List<int> { shift.PublishedShiftId.Value });
                    }
                    isSuccess = true;
                }
                else
                {
                    isSuccess = false;
                }

            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(ex.Message, false);
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
                // The outcome handling matches SaveUnpublishedShift: a null isSuccess means the
                // error was already shown.
                if (isSuccess != null && isSuccess.Value)
                {
                    SuccessSaveEventHandler?.Invoke(null, null);
                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_SUCCESS_TITLE, "Successfully saved employee shift", Constants.ALERTVIEW_OK, false);
                    PopPageEventHandler?.Invoke(null, null);
                }
                if (isSuccess != null && !isSuccess.Value)
                {
                    await _dialogService.ShowFailedDisplayAlertView("Saving of shift failed", false);
                }

            }
        }



        /// <summary>
        /// Deletes the shift by ScheduleShiftId with the stored reject reason. The service's
        /// boolean result decides between the success and failure paths.
        /// </summary>
        public async Task DeleteShift(bool hasEmailNotification = false, bool hasMobileNotification = false, bool hasSmsNotification = false)
        {
            RequestType = RequestType.Delete;
            IsBusy = true;
            bool? isSuccess = null;
            try
            {
                bool success = await _scheduleService.DeleteShift(ScheduleShiftId, _rejectReason, hasEmailNotification, hasSmsNotification, hasMobileNotification);
                isSuccess = success;
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(ex.Message, false);
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
                // On success, DeleteSuccessEventHandler receives the deleted shift's id before the
                // success alert is shown and the page is popped.
                if (isSuccess != null && isSuccess.Value)
                {
                    DeleteSuccessEventHandler?.Invoke(null, ScheduleShiftId);
                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_SUCCESS_TITLE, "Successfully deleted employee shift", Constants.ALERTVIEW_OK, false);
                    PopPageEventHandler?.Invoke(null, null);
                }
                if (isSuccess != null && !isSuccess.Value)
                {
                    await _dialogService.ShowFailedDisplayAlertView("Deleting of shift failed", false);
                }

            }
        }
    }
}
