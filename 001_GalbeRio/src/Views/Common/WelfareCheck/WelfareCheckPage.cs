using System;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.WelfareCheck;
using GalbeRio.Helpers;
using Xamarin.Forms;

namespace GalbeRio.Views.Common.WelfareCheck
{
    /// <summary>
    /// Shows a welfare check to the employee; "I'm Ok" sends the answer and closes the page.
    /// </summary>
    public class WelfareCheckPage : ContentPage
    {
        readonly WelfareCheckNotification _welfareCheckNotification;

        public WelfareCheckPage(WelfareCheckNotification welfareCheckNotification)
        {
            _welfareCheckNotification = welfareCheckNotification;
            Title = welfareCheckNotification.Title;

            var okButton = new Button { Text = Constants.WELFARE_CHECK_IM_OK, AutomationId = "ImOkButton" };
            okButton.Clicked += OkButton_Clicked;
            Content = new StackLayout
            {
                Padding = 20,
                Children =
                {
                    new Label { Text = welfareCheckNotification.Body },
                    okButton
                }
            };
        }

        async void OkButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A follow-up's ID goes in WelfareCheckFollowUpId and a first check's ID in
                // WelfareCheckNotificationId, with the other field sent as null. The reply text
                // and the detail are fixed constants.
                await DependencyService.Get<IEmployeeService>().WelfareCheckInitialResponse(new WelfareCheckResponse
                {
                    WelfareCheckNotificationId = _welfareCheckNotification.IsFollowUp ? (int?)null : _welfareCheckNotification.ID,
                    WelfareCheckFollowUpId = _welfareCheckNotification.IsFollowUp ? _welfareCheckNotification.ID : (int?)null,
                    TimesheetEntryId = _welfareCheckNotification.TimesheetEntryId,
                    EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                    ReplyContent = Constants.WELFARE_CHECK_IM_OK,
                    Detail = Constants.WELFARE_CHECK_RESPONSE_PUSH_NOTIFICATION_KEY
                });
                // Reached only when the reply call completes; on failure the page stays open
                // behind the alert, so the employee can tap again.
                await Navigation.PopModalAsync();
            }
            catch (Exception)
            {
                await DependencyService.Get<IDialogService>().ShowFailedDisplayAlertView();
            }
        }
    }
}
