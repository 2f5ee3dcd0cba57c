/*
 * Shows one start–end time range of a partial-unavailability list as two tappable labels, each
 * backed by a 1×1 time picker. When CachedData reports availability editing as enabled, tapping a
 * label loads its time into the matching picker, enables it and focuses it. Each picker's
 * PropertyChanged handler lets its first event pass unused. After that, a Time change keeps start
 * no later than end, reports the range to the owning PartiallyUnavailablePage by row position, and
 * restyles both labels blue italic. The handlers cast the page to PartiallyUnavailablePage, so the
 * cell must be given that page type.
 */
using System;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;
using GalbeRio.Views.Employee;
using Xamarin.Forms;

namespace GalbeRio.CustomControls.ViewCell
{
    public class PartiallyUnavailableViewCell : Xamarin.Forms.ViewCell
    {
        StackLayout mainStackLayout;
        StackLayout layout;
        CustomTimePickerControl startTimePicker;
        CustomTimePickerControl endTimePicker;
        Label startTimeLbl;
        Label endTimeLbl;
        /// <summary>
        /// These hold the current range. Edits replace only the time of day, and the date part kept
        /// from the constructor does not change.
        /// </summary>
        DateTime startDateTime;
        DateTime endDateTime;
        /// <summary>
        /// The row index passed back to the page in UpdateTime.
        /// </summary>
        int pos;
        Page page;
        /// <summary>
        /// Each flag is false until the first PropertyChanged event from its picker. That first
        /// event only sets the flag, so only later Time changes are treated as edits.
        /// </summary>
        bool isInitialLoadEndTime;
        bool isInitialLoadStartTime;
        /// <summary>
        /// When true, the labels start in the default style. Otherwise they start blue italic, the
        /// same style the handlers apply after an edit.
        /// </summary>
        bool isInitialData;

        public PartiallyUnavailableViewCell(Page _page, int position, DateTime startTime, DateTime endTime, bool _isInitialData)
        {
            isInitialData = _isInitialData;
            page = _page;
            pos = position;
            startDateTime = startTime;
            endDateTime = endTime;

            layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 0),
            };

            // The pickers must exist before the handlers are attached and before they are placed
            // in the picker row below.
            InitializeTimePicker();

