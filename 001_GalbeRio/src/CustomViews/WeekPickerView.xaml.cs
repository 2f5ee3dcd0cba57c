using System;
using Xamarin.Forms;
using GalbeRio.Common;

namespace GalbeRio.CustomViews
{
    /// <summary>
    /// Shows the week of the selected date and moves it a week back or on, or to a picked date.
    /// Every change raises DateSelected with the date and its week's bounds.
    /// </summary>
    public partial class WeekPickerView : ContentView
    {
        public event EventHandler<WeekPickerViewCallBackResult> DateSelected;

        /// <summary>
        /// Handed to the date picker, which keeps its date (and so the buttons) from going below it.
        /// </summary>
        public static readonly BindableProperty MinimumDateProperty = BindableProperty.Create(
            propertyName: "MinimumDate",
            returnType: typeof(DateTime),
            declaringType: typeof(WeekPickerView),
            defaultValue: new DateTime(1900, 1, 1),
            propertyChanged: (bindable, oldValue, newValue) => ((WeekPickerView)bindable).WeekDatePicker.MinimumDate = (DateTime)newValue);

        public DateTime MinimumDate
        {
            get => (DateTime)GetValue(MinimumDateProperty);
            set => SetValue(MinimumDateProperty, value);
        }

        public WeekPickerView()
        {
            InitializeComponent();
            ShowWeek(WeekDatePicker.Date);
        }

        void PreviousClicked(object sender, EventArgs e) => WeekDatePicker.Date = WeekDatePicker.Date.AddDays(-7);

        void NextClicked(object sender, EventArgs e) => WeekDatePicker.Date = WeekDatePicker.Date.AddDays(7);

        /// <summary>
        /// The date picker raises this for the buttons as well as for a picked date.
        /// </summary>
        void WeekDatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            ShowWeek(e.NewDate);
            DateSelected?.Invoke(this, new WeekPickerViewCallBackResult(e.NewDate, e.NewDate.GetStartDayOfTheWeek(), e.NewDate.GetEndDayOfTheWeek()));
        }

        void ShowWeek(DateTime date)
        {
            WeekLabel.Text = $"{date.GetStartDayOfTheWeek():MMM dd} - {date.GetEndDayOfTheWeek():MMM dd}";
        }
    }
}
