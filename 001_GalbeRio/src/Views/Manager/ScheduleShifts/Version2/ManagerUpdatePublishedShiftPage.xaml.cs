/*
 * Collects the three notification switches into a ManagerUpdatePublishedShiftResult tagged with
 * the type given at construction. Save closes the modal, then runs the closed handler and then the
 * save handler with the result. Cancel closes the modal and runs only the closed handler.
 */
using System;
using Xamarin.Forms;
using GalbeRio.CustomViews;
using GalbeRio.ViewModels.ManagerSchedule;

namespace GalbeRio.Views.Manager.ScheduleShifts.Version2
{
    /// <summary>
    /// Asks which channels should tell the staff that a published shift is updated or deleted.
    /// The closed handler runs whenever the page closes, saved or cancelled.
    /// </summary>
    public partial class ManagerUpdatePublishedShiftPage : BaseContentPage
    {
        readonly ManagerUpdatePublishedShiftType _type;
        readonly EventHandler<ManagerUpdatePublishedShiftResult> _saveEventHandler;
        readonly EventHandler<object> _closedEventHandler;

        public ManagerUpdatePublishedShiftPage(ManagerUpdatePublishedShiftType type, EventHandler<ManagerUpdatePublishedShiftResult> saveEventHandler, EventHandler<object> closedEventHandler)
        {
            InitializeComponent();

            _type = type;
            _saveEventHandler = saveEventHandler;
            _closedEventHandler = closedEventHandler;

            // Any type other than UpdateShift gets the delete title and button text.
            Title = type == ManagerUpdatePublishedShiftType.UpdateShift ? "Update Published Shift" : "Delete Published Shift";
            SaveButton.Text = type == ManagerUpdatePublishedShiftType.UpdateShift ? "Save and Publish" : "Delete";
        }

        void SaveButton_Clicked(object sender, EventArgs e)
        {
            // The switches are read before the page is popped, so the result reflects their state
            // at the moment Save was pressed.
            var result = new ManagerUpdatePublishedShiftResult
            {
                Type = _type,
                HasEmailNotification = EmailSwitch.IsToggled,
                HasMobileNotification = MobileNotificationSwitch.IsToggled,
                HasSMSNotification = SMSSwitch.IsToggled
            };

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Both handlers wait for the pop to finish, so the caller acts with this modal
                // already gone, and the closed handler runs before the save handler.
                await Navigation.PopModalAsync();
                _closedEventHandler?.Invoke(null, null);
                _saveEventHandler?.Invoke(null, result);
            });
        }

        void CancelToolbarItem_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopModalAsync();
                _closedEventHandler?.Invoke(null, null);
            });
        }
    }
}
