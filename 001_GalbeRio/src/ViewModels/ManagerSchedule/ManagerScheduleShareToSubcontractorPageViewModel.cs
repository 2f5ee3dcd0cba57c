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
using GalbeRio.Helpers;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    /// <summary>
    /// The week's shifts that can be shared to subcontractors, grouped by subcontractor; the selected
    /// groups are shared in one request.
    /// </summary>
    public class ManagerScheduleShareToSubcontractorPageViewModel : BaseViewModel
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

        public ManagerScheduleShareToSubcontractorPageViewModel(int customerId, int customerGroupId, DateTime selectedDateTime, IScheduleService scheduleService, IDialogService dialogService)
        {
            _customerId = customerId;
            _customerGroupId = customerGroupId;
            _selectedDateTime = selectedDateTime;
            _scheduleService = scheduleService;
            _dialogService = dialogService;
        }

        public ICommand LoadContextCommand => new Command(async () =>
        {
            RequestType = ShiftSharingRequestType.LoadShiftToShareToSubcontractor;
            IsBusy = true;
            try
            {
                var shifts = await _scheduleService.GetPublishToSubcontractorList(_customerId, _customerGroupId, _selectedDateTime.GetStartDayOfTheWeek(), _selectedDateTime.GetEndDayOfTheWeek()) ?? new List<SubbySharingShift>();
                GroupedShifts = shifts.GroupBy(s => s.SubcontractorID)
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

            RequestType = ShiftSharingRequestType.SendShiftToSubcontractor;
            IsBusy = true;
            bool? isSuccess = null;
            try
            {
                // Each subcontractor is given the sites of its selected shifts.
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

                isSuccess = await _scheduleService.ShareToSubcontractor(request);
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
                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_SUCCESS_TITLE, "Successfully shared shifts to subcontractor", Constants.ALERTVIEW_OK, false);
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
