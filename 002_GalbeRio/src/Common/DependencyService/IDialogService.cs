/*
 * Declares alert and action sheet dialogs: a two-button alert that yields a bool, a one-button
 * alert, failure alerts with an optional message and an error code from one of three enums, a
 * no-internet alert, and an action sheet that yields a string.
 */
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;

namespace GalbeRio.Common.DependencyService
{
    public interface IDialogService
    {
        Task<bool> ShowDisplayAlertView(string title, string message, string accept, string cancel, bool isCancellable = false);

        Task ShowDisplayAlertView(string title, string message, string accept, bool isCancellable = false);

        Task ShowFailedDisplayAlertView(bool isCancellable = false);
        Task ShowFailedDisplayAlertView(string message, bool isCancellable = false);
        Task ShowFailedDisplayAlertView(string message, MobileErrorCode errorCode, bool isCancellable = false);
        Task ShowFailedDisplayAlertView(string message, ErrorCode errorCode, bool isCancellable = false);
        /// <summary>
        /// Takes the APIVersion2 ErrorCode, fully qualified so that it stays apart from the
        /// ErrorCode imported above.
        /// </summary>
        Task ShowFailedDisplayAlertView(string message, GalbeRio.Client.BaseHttpClient.APIVersion2.ErrorCode errorCode, bool isCancellable = false);


        Task ShowNoInternetExceptionAlertView();

        Task<string> ShowDisplayAcionSheetView(string title, string cancel, string destruction, params string[] buttons);
    }
}
