/*
 * View model for the page where a manager adds one shift for a customer location on a chosen day.
 * The constructor sets the default start and end to that day's opening and closing times.
 * LoadDefaultDataCommand picks a default site from the positions the user manages, then loads the
 * default service selection. SaveCommand builds a new-shift request from the page's selections and
 * sends it to the schedule service, reporting the outcome through alerts and events.
 * GetEmployeeShiftConflicts checks the chosen employee against that site and time in the
 * background and writes the conflict flags back onto the employee.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Services;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Helpers;
using GalbeRio.UtilityClass;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    public class ManagerAddShiftPageViewModel : ManagerScheduleViewModel
    {
        /// <summary>
        /// Used to fetch the positions the current user manages when picking the default site.
        /// </summary>
        private readonly IPositionService _positionService;

        public ManagerAddShiftPageViewModel(IPositionService positionService,
        IScheduleService scheduleService,
        IDialogService dialogService,
        DateTime selectedDateTime,
        AssignedLocationModel customer,
        bool hasCustomerSubcontractorSharing) : base(scheduleService, dialogService, customer, selectedDateTime, hasCustomerSubcontractorSharing)
        {
            _positionService = positionService;
            // Only the hour and minute come from the customer's hours, with seconds set to zero,
            // so an 08:30 opening gives StartTime 08:30:00 on the selected day.
            StartTime = new DateTime(selectedDateTime.Year, selectedDateTime.Month, selectedDateTime.Day, Customer.OpenTime.Hour, Customer.OpenTime.Minute, 0);
            EndTime = new DateTime(selectedDateTime.Year, selectedDateTime.Month, selectedDateTime.Day, Customer.CloseTime.Hour, Customer.CloseTime.Minute, 0);
        }

        /// <summary>
        /// Each access builds a new Command; the two loads run one after the other, and
        /// GetManagedPosition shows its own errors.
        /// </summary>
        public ICommand LoadDefaultDataCommand => new Command(async item =>
        {
            RequestType = RequestType.GetInitialDetails;
            IsBusy = true;

            await GetManagedPosition();
            await GetDefaultServiceSelection();

            IsBusy = false;
        });

        public ICommand SaveCommand => new Command(async item =>
        {
            // A second tap while a load or save is running is ignored.
            if (IsBusy)
            {
                return;
            }

            RequestType = RequestType.Add;
            IsBusy = true;

            // Null means no save result was received, because the site was missing or an exception
            // was already reported, so finally shows neither the success nor the generic failure
            // alert.
            bool? isFinishedWithoutError = null;
            try
            {
                try
                {
                    if (SelectedSite == null)
                    {
                        // No request is sent when no site is chosen.
                        await _dialogService.ShowFailedDisplayAlertView("Site not found", false);
                    }
                    else
                    {
                        // An EmployeeId of 0 or null is sent as null. SubcontractorId is sent only
                        // with subcontractor sharing; an ID of 0 falls back to the employee's
                        // subcontractor, while a null Subcontractor fails the == 0 test and sends
                        // null. EndOption is the selected option's index in EndOptions, so that
                        // list's order must match EndTypeEnum.
                        var request = new ScheduleShiftInfoRequestModel()
                        {
                            Id = 0, //new shift
                            EmployeeId = SelectedEntity?.Employee?.EmployeeId == 0 || SelectedEntity?.Employee?.EmployeeId == null ? null : SelectedEntity?.Employee?.EmployeeId,
                            SubcontractorId = HasCustomerSubcontractorSharing ? SelectedEntity?.Subcontractor?.SubcontractorID == 0 ? SelectedEntity?.Employee?.SubcontractorId : SelectedEntity?.Subcontractor?.SubcontractorID : null,
                            LocationId = Customer.LocationId,
                            PositionId = SelectedSite.Id,
                            BreakMinutes = SelectedMealBreakOption,
                            StartTime = StartTime,
                            EndTime = EndTime,
                            DateSelected = SelectedDateTime,
                            PublishedShiftId = null,
                            Notes = Note,
                            LongNotes = LongNote,
                            PositionNote = SiteNote,
                            InternalNotes = InternalNote,
                            CustomerNote = CustomerNote,
                            InvoiceNote = InvoiceNote,
                            PONumber = PONumber,
                            CanViewNotes = CanViewNote,
                            EndOption = (EndTypeEnum)(byte)EndOptions.IndexOf(SelectedEndOption),
                            ServiceId = SelectedCustomerRate?.CustomerRateId,
                            PayGroupId = SelectedPayGroup?.PayGroupId,
                            RoleTemplateId = SelectedComplianceRoleTemplate?.RoleTemplateId,
                            SitePositionId = SelectedSitePosition?.SitePositionId
                        };

                        // A save counts as successful only if a result comes back with a positive
                        // Id.
                        var result = await _scheduleService.SaveShiftv2(request, false, false, false);

                        if (result != null && result.Id > 0)
                        {
                            isFinishedWithoutError = true;
                        }
                        else
                        {
                            isFinishedWithoutError = false;
                        }
                    }
                }
                catch (NoInternetException)
                {
                    await _dialogService.ShowNoInternetExceptionAlertView();
                }
                catch (GalbeRio.Client.BaseHttpClient.APIVersion1.ApiValidationException e)
                {
                    await _dialogService.ShowFailedDisplayAlertView(e.Message, false);
                }
                catch (Exception e)
                {
                    await _dialogService.ShowFailedDisplayAlertView(false);
                }
            }
            finally
            {
                // Busy is cleared on every path, including after exceptions.
                IsBusy = false;

                if (isFinishedWithoutError != null && isFinishedWithoutError.Value)
                {
                    // Listeners are told of the save before the alert, and the page is popped only
                    // after the alert call completes.
                    SuccessSaveEventHandler?.Invoke(null, null);
                    await _dialogService.ShowDisplayAlertView(
                        Constants.ALERTVIEW_SUCCESS_TITLE,
                        "Successfully saved employee shift",
                        Constants.ALERTVIEW_OK, false);
                    PopPageEventHandler?.Invoke(null, null);
                }

                if (isFinishedWithoutError != null && !(isFinishedWithoutError.Value))
                {
                    await _dialogService.ShowFailedDisplayAlertView("Saving of shift failed", false);
                }
            }
        });
        private async Task GetManagedPosition()
        {
            try
            {
                // Positions are limited to the user's own unless the stored role is Manager or
                // MasterManager or the claim allows viewing all sites.
                var isManagerOrSupervisor = UserDefaultsManager.CurrentUserRole.ToEnum<RoleType>();
                var response = await _positionService.GetManagedPositionsWithDetail(UserDefaultsManager.CurrentUserCompanyId, UserDefaultsManager.CurrentUserEmployeeId, (isManagerOrSupervisor != RoleType.MasterManager && isManagerOrSupervisor != RoleType.Manager) && !CachedData.Instance.EmployeeClaim.CanViewAllSite, Customer.LocationId, 0, null, string.Empty);
                // With no positions, SelectedSite keeps its previous value.
                if(!response.Any())
                {
                    return;
                }

                // The first position without auto-publish becomes the default. If every position
                // auto-publishes, First throws InvalidOperationException and the general catch
                // shows the generic alert. Name and Id are copied from PositionName and PositionId
                // because saving and the conflict check read SelectedSite.Id.
                var position = response.Where(p => !p.AutoPublishEnabled).First();
                position.Name = position.PositionName;
                position.Id = position.PositionId;
                SelectedSite = position;
                DefaultComplianceRoleTemplate = SelectedSite?.RoleTemplate;
            }
            catch (ApiValidationException e)
            {
                // This catch shows the validation result's message together with its code.
                var result = e.GetValidationResult();
                await _dialogService.ShowFailedDisplayAlertView(result.Message, result.Code, false);
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
        }

        public void GetEmployeeShiftConflicts()
        {
            // Returns at once; the check runs on a thread-pool thread, and its property-change
            // notifications are raised from there.
            Task.Run(async () =>
            {
                // Without both an employee and a site there is nothing to check.
                if (SelectedEntity.Employee == null || SelectedSite == null)
                {
                    return;
                }

                IsShiftConflictBusy = true;
                try
                {
                    var request = new ShiftEmployeesRequest()
                    {
                        LocationId = Customer.LocationId,
                        SelectedStartTime = new DateTime(SelectedDateTime.Year, SelectedDateTime.Month, SelectedDateTime.Day, StartTime.Hour, StartTime.Minute, StartTime.Second),
                        SelectedEndTime = new DateTime(SelectedDateTime.Year, SelectedDateTime.Month, SelectedDateTime.Day, EndTime.Hour, EndTime.Minute, EndTime.Second),
                        PositionId = SelectedSite.Id,
                        WeekStart = SelectedDateTime.GetStartTime(),
                        WeekEnd = SelectedDateTime.GetEndTime(),
                        ScheduleShiftId = 0,
                        EmployeeId = SelectedEntity.Employee.EmployeeId
                    };
                    // The flags are written onto the employee object itself, so change events are
                    // raised for SelectedEntity and HasConflict to refresh bindings.
                    var info = await _scheduleService.GetMobileShiftConflict(request);
                    SelectedEntity.Employee.ConflictMessage = info.ConflictMessage;
                    SelectedEntity.Employee.HasAvailConflict = info.HasAvailConflict;
                    SelectedEntity.Employee.HasScheduleConflict = info.HasScheduleConflict;
                    OnPropertyChanged("SelectedEntity");
                    OnPropertyChanged("HasConflict");
                }
                catch (Exception e)
                {
                    // A failed check shows no alert and leaves the employee's earlier conflict
                    // values as they were.
                    return;
                }
                finally
                {
                    // Cleared whether the check succeeded or failed.
                    IsShiftConflictBusy = false;
                }
            });
        }
    }
}
