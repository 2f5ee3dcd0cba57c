/*
 * Every dialog is shown on CurrentPage, which is looked up at call time as the last modal page or,
 * when none is shown, the main page. The failure overloads all end in
 * ShowFailedDisplayAlertView(string, bool), which supplies the failed title and the OK button from
 * Constants. The three error-code overloads first format the code and the message through
 * Constants.DEFAULT_API_EXCEPTION_FORMAT. The assembly attribute registers the class, so
 * DependencyService.Get for IDialogService returns it.
 */
using System.Linq;
using System.Threading.Tasks;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using Xamarin.Forms;

[assembly: Dependency(typeof(GalbeRio.Helpers.DialogService))]
namespace GalbeRio.Helpers
{
    /// <summary>
    /// Shows the app's alerts and action sheets on the page on top. Failure alerts carry the
    /// "Oops!" title, and a message with an error code shows the code in front of the text.
    /// </summary>
    public class DialogService : IDialogService
    {
        static Page CurrentPage
        {
            get
            {
                var mainPage = Application.Current.MainPage;
                return mainPage.Navigation.ModalStack.LastOrDefault() ?? mainPage;
            }
        }

        public Task<bool> ShowDisplayAlertView(string title, string message, string accept, string cancel, bool isCancellable = false)
        {
            // The task's result is true when accept is tapped and false when cancel is tapped.
            return CurrentPage.DisplayAlert(title, message, accept, cancel);
        }

        public Task ShowDisplayAlertView(string title, string message, string accept, bool isCancellable = false)
        {
            return CurrentPage.DisplayAlert(title, message, accept);
        }

        public Task ShowFailedDisplayAlertView(bool isCancellable = false)
        {
            return ShowFailedDisplayAlertView(Constants.ALERTVIEW_FAILED_MESSAGE, isCancellable);
        }

        public Task ShowFailedDisplayAlertView(string message, bool isCancellable = false)
        {
            return CurrentPage.DisplayAlert(Constants.ALERTVIEW_FAILED_TITLE, message, Constants.ALERTVIEW_OK);
        }

        public Task ShowFailedDisplayAlertView(string message, MobileErrorCode errorCode, bool isCancellable = false)
        {
            // The enum is cast to int, so the alert shows the code's number rather than its name.
            return ShowFailedDisplayAlertView(string.Format(Constants.DEFAULT_API_EXCEPTION_FORMAT, (int)errorCode, message), isCancellable);
        }

        public Task ShowFailedDisplayAlertView(string message, ErrorCode errorCode, bool isCancellable = false)
        {
            return ShowFailedDisplayAlertView(string.Format(Constants.DEFAULT_API_EXCEPTION_FORMAT, (int)errorCode, message), isCancellable);
        }

        public Task ShowFailedDisplayAlertView(string message, Client.BaseHttpClient.APIVersion2.ErrorCode errorCode, bool isCancellable = false)
        {
            return ShowFailedDisplayAlertView(string.Format(Constants.DEFAULT_API_EXCEPTION_FORMAT, (int)errorCode, message), isCancellable);
        }

        public Task ShowNoInternetExceptionAlertView()
        {
            // The no-internet text is shown under the failed title, like any other failure.
            return ShowFailedDisplayAlertView(Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE);
        }

        public Task<string> ShowDisplayAcionSheetView(string title, string cancel, string destruction, params string[] buttons)
        {
            // The task's result is the text of the button the user tapped.
            return CurrentPage.DisplayActionSheet(title, cancel, destruction, buttons);
        }
    }
}
