/*
 * Draws a one-month calendar with three parts: a header with Previous and Next buttons around the
 * month name, a row of weekday initials starting at a chosen weekday, and a grid of day cells. The
 * grid is padded with empty cells so the first date falls under its weekday column. Setting
 * CalendarStartDate rebuilds the list of that month's dates, and setDateGridContent turns that
 * list into fresh CalendarDateView cells and tap handlers. Taps toggle dates in SelectedDates and
 * repaint the cell, while month changes clear the selection; both are reported to an optional
 * ICalendarView listener. Cell sizes come from the main page width divided by seven, read once
 * when the control is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalbeRio.Helpers;
using Xamarin.Forms;

namespace GalbeRio.CustomControls.Calendar
{
    /// <summary>
    /// Display status of a day cell. CalendarDateView's status getter never returns None; None
    /// serves as the starting value of new day-number buttons.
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
    /// Callbacks for the owner. The month callback fires after Previous or Next and carries the new
    /// start date. The selection callback fires after a tap on a non-empty cell.
    /// </summary>
    public interface ICalendarView
    {
        void ICalendarViewMonthChanged(DateTime calendarStartDate);
        void ICalendarViewSelectedDateChanged(CalendarDateView calendarDateView);
    }

    /// <summary>
    /// Overlay used on Android only. It is placed in the same grid position as a date cell and
    /// remembers that cell, so the tap handler can tell from the sender which day was tapped.
    /// </summary>
    public class AndroidTapGestureRecognizerCalendarView : ContentView
    {
        public CalendarDateView CalendarDateView { get; set; }
    }

    public class CalendarView : ContentView
    {
        private int weekDayCount = 7;
        /// <summary>
        /// Every day of the current month in order, day 1 first; rebuilt by the CalendarStartDate
        /// setter.
        /// </summary>
        private List<DateTime> calendarDates { get; set; }
        /// <summary>
        /// Weekday of each header column, with index 0 being StartOfTheWeek. setDateGridContent
        /// looks up the first date's weekday here to count the leading blanks.
        /// </summary>
        private List<DayOfWeek> weekDayPattern { get; set; }
        private DayOfWeek startOfTheWeek;
        /// <summary>
        /// Changing this after construction does not reorder the header or weekDayPattern, because
        /// both are built only once.
        /// </summary>
        public DayOfWeek StartOfTheWeek
        {
            get { return startOfTheWeek; }
            set { startOfTheWeek = value; }
        }
        private DateTime calendarStartDate;
        public DateTime CalendarStartDate
        {
            get { return calendarStartDate; }
            // Only the year and month of the value are used: a month of 30 days yields 30 midnight
            // dates from day 1 to day 30, whatever day was passed. The grid is not rebuilt here,
            // so callers run setDateGridContent afterwards.
            set
            {
                calendarStartDate = value;                             
                var year = calendarStartDate.Year;
                var month = calendarStartDate.Month;
                this.calendarDates = Enumerable
                    .Range(1, DateTime.DaysInMonth(year, month))
                    .Select(day => new DateTime(year, month, day))
                    .ToList();
                UpdateMonthNameLabel();
            }
        }
        private Label monthNameLabel;
        private CustomButton nextButton;
        private CustomButton previousButton;
        private Grid dateGridView;
        /// <summary>
        /// Dates the user has toggled on; cleared whenever the month changes.
        /// </summary>
        public List<DateTime> SelectedDates { get; set; }
        /// <summary>
        /// Every grid cell in row-major order, padding included, so an entry's index is row × 7 +
        /// column. The list is replaced on each rebuild.
        /// </summary>
        public List<CalendarDateView> CalendarDateViews { get; set; }
        private Color dateButtonSelectedBackgroundColor = Color.Red;
        /// <summary>
        /// Replaced in the constructor by a seventh of the page width and used as the height of
        /// every date row.
        /// </summary>
        private int dateViewSize = 41;
        /// <summary>
        /// Optional listener; every callback is guarded by a null check.
        /// </summary>
        private ICalendarView calendarViewDelegate;

        public CalendarView(DayOfWeek dayOfWeek, DateTime calendarStartDate, ICalendarView calendarViewDelegate)
        {
            // Cells are sized from the main page width. A 375-wide page gives 53.57, which is
            // rounded to 54 for row height, while columns keep the unrounded seventh.
            var width = Application.Current.MainPage.Width;
            width = width / weekDayCount;
            dateViewSize = System.Convert.ToInt32(width);
            // The order of these steps matters. StartOfTheWeek and CalendarStartDate must be set
            // before the day header builds weekDayPattern and before setDateGridContent reads
            // calendarDates. dateGridView and CalendarDateViews must also exist before that first
            // fill.
            StartOfTheWeek = dayOfWeek;
            CalendarStartDate = calendarStartDate;
            SelectedDates = new List<DateTime>();
            CalendarDateViews = new List<CalendarDateView>();
            this.calendarViewDelegate = calendarViewDelegate;
            var mainStackLayout = InitializeMainStackLayout();
            dateGridView = InitializeDateGridView();
            mainStackLayout.Children.Add(InitializeHeaderStackLayout());
            mainStackLayout.Children.Add(InitializeDayGridView());
            mainStackLayout.Children.Add(dateGridView);
            setDateGridContent();
            Content = mainStackLayout;
        }

        private StackLayout InitializeMainStackLayout()
        {
            return new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 2
            };
        }

        private StackLayout InitializeHeaderStackLayout()
        {
            var hstack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(8, 4, 0, 8)
            };
            monthNameLabel = InitializeMonthNameLabel();
            // The label did not exist yet when the constructor set CalendarStartDate, so its text
            // is filled in here.
            UpdateMonthNameLabel();
            nextButton = InitializeNavigationButton(HeaderNavigation.Next);
            previousButton = InitializeNavigationButton(HeaderNavigation.Previous);
            nextButton.Clicked += NextButton_Clicked;
            previousButton.Clicked += PreviousButton_Clicked;
            hstack.Children.Add(previousButton);
            hstack.Children.Add(monthNameLabel);
            hstack.Children.Add(nextButton);
            return hstack;
        }

        private void UpdateMonthNameLabel()
        {
            // Null while the constructor sets the first month, because the header is not built
            // yet.
            if (monthNameLabel == null)
            {
                return;
            }
            // Month abbreviation and year in upper case, using the current culture's month names.
            monthNameLabel.Text = calendarStartDate.ToString("MMM yyyy").ToUpper();
        }

        private Label InitializeMonthNameLabel()
        {
            return new Label
            {
                FontSize = (Utils.GetFontSize() + 5),
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
        }
        
        private CustomButton InitializeNavigationButton(HeaderNavigation headerNavigationType)
        {
            return new CustomButton
            {
                Text = (headerNavigationType == HeaderNavigation.Next) ? "Next" : "Previous",
                FontSize = Utils.GetFontSize(),
                TextColor = Color.Black,
                HorizontalOptions = (headerNavigationType == HeaderNavigation.Next) ? LayoutOptions.End : LayoutOptions.Start,
                WidthRequest = 100
            };
        }
        
        private Grid InitializeDayGridView()
        {
            var grid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.Center
            };
            var width = Application.Current.MainPage.Width;
            width = width / weekDayCount;
            var days = new List<string>();
            weekDayPattern = new List<DayOfWeek>();
            var _dayOfWeek = StartOfTheWeek;
            // Walks seven weekdays from StartOfTheWeek, wrapping past Saturday (6) back to Sunday
            // (0). Example: a Monday start gives Monday through Saturday, then 7 wraps to Sunday,
            // so weekDayPattern ends with Sunday in column 6.
            while (days.Count != weekDayCount)
            {
                if ((int)_dayOfWeek == weekDayCount)
                {
                    _dayOfWeek = 0;
                }
                weekDayPattern.Add(_dayOfWeek);
                days.Add(GetDayKey((int)_dayOfWeek));
                _dayOfWeek++;
            }

            foreach (var day in days)
            {
                var columnDefinition = new ColumnDefinition
                {
                    Width = width
                };
                grid.ColumnDefinitions.Add(columnDefinition);
            }
            var thRowDefinition = new RowDefinition
            {
                Height = 40
            };
            grid.RowDefinitions.Add(thRowDefinition);
            foreach (var day in days)
            {
                var stackLayout = InitializeDayView(day);
                Grid.SetRow(stackLayout, 0);
                // The seven keys are distinct, so IndexOf gives each one its own column.
                Grid.SetColumn(stackLayout, days.IndexOf(day));
                grid.Children.Add(stackLayout);
            }
            return grid;
        }

        private StackLayout InitializeDayView(string weekDay)
        {
            var line = new BoxView
            {
                BackgroundColor = Color.LightGray,
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.End
            };
            // The full key is shortened to one letter, so Sunday and Saturday both show S, and
            // Tuesday and Thursday both show T.
            var label = InitializeDayOfWeekLabel(GetDayNameLabel(weekDay));
            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            stackLayout.Children.Add(label);
            stackLayout.Children.Add(line);
            return stackLayout;
        }

        private Grid InitializeDateGridView()
        {
            var grid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0)
            };
            var width = Application.Current.MainPage.Width;
            width = width / weekDayCount;
            // The loop runs for i from 0 through 7, adding eight columns of a seventh of the page
            // width; day cells use only columns 0 to 6.
            for (var i = 0; i <= weekDayCount; i++)
            {
                var columnDefinition = new ColumnDefinition
                {
                    Width = width
                };
                grid.ColumnDefinitions.Add(columnDefinition);
            }
            // Starts with six rows; setDateGridContent then trims or extends them to fit the weeks
            // the month needs.
            for (var i = 0; i <= 5; i++)
            {
                var rowDefinition = new RowDefinition
                {
                    Height = (double)this.dateViewSize
                };
                grid.RowDefinitions.Add(rowDefinition);
            }
            return grid;
        }
                
        /// <summary>
        /// Rebuilds every cell as new CalendarDateView objects. Models and colors set on earlier
        /// entries of CalendarDateViews are not carried over, while SelectedDates is left as it
        /// was.
        /// </summary>
        public void ReloadDateGrid()
        {
            setDateGridContent();
        }

        private void setDateGridContent()
        {
            CalendarDateViews.Clear();
            dateGridView.Children.Clear();
            var x = 0;
            var y = 0;
            var firstDate = calendarDates.FirstOrDefault();
            // The first date's column index equals its count of leading blanks. Example: with a
            // Sunday start, a month beginning on a Wednesday sits at index 3, so three nulls are
            // inserted in front.
            var rowIndex = weekDayPattern.IndexOf(firstDate.DayOfWeek);
            var datesList = calendarDates.Cast<DateTime?>().ToList();
            for (var i = 0; i < rowIndex; i++)
            {
                datesList.Insert(0, null);
            }
            // Pads the end to a whole number of weeks. For example, 30 dates plus 3 blanks is 33,
            // and 33 % 7 is 5, so 2 blanks are added for 35 cells. An exact multiple gives 7,
            // which is reset to 0.
            var totalCount = this.weekDayCount - (datesList.Count % this.weekDayCount);
            totalCount = (totalCount == this.weekDayCount) ? 0 : totalCount;
            for (var i = 0; i < totalCount; i++)
            {
                datesList.Insert(datesList.Count, null);
            }           
            // Each call removes the last row, then re-adds rows while the cell count exceeds the
            // remaining rows, so the grid holds enough rows for every week of the month.
            var row = dateGridView.RowDefinitions.LastOrDefault();
            dateGridView.RowDefinitions.Remove(row);
            // The row count can fall by at most one per call: with six rows and 28 cells needed,
            // the grid ends at five rows, one of them left empty.
            while (datesList.Count() > (this.weekDayCount * dateGridView.RowDefinitions.Count))
            {
                var rowDefinition = new RowDefinition
                {
                    Height = (double)this.dateViewSize
                };                
                dateGridView.RowDefinitions.Add(rowDefinition);
            }
            // x counts rows and y counts columns. Cells are laid out left to right, wrapping to
            // the next row after column 6.
            foreach (var date in datesList)
            {
                Image line = new Image() {
                    BackgroundColor = Color.LightGray,
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.End
                };
                var dateView = this.InitializeDateView(date);
                Grid.SetRow(dateView, x);
                Grid.SetColumn(dateView, y);
                dateGridView.Children.Add(dateView);
                // On Android an overlay goes into the same cell after the date view, padding cells
                // included, and routes taps to DateView_Clicked with itself as the sender.
                if (Device.RuntimePlatform == "Android")
                {
                    AndroidTapGestureRecognizerCalendarView tapGestureRecognizer = new AndroidTapGestureRecognizerCalendarView();
                    tapGestureRecognizer.CalendarDateView = dateView;
                    TapGestureRecognizer y_tapGestureRecognizer = new TapGestureRecognizer();
                    y_tapGestureRecognizer.NumberOfTapsRequired = 1;
                    y_tapGestureRecognizer.Tapped += DateView_Clicked;
                    tapGestureRecognizer.GestureRecognizers.Add(y_tapGestureRecognizer);
                    Grid.SetRow(tapGestureRecognizer, x);
                    Grid.SetColumn(tapGestureRecognizer, y);
                    dateGridView.Children.Add(tapGestureRecognizer);
                }                
                if (y == (this.weekDayCount - 1))
                {
                    y = 0;
                    x++;
                }
                else
                {
                    y++;
                }
                this.CalendarDateViews.Add(dateView);
            }
            dateGridView.ForceLayout();
        }

        private CalendarDateView InitializeDateView(DateTime? date)
        {
            var calendarDateView = new CalendarDateView(date);
            // Only real dates get a tap recognizer here; padding cells are ignored by
            // DateView_Clicked in any case.
            if (date != null)
            {
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.NumberOfTapsRequired = 1;
                tapGestureRecognizer.Tapped += DateView_Clicked;
                calendarDateView.GestureRecognizers.Add(tapGestureRecognizer);
            }
            return calendarDateView;
        }

        private Label InitializeDayOfWeekLabel(string text)
        {
            return new Label
            {
                Text = text,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Utils.GetFontSize() - 2,
                FontAttributes = FontAttributes.Bold
            };
        }
        
        private string GetDayNameLabel(string dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case "sunday":
                case "saturday":
                    return "S";
                case "monday":
                    return "M";
                case "tuesday":
                case "thursday":
                    return "T";
                case "wednesday":
                    return "W";
                case "friday":
                    return "F";
                default:
                    return "";
            }
        }

        private string GetDayKey(int dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case 0:
                    return "sunday";
                case 1:
                    return "monday";
                case 2:
                    return "tuesday";
                case 3:
                    return "wednesday";
                case 4:
                    return "thursday";
                case 5:
                    return "friday";
                case 6:
                    return "saturday";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Clears the selection, moves one month back, refills the grid, then reports the new start
        /// date. The setter must run before setDateGridContent, which reads the calendarDates the
        /// setter rebuilds.
        /// </summary>
        private void PreviousButton_Clicked(object sender, EventArgs e)
        {
            SelectedDates.Clear();            
            CalendarStartDate = CalendarStartDate.AddMonths(-1);
            setDateGridContent();
            if (calendarViewDelegate != null)
            {
                calendarViewDelegate.ICalendarViewMonthChanged(calendarStartDate);
            }
        }

        /// <summary>
        /// Runs the same sequence as PreviousButton_Clicked, one month forward; AddMonths also
        /// crosses year ends, so December moves to January of the next year.
        /// </summary>
        private void NextButton_Clicked(object sender, EventArgs e)
        {
            SelectedDates.Clear();            
            CalendarStartDate = CalendarStartDate.AddMonths(1);
            setDateGridContent();
            if (calendarViewDelegate != null)
            {
                calendarViewDelegate.ICalendarViewMonthChanged(calendarStartDate);
            }
        }

        /// <summary>
        /// Finds the tapped cell from the sender's type, which depends on the platform, and ignores
        /// padding cells. It then toggles the date: a first tap adds it to SelectedDates and a
        /// second tap removes it. The cell is repainted with its new selected state and current
        /// status before the listener is told.
        /// </summary>
        private void DateView_Clicked(object sender, EventArgs e)
        {
            CalendarDateView calendarDateView;

            if (Device.RuntimePlatform == "Android")
            {
                calendarDateView = ((AndroidTapGestureRecognizerCalendarView)sender).CalendarDateView;
            }
            else
            {
                calendarDateView = (CalendarDateView)sender;
            }
            if (calendarDateView.isEmptyDateView)
            {
                return;
            }
            // Cell dates are the midnight values built by the CalendarStartDate setter, so
            // Contains matches the same day exactly.
            if (SelectedDates.Contains(calendarDateView.CalendarDate))
            {
                SelectedDates.Remove(calendarDateView.CalendarDate);
            }
            else
            {
                SelectedDates.Add(calendarDateView.CalendarDate);
            }
            calendarDateView.SetCalendarDateViewStatus(SelectedDates.Contains(calendarDateView.CalendarDate));
            if (calendarViewDelegate != null)
            {
                calendarViewDelegate.ICalendarViewSelectedDateChanged(calendarDateView);
            }
        }
    }
}
