/*
 * Fills in the subcontractor variant of the shift sharing page. Shifts come from the subcontractor
 * publish list for the week of the selected date and are grouped by subcontractor id alone. The
 * selected shifts go out as one ShareToSubcontractorRequest that names the current user as
 * publisher. Alongside the flat list of shift ids, the request carries one site-sharing entry per
 * subcontractor. Each entry lists the sites of that subcontractor's selected shifts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    /// <summary>
    /// The week's shifts that can be shared to subcontractors, grouped by subcontractor; the selected
    /// groups are shared in one request.
    /// </summary>
    public class ManagerScheduleShareToSubcontractorPageViewModel : ManagerScheduleShareShiftsPageViewModel
    {
        public ManagerScheduleShareToSubcontractorPageViewModel(int customerId, int customerGroupId, DateTime selectedDateTime, IScheduleService scheduleService, IDialogService dialogService)
            : base(customerId, customerGroupId, selectedDateTime, scheduleService, dialogService)
        {
        }

        protected override ShiftSharingRequestType LoadRequestType => ShiftSharingRequestType.LoadShiftToShareToSubcontractor;

        protected override ShiftSharingRequestType SendRequestType => ShiftSharingRequestType.SendShiftToSubcontractor;

        protected override string SuccessMessage => "Successfully shared shifts to subcontractor";

        protected override Task<List<SubbySharingShift>> LoadShifts()
        {
            return _scheduleService.GetPublishToSubcontractorList(_customerId, _customerGroupId, _selectedDateTime.GetStartDayOfTheWeek(), _selectedDateTime.GetEndDayOfTheWeek());
        }

        protected override List<GroupedSubbySharingShifts> Group(List<SubbySharingShift> shifts)
        {
            // GroupBy accepts a null key, so shifts without a subcontractor id gather into one
            // group of their own and can still be selected.
            return shifts.GroupBy(s => s.SubcontractorID)
                         .Select(g => new GroupedSubbySharingShifts(g))
                         .ToList();
        }

        /// <summary>
        /// Each subcontractor is given the sites of its selected shifts.
        /// </summary>
        protected override Task<bool> Share(List<SubbySharingShift> selectedShifts)
        {
            // CustomerShiftIDs holds every selected shift, but a shift with no subcontractor is
            // left out of SiteSharingParams. A shift with no site is left out of its
            // subcontractor's SiteIds and SharedSites. Example: subcontractor 3 with selected
            // shifts at sites 10, 10 and 11 gets SiteIds [10, 11] and two SharedSites. Site 10 has
            // AutoPublishEnabled true if either of its two shifts has it.
            var request = new ShareToSubcontractorRequest
            {
                PublishedWeek = _selectedDateTime.GetStartDayOfTheWeek(),
                PublishType = 1,
                MultiLocation = false,
                PublishedById = UserDefaultsManager.CurrentUserEmployeeId,
                CustomerShiftIDs = selectedShifts.Select(s => s.ShiftID).ToList(),
                SiteSharingParams = selectedShifts.Where(s => s.SubcontractorID != null)
                                                  .GroupBy(s => s.SubcontractorID.Value)
                                                  .Select(g => new SetSiteSharingParam
                                                  {
                                                      SubcontractorID = g.Key,
                                                      SiteIds = g.Where(s => s.SiteID != null).Select(s => s.SiteID.Value).Distinct().ToList(),
                                                      SharedSites = g.Where(s => s.SiteID != null)
                                                                     .GroupBy(s => s.SiteID.Value)
                                                                     .Select(site => new SharedSites { SiteID = site.Key, IsShared = true, AutoPublishEnabled = site.Any(s => s.AutoPublishEnabled) })
                                                                     .ToList()
                                                  })
                                                  .ToList()
            };
            // The bool this task yields is what ShareCommand reports as success or failure.
            return _scheduleService.ShareToSubcontractor(request);
        }
    }
}
