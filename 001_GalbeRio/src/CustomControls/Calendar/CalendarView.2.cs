using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using GalbeRio.CustomControls.Constants;
using GalbeRio.Helpers;
using GalbeRio.Resources;
using GalbeRio.ViewModel;
namespace GalbeRio.CustomControls.Calendar
{
    /// <summary>
    /// Each calendar day maps to one state; requested and approved variants let a day show pending
    /// versus confirmed absence.
    /// </summary>
    public enum CalendarDateViewEvent {
        None,
        Available,
        RequestedUnavailable,
        RequestedPartlyUnavailable,
        RequestedLeave,
        ApprovedUnavailable,
        ApprovedPartlyUnavailable,
        ApprovedLeave
    }

    internal enum HeaderNavigation
    {
        Next,
        Previous
    }

    /// <summary>
    /// Callback contract for the calendar's host, raised when the visible month or the selected day
    /// changes.
    /// </summary>
    public interface ICalendarView
    {
        void ICalendarViewMonthChanged(DateTime calendarStartDate);
        void ICalendarViewSelectedDateChanged(CalendarDateView calendarDateView);
    }
}
