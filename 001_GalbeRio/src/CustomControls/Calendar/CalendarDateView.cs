/*
 * Builds one day cell of the month grid: a white holder with a 45-unit day-number button above a
 * one-unit light gray rule. A cell made from a null date is blank padding and is flagged as empty.
 * The cell's calendar event and leave models decide a display status. SetCalendarDateViewStatus
 * hands that status to the number button together with the selected flag, so the models must be
 * set before that call for their coloring to show.
 */
using System;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.CustomControls.Calendar
{
    public class CalendarDateView : StackLayout
    {
        public DateTime CalendarDate { get; set; }
        public bool isEmptyDateView { get; set; }
        /// <summary>
        /// Button that shows the day number and receives every status and selection change for this
        /// cell.
        /// </summary>
        private CalendarDateViewNumber dayLabel;
        public CalendarEventModel CalendarEventModel { get; set; }
        public LeaveRequestModel LeaveRequestModel { get; set; }

        /// <summary>
        /// An unavailable calendar event outranks leave. The leave model is checked only when there
        /// is no event or the event marks the day available, and only while leave is enabled.
        /// Example: an all-day unavailable event whose TimeOffRequest still has a null Approved,
        /// with approval required, gives RequestedUnavailable; the same event with approval not
        /// required gives ApprovedUnavailable.
        /// </summary>
        public CalendarDateViewEvent CalendarDateViewEventStatus
        {
            get
            {
                if (CalendarEventModel != null)
                {
                    if (CalendarEventModel != null && !CalendarEventModel.IsAvailable && CalendarEventModel.AllDay)
                    {
                        if (CalendarEventModel.TimeOffRequest != null
                            && UserDefaultsManager.IsAvailabilityApprovalRequired)
                        {
                            // A null Approved counts as still requested; a missing TimeOffRequest
                            // or any set Approved value falls through to the approved state.
                            if (CalendarEventModel.TimeOffRequest.Approved == null)
                            {
                                return CalendarDateViewEvent.RequestedUnavailable;
                            }
                        }
                        return CalendarDateViewEvent.ApprovedUnavailable;
                    }
                    else if (CalendarEventModel != null && !CalendarEventModel.AllDay && !CalendarEventModel.IsAvailable)
                    {
                        if (CalendarEventModel.TimeOffRequest != null
                            && UserDefaultsManager.IsAvailabilityApprovalRequired)
                        {
                            if (CalendarEventModel.TimeOffRequest.Approved == null)
                            {
                                return CalendarDateViewEvent.RequestedPartlyUnavailable;
                            }
                        }
                        return CalendarDateViewEvent.ApprovedPartlyUnavailable;
                    }

                }
                // Leave follows the same rule: with no TimeOffRequest, or with Approved set, the
                // day counts as approved leave.
                if (LeaveRequestModel != null && UserDefaultsManager.IsLeaveEnabled)
                {
                    if (LeaveRequestModel.TimeOffRequest != null)
                    {
                        if (LeaveRequestModel.TimeOffRequest.Approved == null)
                        {
                            return CalendarDateViewEvent.RequestedLeave;
                        }
                    }
                    return CalendarDateViewEvent.ApprovedLeave;
                }
                return CalendarDateViewEvent.Available;
            }
        }

        /// <summary>
        /// A null date leaves the cell marked empty with blank text. The button starts at status
        /// None until SetCalendarDateViewStatus is called.
        /// </summary>
        public CalendarDateView(DateTime? date)
        {
            this.isEmptyDateView = true;
            if (date != null)
            {
                this.CalendarDate = date.Value;
                this.isEmptyDateView = false;
            }
            var line = new BoxView
            {
                BackgroundColor = Color.LightGray,
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            dayLabel = new CalendarDateViewNumber(CalendarDateViewEvent.None)
            {
                Text = (date == null) ? "" : date.Value.Day.ToString(),
                TextColor = Color.Black,
                FontSize = Utils.GetFontSize() - 5,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 45,
                WidthRequest = 45,
                Margin = new Thickness(0.2)
            };

            ContentView dayLabelContainer = new ContentView();
            dayLabelContainer.BackgroundColor = Color.White;
            dayLabelContainer.HeightRequest = 45;
            dayLabelContainer.Content = dayLabel;
            Spacing = 0;
            Orientation = StackOrientation.Vertical;
            Children.Add(dayLabelContainer);
            Children.Add(line);
        }

        /// <summary>
        /// Recomputes the status from the current models on each call, so a change to
        /// CalendarEventModel or LeaveRequestModel shows only after calling this again.
        /// </summary>
        public void SetCalendarDateViewStatus(bool isSelected)
        {
            dayLabel.SetCalendarDateViewSelected(isSelected, CalendarDateViewEventStatus);
        }
    }
}
