using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    /// <summary>
    /// The week's shifts that can be shared to the customer, grouped by staff member; the selected
    /// groups are shared in one request.
    /// </summary>
    public class ManagerScheduleShareToCustomerPageViewModel : BaseViewModel
    {
        readonly int _customerId;
        readonly int _customerGroupId;
        readonly DateTime _selectedDateTime;
        readonly IScheduleService _scheduleService;
        readonly IDialogService _dialogService;

        /// <summary>
        /// Raised with null sender and arguments once the shifts are shared.
        /// </summary>
        public EventHandler SuccessEventHandler;

        ShiftSharingRequestType _requestType;
        public ShiftSharingRequestType RequestType
        {
            get { return _requestType; }
            set
            {
                _requestType = value;
                OnPropertyChanged(nameof(RequestType));
            }
        }

        List<GroupedSubbySharingShifts> _groupedShifts = new List<GroupedSubbySharingShifts>();
        public List<GroupedSubbySharingShifts> GroupedShifts
        {
            get { return _groupedShifts; }
            set
            {
                _groupedShifts = value;
                OnPropertyChanged(nameof(GroupedShifts));
            }
        }

        public ManagerScheduleShareToCustomerPageViewModel(int customerId, int customerGroupId, DateTime selectedDateTime, IScheduleService scheduleService, IDialogService dialogService)
        {
            _customerId = customerId;
            _customerGroupId = customerGroupId;
            _selectedDateTime = selectedDateTime;
            _scheduleService = scheduleService;
            _dialogService = dialogService;
        }

        public ICommand LoadContextCommand => new Command(async () =>
        {
            RequestType = ShiftSharingRequestType.LoadShiftToShareToCustomer;
            IsBusy = true;
            try
            {
                var shifts = await _scheduleService.GetPublishToCustomerList(_customerId, _customerGroupId, _selectedDateTime.GetStartDayOfTheWeek(), _selectedDateTime.GetEndDayOfTheWeek()) ?? new List<SubbySharingShift>();
                GroupedShifts = shifts.GroupBy(s => new { s.EmployeeID, s.SubcontractorID })
                                      .Select(g => new GroupedSubbySharingShifts(g))
                                      .ToList();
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

        public ICommand ShareCommand => new Command(async () =>
        {
            if (IsBusy)
            {
                return;
            }

            var selectedShifts = GroupedShifts.Where(g => g.IsSelected).SelectMany(g => g).ToList();
            if (!selectedShifts.Any())
            {
                await _dialogService.ShowFailedDisplayAlertView("No shifts selected", false);
                return;
            }

            RequestType = ShiftSharingRequestType.SendShiftToCustomer;
            IsBusy = true;
            bool? isSuccess = null;
            try
            {
                var request = new ShiftPublishToCustomerRequest
                {
                    PublishedWeek = _selectedDateTime.GetStartDayOfTheWeek(),
                    PublishType = 1,
                    MultiLocation = false,
                    CustomerID = _customerId,
                    ShiftIDs = selectedShifts.Select(s => s.ShiftID).ToList(),
                    ShiftIDCustomerIds = selectedShifts.Select(s => new ShiftIDCustomerId { ShiftID = s.ShiftID, CustomerID = s.CustomerID ?? _customerId }).ToList(),
                    SharedStaff = selectedShifts.Where(s => s.EmployeeID != null)
                                                .Select(s => s.EmployeeID.Value)
                                                .Distinct()
                                                .Select(employeeId => new CustomerSharedStaff { CustomerID = _customerId, EmployeeID = employeeId, IsShared = true })
                                                .ToList()
                };

                isSuccess = await _scheduleService.ShareToCustomer(request);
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
                if (isSuccess == true)
                {
                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_SUCCESS_TITLE, "Successfully shared shifts to customer", Constants.ALERTVIEW_OK, false);
                    SuccessEventHandler?.Invoke(null, null);
                }
                if (isSuccess == false)
                {
                    await _dialogService.ShowFailedDisplayAlertView("Sharing of shifts failed", false);
                }
            }
        });
    }
}
