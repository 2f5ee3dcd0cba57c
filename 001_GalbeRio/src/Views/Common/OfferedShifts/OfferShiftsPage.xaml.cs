/*
 * Shows the offered shifts for a chosen week and lets the employee accept or reject them. The
 * constructor makes one view model, binds it, starts the first load and subscribes to its success
 * and error events, which show notifications. Week-picker changes write the new date range into
 * the view model and reload. Accept and reject hand a grouping to the view model's commands.
 * Notifications are banners laid over the page that fade in, stay, fade out and are removed.
 * OfferedShiftsGrouping holds one row's shift details and builds its time-range text.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Common.Models;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using System;
using System.Threading.Tasks;

namespace GalbeRio.Views.Common.OfferedShifts
{
    public partial class OfferedShiftsPage : BaseContentPage
    {
        private readonly OfferedShiftsPageViewModel _viewModel;
        public OfferedShiftsPage()
        {
            InitializeComponent();
            // The same instance serves as the XAML binding source and as the target of the
            // code-behind calls, so both work on one shared state.
            BindingContext = _viewModel = new OfferedShiftsPageViewModel();

            if (_viewModel.RequestEmployeeShiftsCommand.CanExecute(null))
            {
                _viewModel.RequestEmployeeShiftsCommand.Execute(null);
            }

            _viewModel.ShowHireFirstRespondentSuccess += ShowHireFirstRespondentSuccess;
            _viewModel.ShowErrorMessage += ShowErrorMessage;
        }

        /// <summary>
        /// Unlike the refresh button and the constructor, this reload skips the CanExecute check
        /// and always calls Execute.
        /// </summary>
        private void ReloadEmployeeOfferedShifts()
        {
            _viewModel.RequestEmployeeShiftsCommand.Execute(null);
        }

        private void ShowHireFirstRespondentSuccess(object sender, EventArgs e)
        {
            ShowNotification(NotificationType.Success, $"You have been hired for this shift, check your schedule for more details.", 2);
        }

        private void ShowErrorMessage(object sender, string e)
        {
            ShowNotification(NotificationType.Error, e, 2);
        }

        public void AcceptOfferedShifts(object sender, OfferedShiftsGrouping offeredShiftsGrouping)
        {
            // CanExecute is asked with null rather than the grouping, so any check that depends on
            // the parameter sees null.
            if (_viewModel.AcceptOfferedShiftCommand.CanExecute(null))
            {
                _viewModel.AcceptOfferedShiftCommand.Execute(offeredShiftsGrouping);
            }
        }

        public void RejectOfferedShifts(object sender, OfferedShiftsGrouping offeredShiftsGrouping)
        {
            if (_viewModel.RejectOfferedShiftCommand.CanExecute(null))
            {
                _viewModel.RejectOfferedShiftCommand.Execute(offeredShiftsGrouping);
            }
        }

        /// <summary>
        /// Setting SelectedItem to null raises ItemSelected again with a null item. The early
        /// return stops that second call, and clearing it keeps rows from staying highlighted.
        /// </summary>
        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;

            ((ListView)sender).SelectedItem = null;
        }

        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            ((ListView)sender).SelectedItem = null;
        }

        void RefreshButtonHandle_Clicked(object sender, System.EventArgs e)
        {
            if (_viewModel.RequestEmployeeShiftsCommand.CanExecute(null))
            {
                _viewModel.RequestEmployeeShiftsCommand.Execute(null);
            }
        }

        /// <summary>
        /// timeOut is in seconds and split into quarters. For 2 seconds it becomes 2000 ms and span
        /// is 500, so the banner fades in for 500 ms, holds for 1500 ms and fades out for 500 ms.
        /// </summary>
        public async void ShowNotification(NotificationType notificationType, string message, int timeOut)
        {
            StackLayout notificationLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0,
                Padding = 10
            };
            // An enum value with no case here leaves the banner's background at its default.
            switch (notificationType)
            {
                case NotificationType.Success:
                    notificationLayout.BackgroundColor = App.ToastSuccess;
                    break;
                case NotificationType.Warning:
                    notificationLayout.BackgroundColor = App.ToastWarning;
                    break;
                case NotificationType.Info:
                    notificationLayout.BackgroundColor = App.ToastInfo;
                    break;
                case NotificationType.Error:
                    notificationLayout.BackgroundColor = App.ToastError;
                    break;
            }
            var label = new Label
            {
                FontSize = Utils.GetFontSize() + 3,
                Text = message,
                TextColor = Color.White
            };
            notificationLayout.Children.Add(label);
            // Proportional bounds (0,0,1,1) size the banner to the whole absolute layout. It is
            // removed after fading out.
            mainAbsoluteLayout.Children.Add(notificationLayout, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            // Raising the banner puts it above the page's other children, so the list does not
            // cover it.
            mainAbsoluteLayout.RaiseChild(notificationLayout);
            timeOut = timeOut * 1000;
            uint span = (uint)timeOut / 4;

            await notificationLayout.FadeTo(1, span);
            await Task.Delay((int)span * 3);
            await notificationLayout.FadeTo(0, span);
            // Removal waits for the fade-out, so each call adds exactly one child and later
            // removes it.
            mainAbsoluteLayout.Children.Remove(notificationLayout);
        }

        /// <summary>
        /// The date range is set before the reload so that the request uses the newly picked week.
        /// </summary>
        private void SelectedWeekChanged(object sender, WeekPickerViewCallBackResult result)
        {
            _viewModel.SelectedStartDate = result.StartWeekDateTime;
            _viewModel.SelectedEndDate = result.EndWeekDateTime;

            ReloadEmployeeOfferedShifts();
        }
    }

    /// <summary>
    /// Holds the data for one offered-shift row: times, position, location, who offered it, its
    /// status flags and the shifts it stands for.
    /// </summary>
    public class OfferedShiftsGrouping
    {

        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int BreakMinutes { get; set; }
        public int PositionId { get; set; }
        public string PositionName { get; set; }
        public int LocationId { get; set; }
        public string LocationName { get; set; }
        public int? SitePositionId { get; set; }
        public string SitePositionName { get; set; }

        public int OfferedBy { get; set; }
        public string OfferedByName { get; set; }

        public bool IsStatusPending { get; set; }
        public bool IsStatusApprovedToSomeoneElse { get; set; }
        public bool HireFirstRespondent { get; set; }

        public EndTypeEnum EndType { get; set; }
        public string ShortNote { get; set; }

        public int? RoleTemplateId { get; set; }
        public string RoleTemplateName { get; set; }

        public int Count { get; set; }

        /// <summary>
        /// This is a field, not a property, so Xamarin.Forms bindings cannot reach it. Only code
        /// can read it.
        /// </summary>
        public List<EmployeeShiftModel> OfferedShifts;

        public string DisplayText
        {
            get
            {
                // The "hh:mm tt" format gives a 12-hour time, so 14:30 shows as "02:30 PM" in
                // cultures that have AM/PM designators.
                var endTime = EndTime.ToString("hh:mm tt");
                // Close shifts show "Close" as their end. Any other non-default end type shows
                // "Required" instead of a clock time. Only the default type shows EndTime.
                if (EndType == EndTypeEnum.Close)
                    endTime = "Close";
                else if (EndType != default(EndTypeEnum))
                    endTime = "Required";

                // For a start of 09:00 and an EndType of Close, this gives "09:00 AM - Close".
                return $"{StartTime.ToString("hh:mm tt")} - {endTime}";
            }
        }
    }
}
