/*
 * Loads the offers made to the employee for the week between SelectedStartDate and SelectedEndDate
 * and folds offers with the same times, site, position and offer settings into one
 * OfferedShiftsGrouping row. It then answers a whole row at once. Accept and reject both go
 * through RespondToOffer, which sends the ids of every offer in the row and then runs
 * RequestEmployeeShiftsCommand again so the list shows the answer. IsBusy is shared by loading and
 * answering: RespondToOffer will not start while it is set. The page learns of outcomes only
 * through the ShowErrorMessage and ShowHireFirstRespondentSuccess events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.OfferedShifts
{
    /// <summary>
    /// Shifts offered to the employee for the selected week, grouped so that identical offers show
    /// as one row, and the employee's answer to them.
    /// </summary>
    public class OfferedShiftsPageViewModel : BaseViewModel
    {
        readonly IEmployeeService _employeeService;
        RequestType _requestType;
        List<OfferedShiftsGrouping> _offeredShiftsGroupings = new List<OfferedShiftsGrouping>();
        /// <summary>
        /// Shown until the first load chooses between the no-offers and the all-taken message.
        /// </summary>
        string _emptyMessage = Constants.OfferShift.NO_OFFERED_SHIFTS_AVAILABLE_MESSAGE;

        /// <summary>
        /// Raised only after a successful accept of a row whose offers go to the first employee to
        /// respond.
        /// </summary>
        public EventHandler ShowHireFirstRespondentSuccess;
        public EventHandler<string> ShowErrorMessage;

        public DateTime SelectedStartDate { get; set; }
        public DateTime SelectedEndDate { get; set; }

        public RequestType RequestType
        {
            get { return _requestType; }
            set { _requestType = value; OnPropertyChanged(); }
        }

        public List<OfferedShiftsGrouping> OfferedShiftsGroupings
        {
            get { return _offeredShiftsGroupings; }
            set
            {
                _offeredShiftsGroupings = value;
                OnPropertyChanged();
                // IsEmpty is computed from this list, so bindings to it refresh only when it is
                // announced here as well.
                OnPropertyChanged(nameof(IsEmpty));
            }
        }

        public bool IsEmpty => OfferedShiftsGroupings.Count == 0;

        public string EmptyMessage
        {
            get { return _emptyMessage; }
            set { _emptyMessage = value; OnPropertyChanged(); }
        }

        public OfferedShiftsPageViewModel()
        {
            _employeeService = DependencyService.Get<IEmployeeService>();
            // Defaults to the week containing today, with its first and last day as the date
            // extension methods compute them.
            SelectedStartDate = DateTime.Now.GetStartDayOfTheWeek();
            SelectedEndDate = DateTime.Now.GetEndDayOfTheWeek();
        }

        /// <summary>
        /// Each read of this property builds a new Command, and unlike RespondToOffer it does not
        /// check IsBusy before running.
        /// </summary>
        public ICommand RequestEmployeeShiftsCommand => new Command(async () =>
        {
            // Marks which request the busy state belongs to; accept and reject set their own value
            // in RespondToOffer.
            RequestType = RequestType.GetOfferedShifts;
            IsBusy = true;
            try
            {
                var offeredShiftList = await _employeeService.GetEmployeeOfferedShifts(SelectedStartDate, SelectedEndDate);
                // A null reply counts as no offers, which gives an empty list and IsEmpty true.
                // Three offers for 09:00–17:00 with the same site, position and offer settings
                // become one row with Count 3. That row takes its names, notes and status from the
                // first of the three, and rows are ordered by start time.
                var offeredShifts = offeredShiftList?.OfferedShifts ?? new List<EmployeeShiftModel>();
                // Offers for the same times, site, position and offer settings are one row.
                OfferedShiftsGroupings = offeredShifts
                    .GroupBy(s => new { s.StartTime, s.EndTime, s.BreakMinutes, s.PositionID, s.LocationID, s.SitePositionId, s.EndType, s.RoleTemplateId, OfferedBy = s.ScheduleShiftOfferDetail?.OfferedBy, HireFirstRespondent = s.ScheduleShiftOfferDetail?.HireFirstRespondent ?? false })
                    .Select(g => new OfferedShiftsGrouping
                    {
                        StartTime = g.Key.StartTime,
                        EndTime = g.Key.EndTime,
                        BreakMinutes = g.Key.BreakMinutes,
                        PositionId = g.Key.PositionID,
                        PositionName = g.First().PositionName,
                        LocationId = g.Key.LocationID,
                        LocationName = g.First().LocationName,
                        SitePositionId = g.Key.SitePositionId,
                        SitePositionName = g.First().SitePositionName,
                        OfferedBy = g.Key.OfferedBy ?? 0,
                        OfferedByName = g.First().ScheduleShiftOfferDetail?.OfferedByName,
                        IsStatusPending = g.First().IsStatusPending,
                        IsStatusApprovedToSomeoneElse = g.First().IsStatusApprovedToSomeoneElse,
                        HireFirstRespondent = g.Key.HireFirstRespondent,
                        EndType = g.Key.EndType,
                        ShortNote = g.First().Notes,
                        RoleTemplateId = g.Key.RoleTemplateId,
                        RoleTemplateName = g.First().RoleTemplateName,
                        Count = g.Count(),
                        OfferedShifts = g.ToList()
                    })
                    .OrderBy(g => g.StartTime)
                    .ToList();
                // HasOfferedShift comes from the server reply rather than from the grouped list,
                // so an empty list can be explained as all offers taken rather than none made.
                EmptyMessage = offeredShiftList != null && offeredShiftList.HasOfferedShift
                    ? Constants.OfferShift.ALL_OFFERED_SHIFTS_TAKEN_MESSAGE
                    : Constants.OfferShift.NO_OFFERED_SHIFTS_AVAILABLE_MESSAGE;
            }
            catch (Exception)
            {
                // A failed load keeps the previous rows and shows the generic failure text.
                ShowErrorMessage?.Invoke(this, Constants.ALERTVIEW_FAILED_MESSAGE);
            }
            finally
            {
                IsBusy = false;
            }
        });

        /// <summary>
        /// Accepting and rejecting differ only in the answer value and in the RequestType set while
        /// busy.
        /// </summary>
        public ICommand AcceptOfferedShiftCommand => new Command<OfferedShiftsGrouping>(grouping => RespondToOffer(grouping, true, RequestType.AcceptOfferedShifts));

        public ICommand RejectOfferedShiftCommand => new Command<OfferedShiftsGrouping>(grouping => RespondToOffer(grouping, false, RequestType.RejectOfferedShifts));

        /// <summary>
        /// Answers every offer of the row at once, then reloads the week.
        /// </summary>
        async void RespondToOffer(OfferedShiftsGrouping grouping, bool value, RequestType requestType)
        {
            // A missing row or a request already running is ignored, so a second tap cannot send
            // the same answer twice.
            if (grouping == null || IsBusy)
            {
                return;
            }
            RequestType = requestType;
            IsBusy = true;
            try
            {
                // Ids and details are listed in the order of the row's offers, one entry per
                // offer, and go in one call together with the week start.
                var staffOfferIds = grouping.OfferedShifts.Select(s => s.ScheduleShiftOfferDetail.StaffOffer.ScheduleShiftStaffOfferID).ToList();
                var shiftOfferDetails = grouping.OfferedShifts.Select(s => s.ScheduleShiftOfferDetail).ToList();
                await _employeeService.ResponseGroupShiftOffer(staffOfferIds, value, shiftOfferDetails, SelectedStartDate);
                // Only an accept shows the first-respondent confirmation; a rejection or an
                // ordinary accept goes straight to the reload.
                if (value && grouping.HireFirstRespondent)
                {
                    ShowHireFirstRespondentSuccess?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (ApiValidationException ex)
            {
                // Validation errors from the API show only their first message.
                ShowErrorMessage?.Invoke(this, ex.GetFirstErrorMessage());
            }
            catch (Exception ex)
            {
                // Other failures show their own message, or the generic text when that message is
                // empty.
                ShowErrorMessage?.Invoke(this, string.IsNullOrEmpty(ex.Message) ? Constants.ALERTVIEW_FAILED_MESSAGE : ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
            // Runs after IsBusy is cleared and whether or not the answer went through, so the rows
            // are reloaded after every attempt.
            RequestEmployeeShiftsCommand.Execute(null);
        }
    }
}
