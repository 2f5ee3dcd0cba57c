/*
 * Turns an employee's email address or a contact number into a device action: an email launch, or
 * an action sheet that offers SMS or a call. Both methods post their UI work to the main thread
 * and return without waiting for it. DeviceUtility does the actual launching, using the dialog
 * service this class resolves once.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;

namespace GalbeRio.UtilityClass
{
    public class ContactActionUtility
    {
        /// <summary>
        /// Resolved once per instance from the Xamarin.Forms dependency service and passed to every
        /// DeviceUtility call, so failure alerts go through the same service.
        /// </summary>
        private IDialogService _dialogService = Xamarin.Forms.DependencyService.Get<IDialogService>();

        public async Task SendEmail(EmployeeModel employee)
        {
            try
            {
                // A null employee throws here, inside the try, so it ends in the tracked error and
                // the failure alert.
                if (string.IsNullOrEmpty(employee.Email))
                {
                    return;
                }

                // This is not awaited, so the catch below only sees failures that happen before
                // posting; launch errors are handled inside DeviceUtility.SendEmail.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DeviceUtility.SendEmail(employee.Email, _dialogService);
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "ContactActionUtility.SendEmail" } });

                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_FAILED_MESSAGE, Constants.ALERTVIEW_OK);
            }
        }

        public async Task ShowMobileNumberActionOptions(string contactNumber, bool isEmergencyContact = false)
        {
            if (string.IsNullOrEmpty(contactNumber))
            {
                return;
            }

            string title = isEmergencyContact
                ? Constants.ACTIONSHEETVIEW_STAFFDETAIL_MOBILE_NUMBER_ACTION_EMERGENCY_CONTACT_TITLE
                : Constants.ACTIONSHEETVIEW_STAFFDETAIL_MOBILE_NUMBER_ACTION_TITLE;

            // The method returns as soon as the sheet is posted, so awaiting it does not wait for
            // the user's choice; cancelling or dismissing returns a value that matches neither
            // option, and nothing happens.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var shiftAction = await _dialogService.ShowDisplayAcionSheetView(
                    title,
                    Constants.ACTIONSHEETVIEW_CANCEL, null,
                    new string[]
                    {
                        Constants.ACTIONSHEETVIEW_STAFFDETAIL_OPTION_SMS,
                        Constants.ACTIONSHEETVIEW_STAFFDETAIL_OPTION_CALL
                    });

                if (shiftAction == Constants.ACTIONSHEETVIEW_STAFFDETAIL_OPTION_SMS)
                {
                    await DeviceUtility.SendSms(contactNumber, _dialogService);
                }
                else if (shiftAction == Constants.ACTIONSHEETVIEW_STAFFDETAIL_OPTION_CALL)
                {
                    await DeviceUtility.Call(contactNumber, _dialogService);
                }
            });
        }

    }
}
