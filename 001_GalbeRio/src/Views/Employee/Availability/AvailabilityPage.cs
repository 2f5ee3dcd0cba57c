/*
 * Shows a month calendar for the employee and lets them set availability or leave on the days they
 * pick. LoadAvailability fetches the shown month and attaches to each day view its first stored
 * event and its first leave, which the buttons then read back. Available saves at once through the
 * view model. Unavailable, Partly Unavailable and Leave hand the prepared events and leave to a
 * modal page. Every button clears the selection, and Available reloads straight away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.CustomControls;
using GalbeRio.CustomControls.Calendar;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;
using GalbeRio.Views.Employee.Availability.LeaveRequest;

namespace GalbeRio.Views.Employee.Availability
{
    /// <summary>
    /// Month calendar of the employee's availability and leave. Days are picked on the calendar and
    /// then marked available, unavailable, partly unavailable or as leave; each day is coloured by
    /// the availability or leave stored for it.
    /// </summary>
    public class AvailabilityPage : CustomContentPage, ICalendarView
    {
        AvailabilityViewModel viewModel;
        CalendarView calendarView;
        RelativeLayout relativeLayout;

        public AvailabilityPage()
        {
            Title = "Availability";
            BindingContext = viewModel = new AvailabilityViewModel(this, DependencyService.Get<IAvailabilityService>());

            // The grid starts on the company's cached week start day at the current month, and
            // this page receives its month-change callbacks through ICalendarView.
            calendarView = new CalendarView(CachedData.Instance.GetWeekStartDay(), DateTime.Now, this);

            var stackLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { calendarView }
            };
            // Days can only be changed while availability is enabled for the company.
            if (CachedData.Instance.IsAvailabilityEnabled())
            {
                stackLayout.Children.Add(InitializeButtonsLayout());
            }

            relativeLayout = new RelativeLayout();
            relativeLayout.Children.Add(stackLayout, Constraint.Constant(0), Constraint.Constant(0),
                                        Constraint.RelativeToParent(parent => parent.Width),
                                        Constraint.RelativeToParent(parent => parent.Height));
            // The activity indicator sits over the content in the same relative layout, sized to
            // the whole page.
            relativeLayout.Children.Add(GetActivityIndicator(), Constraint.Constant(0.33), Constraint.Constant(0.33),
                                        Constraint.RelativeToParent(parent => parent.Width),
                                        Constraint.RelativeToParent(parent => parent.Height));
            Content = new ScrollView { Content = relativeLayout };

            // Loads on the first appearance and again whenever a request page is closed.
            Appearing += (sender, e) => LoadAvailability();
        }

        StackLayout InitializeButtonsLayout()
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(15, 10)
            };
            layout.Children.Add(InitializeButton("Available", AvailableButton_Clicked));
            layout.Children.Add(InitializeButton("Unavailable", UnavailableButton_Clicked));
            layout.Children.Add(InitializeButton("Partly Unavailable", PartlyUnavailableButton_Clicked));
            // The Leave button is added only when the signed-in user has leave enabled.
            if (UserDefaultsManager.IsLeaveEnabled)
            {
                layout.Children.Add(InitializeButton("Leave", LeaveButton_Clicked));
            }
            return layout;
        }

        CustomButton InitializeButton(string text, EventHandler clicked)
        {
            var button = new CustomButton
            {
                Text = text,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = App.BlueGreenBgColor,
                TextColor = Color.White,
                FontSize = Utils.GetFontSize()
            };
            button.Clicked += clicked;
            return button;
        }

        /// <summary>
        /// Reads the shown month and attaches to each day its availability and its leave, then
        /// redraws the day.
        /// </summary>
        async void LoadAvailability()
        {
            // The range runs from day 1 of CalendarStartDate's month up to day 1 of the month
            // after.
            var monthStart = new DateTime(calendarView.CalendarStartDate.Year, calendarView.CalendarStartDate.Month, 1);
            var availabilities = await viewModel.GetAvailability(monthStart, monthStart.AddMonths(1));
            // Null lists in the reply count as empty. Approved and pending leave are merged with
            // approved first, so a day holding both gets the approved one.
            var events = availabilities.Availabilities ?? new List<CalendarEventModel>();
            var leaves = (availabilities.ApprovedLeaves ?? new List<LeaveRequestModel>())
                .Concat(availabilities.PendingLeaves ?? new List<LeaveRequestModel>()).ToList();

            // Day views are updated on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Empty filler cells are skipped.
                foreach (var dateView in calendarView.CalendarDateViews.Where(d => !d.isEmptyDateView))
                {
                    // Deleted entries are ignored; when a day has several entries, only the first
                    // is kept on the view.
                    dateView.CalendarEventModel = events.FirstOrDefault(a => !a.IsDeleted && a.StartTime.Date == dateView.CalendarDate.Date);
                    dateView.LeaveRequestModel = leaves.FirstOrDefault(l => !l.IsDeleted && l.Date.Date == dateView.CalendarDate.Date);
                    // Redraws the day and keeps its selected look if the day is still picked.
                    dateView.SetCalendarDateViewStatus(calendarView.SelectedDates.Contains(dateView.CalendarDate));
                }
            });
        }

        /// <summary>
        /// The chosen days in date order; a notice is shown when none is chosen.
        /// </summary>
        List<CalendarDateView> GetSelectedDateViews()
        {
            // Sorted by date so that First and Last give the range sent with the change.
            var selected = calendarView.CalendarDateViews
                .Where(d => !d.isEmptyDateView && calendarView.SelectedDates.Contains(d.CalendarDate))
                .OrderBy(d => d.CalendarDate)
                .ToList();
            if (selected.Count == 0)
            {
                ShowNotif(NotificationType.Warning, "Please select at least one date.", 2);
            }
            return selected;
        }

        /// <summary>
        /// Leave on the chosen days is dropped when the days are given another availability.
        /// </summary>
        List<LeaveRequestModel> GetRemovedLeaves(List<CalendarDateView> selected)
        {
            // The leave models held by the day views are flagged in place, not copied.
            var leaves = selected.Where(d => d.LeaveRequestModel != null).Select(d => d.LeaveRequestModel).ToList();
            leaves.ForEach(l => l.IsDeleted = true);
            return leaves;
        }

        List<CalendarEventModel> GetAllDayEvents(List<CalendarDateView> selected, bool isAvailable)
        {
            // One all-day event per day, from midnight to the next midnight, carrying the day's
            // stored event Id, or 0 when it has none.
            return selected.Select(d => new CalendarEventModel
            {
                Id = d.CalendarEventModel?.Id ?? 0,
                StartTime = d.CalendarDate.Date,
                EndTime = d.CalendarDate.Date.AddDays(1),
                AllDay = true,
                IsAvailable = isAvailable,
                IsDeleted = false,
                Title = isAvailable ? "Available" : "Not Available"
            }).ToList();
        }

        async void AvailableButton_Clicked(object sender, EventArgs e)
        {
            var selected = GetSelectedDateViews();
            if (selected.Count == 0)
            {
                return;
            }
            try
            {
                // Example: chosen days the 3rd and the 5th give a range from the 3rd at 00:00 up
                // to the 6th at 00:00. The 4th lies inside that range but gets no event.
                await viewModel.UpdateAvailability(selected.First().CalendarDate.Date, selected.Last().CalendarDate.Date.AddDays(1),
                                                   GetAllDayEvents(selected, true), GetRemovedLeaves(selected));
                ShowNotif(NotificationType.Success, "Successfully updated date availability", 2);
            }
            catch (Exception)
            {
                ShowNotif(NotificationType.Error, GalbeRio.Common.Constants.ALERTVIEW_FAILED_MESSAGE, 2);
            }
            // The selection is cleared and the month reloaded whether the update succeeded or
            // failed.
            calendarView.SelectedDates.Clear();
            LoadAvailability();
        }

        async void UnavailableButton_Clicked(object sender, EventArgs e)
        {
            var selected = GetSelectedDateViews();
            if (selected.Count == 0)
            {
                return;
            }
            // Nothing is saved here; the unavailable events and the removed leave are handed to
            // the modal page.
            var page = new UnavailableRequestPage(this, selected.First().CalendarDate.Date, selected.Last().CalendarDate.Date.AddDays(1),
                                                  GetAllDayEvents(selected, false), GetRemovedLeaves(selected));
            // The selection is cleared before the modal opens, so the calendar comes back with no
            // day picked.
            calendarView.SelectedDates.Clear();
            await Navigation.PushModalAsync(new NavigationPage(page));
        }

        async void PartlyUnavailableButton_Clicked(object sender, EventArgs e)
        {
            var selected = GetSelectedDateViews();
            if (selected.Count == 0)
            {
                return;
            }
            // One event per chosen day: a range already stored for the day is edited, any other
            // day goes in unset (00:00–00:00) for the page to give the picked times.
            var partialSchedules = selected
                .Select(d => d.CalendarEventModel != null && !d.CalendarEventModel.AllDay && !d.CalendarEventModel.IsAvailable
                    ? d.CalendarEventModel
                    : new CalendarEventModel { Id = d.CalendarEventModel?.Id ?? 0, StartTime = d.CalendarDate.Date, EndTime = d.CalendarDate.Date })
                .ToList();
            // Only a single chosen day passes its stored event on, whatever its kind; several days
            // pass null.
            var selectedCalendarEvent = selected.Count == 1 ? selected.First().CalendarEventModel : null;
            var page = new PartiallyUnavailablePage(this, selectedCalendarEvent, selected.Select(d => d.CalendarDate.Date).ToList(),
                                                    partialSchedules, viewModel, GetRemovedLeaves(selected));
            calendarView.SelectedDates.Clear();
            await Navigation.PushModalAsync(new NavigationPage(page));
        }

        async void LeaveButton_Clicked(object sender, EventArgs e)
        {
            var selected = GetSelectedDateViews();
            if (selected.Count == 0)
            {
                return;
            }
            // Days that already hold leave update it, the others get new leave; their availability
            // is replaced by the leave.
            var existingPendingLeave = selected
                .Where(d => d.LeaveRequestModel != null && d.LeaveRequestModel.TimeOffRequest != null && d.LeaveRequestModel.TimeOffRequest.Approved == null)
                .Select(d => d.LeaveRequestModel)
                .FirstOrDefault();
            // One new leave for each chosen day without leave; days that already hold leave are
            // listed for update instead.
            var newLeaves = selected.Where(d => d.LeaveRequestModel == null)
                .Select(d => new LeaveRequestModel { Date = d.CalendarDate.Date })
                .ToList();
            var updateLeaves = selected.Where(d => d.LeaveRequestModel != null).Select(d => d.LeaveRequestModel).ToList();
            var updatedCalendarEventModels = selected.Where(d => d.CalendarEventModel != null).Select(d => d.CalendarEventModel).ToList();
            // Flagged in place on the event models held by the day views.
            updatedCalendarEventModels.ForEach(c => c.IsDeleted = true);

            // Only the first pending leave found among the chosen days is passed as the one to
            // edit.
            var page = new LeaveDetailRequestPage(existingPendingLeave, selected.First().CalendarDate.Date, selected.Last().CalendarDate.Date.AddDays(1),
                                                  newLeaves, updateLeaves, updatedCalendarEventModels);
            calendarView.SelectedDates.Clear();
            await Navigation.PushModalAsync(new NavigationPage(page));
        }

        /// <summary>
        /// Public and run on the main thread, so callers can use it from any thread.
        /// </summary>
        public void ShowNotif(NotificationType type, string message, int span)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ShowNotification(relativeLayout, type, message, span);
            });
        }

        #region ICalendarView
        /// <summary>
        /// A month change fetches that month and redraws its days.
        /// </summary>
        public void ICalendarViewMonthChanged(DateTime calendarStartDate)
        {
            LoadAvailability();
        }

        /// <summary>
        /// Nothing happens on selection; the buttons read SelectedDates when pressed.
        /// </summary>
        public void ICalendarViewSelectedDateChanged(CalendarDateView calendarDateView)
        {
        }
        #endregion
    }
}
