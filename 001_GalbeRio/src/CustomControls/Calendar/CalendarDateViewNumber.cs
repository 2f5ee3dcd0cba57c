/*
 * Paints a calendar day-number button for a selection state and a day status. On iOS the button
 * colors itself directly. On other platforms it does no painting and passes the same two values to
 * CalendarDateViewDelegate, so the owner must supply that handler for the cell to change there.
 * CalendarDateView calls SetCalendarDateViewSelected each time it refreshes its status.
 */
using System;
using GalbeRio.Helpers;
using Xamarin.Forms;

namespace GalbeRio.CustomControls.Calendar
{
    public class CalendarDateViewNumber : CustomButton
    {
        public bool isSelected = false;

        public CalendarDateViewNumber(CalendarDateViewEvent calendarDateViewEvent = CalendarDateViewEvent.None)
        {
            // The button is disabled only on iOS; on every other platform it stays enabled.
            this.IsEnabled = (Device.RuntimePlatform == "iOS") ? false : true;
            this.BorderWidth = 2;
            this.BorderColor = Color.White;
            this.CalendarDateViewEvent = calendarDateViewEvent;
        }

        public CalendarDateViewEvent CalendarDateViewEvent { get; set; }
        public Action<bool, CalendarDateViewEvent> CalendarDateViewDelegate { get; set; }
        public void SetCalendarDateViewSelected(bool isSelected, CalendarDateViewEvent e)
        {
            // On iOS, selection wins over status: a selected day gets the fixed highlight color
            // for border and background with black text, and the method returns before the status
            // is looked at.
            if (Device.RuntimePlatform == "iOS")
            {
                if (isSelected)
                {
                    this.BackgroundColor = Color.FromHex("#C3B7AC");
                    this.BorderColor = Color.FromHex("#C3B7AC");
                    this.TextColor = Color.Black;
                    return;
                }
                // Each unselected status starts from all-white and overrides only the colors it
                // needs.
                var borderColor = Color.White;
                var backgroundColor = Color.White;
                var textColor = Color.White;
                // Requested states draw only a colored border on white with black text. Approved
                // states fill border and background with the same color and keep white text; for
                // example, ApprovedLeave gives LeaveDateBorderColor for both with white text.
                // Available gives black text on white. None matches no case, so border, background
                // and text all stay white.
                switch(e)
                {
                    case CalendarDateViewEvent.RequestedUnavailable:
                        borderColor = App.UnavailableDateBorderColor;
                        textColor = Color.Black;
                        break;
                    case CalendarDateViewEvent.ApprovedUnavailable:
                        borderColor = App.UnavailableDateBorderColor;
                        backgroundColor = App.UnavailableDateBorderColor;
                        break;
                    case CalendarDateViewEvent.RequestedPartlyUnavailable:
                        borderColor = App.PartiallyUnavailableDateBorderColor;
                        textColor = Color.Black;
                        break;
                    case CalendarDateViewEvent.ApprovedPartlyUnavailable:
                        borderColor = App.PartiallyUnavailableDateBorderColor;
                        backgroundColor = App.PartiallyUnavailableDateBorderColor;
                        break;
                    case CalendarDateViewEvent.RequestedLeave:
                        borderColor = App.LeaveDateBorderColor;
                        textColor = Color.Black;
                        break;
                    case CalendarDateViewEvent.ApprovedLeave:
                        borderColor = App.LeaveDateBorderColor;
                        backgroundColor = App.LeaveDateBorderColor;
                        break;
                    case CalendarDateViewEvent.Available:
                        borderColor = Color.White;
                        textColor = Color.Black;
                        break;
                }       
                // The unselected colors are posted to the main thread, rather than set inline as
                // on the selected path.
                Device.BeginInvokeOnMainThread(()=>
                {
                    this.BorderColor = borderColor;
                    this.BackgroundColor = backgroundColor;
                    this.TextColor = textColor;
                });
            }
            else
            {
                // No colors change here off iOS; if no handler is set, the call does nothing.
                CalendarDateViewDelegate?.Invoke(isSelected,e);
            }

        }
    }
}