            startTimeLbl = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Text = Utils.GetTimeDisplayText(startDateTime),
                TextColor = isInitialData ? Xamarin.Forms.Color.Default : Xamarin.Forms.Color.Blue,
                FontAttributes = isInitialData ? FontAttributes.None : FontAttributes.Italic
            };

            layout.Children.Add(startTimeLbl);
            var tapStartTime = new TapGestureRecognizer();
            tapStartTime.Tapped += (sender, e) => 
            { 
                // When availability editing is off, the tap does nothing.
                if (CachedData.Instance.IsAvailabilityEnabled())
                {
                    // Loads the shown start time into the picker, so it opens on the current
                    // value.
                    startTimePicker.Time = new TimeSpan(startDateTime.Hour, startDateTime.Minute, startDateTime.Second);
                    startTimePicker.Time = new TimeSpan(startDateTime.Hour, startDateTime.Minute, startDateTime.Second);
                    startTimePicker.IsEnabled = true;
                    startTimePicker.Focus();
                }
            };

            // Attached only after the initializer in InitializeTimePicker has run, so those
            // initial property sets never reach the handler.
            startTimePicker.PropertyChanged += StartTimeChanged;

            startTimeLbl.GestureRecognizers.Add(tapStartTime);

            endTimeLbl = new Label
            {
                Text = Utils.GetTimeDisplayText(endDateTime),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = isInitialData ? Xamarin.Forms.Color.Default :  Xamarin.Forms.Color.Blue,
                FontAttributes = isInitialData ? FontAttributes.None : FontAttributes.Italic,
            };

            var tapEndTime = new TapGestureRecognizer();
            tapEndTime.Tapped += (sender, e) => 
            { 
                if (CachedData.Instance.IsAvailabilityEnabled())
                {
                    endTimePicker.Time = new TimeSpan(endDateTime.Hour, endDateTime.Minute, endDateTime.Second);
                    endTimePicker.IsEnabled = true;
                    endTimePicker.Focus();
                }
            };

            endTimePicker.PropertyChanged += EndTimeChanged;

            endTimeLbl.GestureRecognizers.Add(tapEndTime);

            layout.Children.Add(endTimeLbl);

            mainStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };

            mainStackLayout.Children.Add(layout);

            // The host row for the pickers is 1 unit high and hidden on iOS, so the labels are
            // what the user sees.
            var stackLayout = new StackLayout
            {
                HeightRequest = 1,
                IsVisible = Device.RuntimePlatform != Device.iOS,
                Orientation = StackOrientation.Horizontal,
            };

            stackLayout.Children.Add(startTimePicker);
            stackLayout.Children.Add(endTimePicker);
            mainStackLayout.Children.Add(stackLayout);

            View = mainStackLayout;
        }

        /// <summary>
        /// Runs for every property change on the start picker. The first event of any kind only
        /// arms isInitialLoadStartTime, and later events for other properties fall through to the
        /// else branch, which sets the flag again.
        /// </summary>
        void StartTimeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Xamarin.Forms.TimePicker.TimeProperty.PropertyName && isInitialLoadStartTime)
            {
                // Rebuilds the start time from its original date plus the picker's hours, minutes
                // and seconds.
                startDateTime = new DateTime(startDateTime.Year, startDateTime.Month, startDateTime.Day, startTimePicker.Time.Hours, startTimePicker.Time.Minutes, startTimePicker.Time.Seconds);
                // Rebuilding the end time from its own parts drops any milliseconds, so the
                // comparison below works on whole seconds.
                endDateTime = new DateTime(endDateTime.Year, endDateTime.Month, endDateTime.Day, endDateTime.Hour, endDateTime.Minute, endDateTime.Second);
                // For example, with a range of 09:00–12:00 and a new start of 13:30, the end is
                // pulled forward too, giving 13:30–13:30.
                if (startDateTime > endDateTime)
                {
                    endDateTime = startDateTime;
                }

                (page as PartiallyUnavailablePage).UpdateTime(pos, startDateTime, endDateTime);
                // Both labels are refreshed because the end time may have moved with the start.
                startTimeLbl.Text = Utils.GetTimeDisplayText(startDateTime);
                startTimeLbl.TextColor = Xamarin.Forms.Color.Blue;
                startTimeLbl.FontAttributes = FontAttributes.Italic;

                endTimeLbl.Text = Utils.GetTimeDisplayText(endDateTime);
                endTimeLbl.TextColor = Xamarin.Forms.Color.Blue;
                endTimeLbl.FontAttributes = FontAttributes.Italic;
            }
            else
            {
                isInitialLoadStartTime = true;
            }
        }

        void EndTimeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Mirrors StartTimeChanged for the end picker, with its own first-event flag.
            if (e.PropertyName == Xamarin.Forms.TimePicker.TimeProperty.PropertyName && isInitialLoadEndTime)
            {
                endDateTime = new DateTime(endDateTime.Year, endDateTime.Month, endDateTime.Day, endTimePicker.Time.Hours, endTimePicker.Time.Minutes, endTimePicker.Time.Seconds);
                startDateTime = new DateTime(startDateTime.Year, startDateTime.Month, startDateTime.Day, startDateTime.Hour, startDateTime.Minute, startDateTime.Second);
                // For example, with a range of 09:00–12:00 and a new end of 08:15, the start is
                // pulled back too, giving 08:15–08:15.
                if (endDateTime < startDateTime)
                {
                    startDateTime = endDateTime;
                }

                (page as PartiallyUnavailablePage).UpdateTime(pos, startDateTime, endDateTime);
                startTimeLbl.Text = Utils.GetTimeDisplayText(startDateTime);
                startTimeLbl.TextColor = Xamarin.Forms.Color.Blue;
                startTimeLbl.FontAttributes = FontAttributes.Italic;

                endTimeLbl.Text = Utils.GetTimeDisplayText(endDateTime);
                endTimeLbl.TextColor = Xamarin.Forms.Color.Blue;
                endTimeLbl.FontAttributes = FontAttributes.Italic;
            }
            else
            {
                isInitialLoadEndTime = true;
            }
        }

        /// <summary>
        /// Both pickers are 1×1 and enabled from the start. They only host the time selection that
        /// the label taps open.
        /// </summary>
        void InitializeTimePicker()
        {
            startTimePicker = new CustomTimePickerControl()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = true,
                IsEnabled = true,
                HeightRequest = 1,
                WidthRequest = 1,
            };

            endTimePicker = new CustomTimePickerControl()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = true,
                IsEnabled = true,
                HeightRequest = 1,
                WidthRequest = 1,
            };
        }
    }
}
