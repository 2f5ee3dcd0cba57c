/*
 * Builds a one-column list of choices from the leave details: the managers when the origin is
 * MANAGERS_ORIGIN, the leave types for any other origin. Each entry becomes a
 * LeaveRequestDetailOption that carries the origin, so one ItemSelectedEventHandler subscriber can
 * tell which field to set. A tap clears the highlight, reports the option and pops the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.CustomViews;

namespace GalbeRio.Views.Employee.Availability.LeaveRequest
{
    /// <summary>
    /// Lists the managers or the leave types of the leave details, by origin; tapping one raises
    /// ItemSelectedEventHandler and goes back.
    /// </summary>
    public class LeaveRequestDetailListPage : BaseContentPage
    {
        public EventHandler<LeaveRequestDetailOption> ItemSelectedEventHandler;

        public LeaveRequestDetailListPage(LeaveDetail leaveDetail, string origin)
        {
            List<LeaveRequestDetailOption> options;
            if (origin == LeaveDetailRequestViewModel.MANAGERS_ORIGIN)
            {
                Title = "Select Manager";
                // A null details object or a null list gives an empty list instead of an
                // exception.
                options = (leaveDetail?.AdminAndManager ?? new List<EmployeeDto>())
                    .Select(m => new LeaveRequestDetailOption { Origin = origin, Id = m.ID, Name = m.Name }).ToList();
            }
            else
            {
                Title = "Select Leave Type";
                options = (leaveDetail?.TimeSheetEntries ?? new List<TimesheetEntryType>())
                    .Select(t => new LeaveRequestDetailOption { Origin = origin, Id = t.Id, Name = t.Name ?? t.DisplayDescription }).ToList();
            }

            var listView = new ListView
            {
                ItemsSource = options,
                ItemTemplate = new DataTemplate(() =>
                {
                    var cell = new TextCell();
                    cell.SetBinding(TextCell.TextProperty, "Name");
                    return cell;
                })
            };
            listView.ItemTapped += async (sender, e) =>
            {
                // Clearing the selection removes the highlight and lets the same row be tapped
                // again.
                listView.SelectedItem = null;
                ItemSelectedEventHandler?.Invoke(this, e.Item as LeaveRequestDetailOption);
                // The handler runs before the pop, so the form is updated by the time it shows
                // again.
                await Navigation.PopAsync();
            };

            Content = listView;
        }
    }
}
