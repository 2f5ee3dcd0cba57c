/*
 * Fills in the share-to-customer variant of the shift sharing page. Shifts come from the customer
 * publish list for the week of the selected date, between GetStartDayOfTheWeek and
 * GetEndDayOfTheWeek. They are grouped by the pair of employee and subcontractor ids. The selected
 * shifts go out as one ShiftPublishToCustomerRequest stamped with the week's start day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    /// <summary>
    /// The week's shifts that can be shared to the customer, grouped by staff member; the selected
    /// groups are shared in one request.
    /// </summary>
    public class ManagerScheduleShareToCustomerPageViewModel : ManagerScheduleShareShiftsPageViewModel
    {
        public ManagerScheduleShareToCustomerPageViewModel(int customerId, int customerGroupId, DateTime selectedDateTime, IScheduleService scheduleService, IDialogService dialogService)
            : base(customerId, customerGroupId, selectedDateTime, scheduleService, dialogService)
        {
        }

        protected override ShiftSharingRequestType LoadRequestType => ShiftSharingRequestType.LoadShiftToShareToCustomer;

        protected override ShiftSharingRequestType SendRequestType => ShiftSharingRequestType.SendShiftToCustomer;

        protected override string SuccessMessage => "Successfully shared shifts to customer";

        protected override Task<List<SubbySharingShift>> LoadShifts()
        {
            return _scheduleService.GetPublishToCustomerList(_customerId, _customerGroupId, _selectedDateTime.GetStartDayOfTheWeek(), _selectedDateTime.GetEndDayOfTheWeek());
        }

        protected override List<GroupedSubbySharingShifts> Group(List<SubbySharingShift> shifts)
        {
            // The anonymous-type key compares both ids by value: shifts (employee 5, no
            // subcontractor), (5, none) and (none, 7) form two groups, and the same employee under
            // two different subcontractor ids would form two groups.
            return shifts.GroupBy(s => new { s.EmployeeID, s.SubcontractorID })
                         .Select(g => new GroupedSubbySharingShifts(g))
                         .ToList();
        }

        protected override Task<bool> Share(List<SubbySharingShift> selectedShifts)
        {
            // Each selected shift id appears in ShiftIDs and again in ShiftIDCustomerIds, where a
            // shift with no customer of its own falls back to the page's customer id. SharedStaff
            // lists each employee once: shifts with employees 5, 5 and none give a single entry
            // for 5, and shifts without an employee add no entry.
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
            // The bool this task yields is what ShareCommand reports as success or failure.
            return _scheduleService.ShareToCustomer(request);
        }
    }
}
