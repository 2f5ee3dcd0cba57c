/*
 * Loads the recipients of one sent broadcast message for the detail page. The outbox message is
 * fixed at construction. RequestGetOutboxStaffDetails fetches its recipients by the message id and
 * publishes them through StaffDetails, whose setter raises a change notification for the bound
 * list. The services come from the Xamarin.Forms DependencyService.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.BroadcastMessage;
using GalbeRio.Common.Models.CommonRequest;

namespace GalbeRio.ViewModels.BroadcastMessage
{
    /// <summary>
    /// The recipients of one sent message, each with whether they saw and confirmed it.
    /// </summary>
    public class BroadcastMessageDetailPageViewModel : BaseViewModel
    {
        readonly IBroadcastMessageService _broadcastMessageService;
        readonly IDialogService _dialogService;
        /// <summary>
        /// Starts as an empty list, so the page can bind before the first request finishes.
        /// </summary>
        List<BroadcastMessageOutboxEmployeeModel> _staffDetails = new List<BroadcastMessageOutboxEmployeeModel>();

        public BroadcastMessageOutBox BroadcastMessageOutBox { get; }

        public List<BroadcastMessageOutboxEmployeeModel> StaffDetails
        {
            get { return _staffDetails; }
            set
            {
                _staffDetails = value;
                OnPropertyChanged(nameof(StaffDetails));
            }
        }

        public BroadcastMessageDetailPageViewModel(BroadcastMessageOutBox broadcastMessageOutBox)
        {
            _broadcastMessageService = DependencyService.Get<IBroadcastMessageService>();
            _dialogService = DependencyService.Get<IDialogService>();
            BroadcastMessageOutBox = broadcastMessageOutBox;
        }

        public async Task RequestGetOutboxStaffDetails()
        {
            try
            {
                IsBusy = true;
                // A null reply is replaced with an empty list. On any exception, StaffDetails
                // keeps its previous value.
                StaffDetails = await _broadcastMessageService.GetMessageStaffDetails(BroadcastMessageOutBox.Id) ?? new List<BroadcastMessageOutboxEmployeeModel>();
            }
            catch (NoInternetException)
            {
                // A lost connection gets its own alert. Every other failure is logged and shows
                // the generic failure alert.
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "BroadcastMessageDetailPageViewModel.RequestGetOutboxStaffDetails" } });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
