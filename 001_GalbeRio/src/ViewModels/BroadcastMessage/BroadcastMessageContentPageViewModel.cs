/*
 * Drives the page for one broadcast message. The constructor takes the message and two callbacks
 * from the caller: one reloads the list and one closes the page. Opening an unseen inbox message
 * starts a background seen request, whose result is written back onto the same message object.
 * Confirm and delete both set RequestType first, so that LoadingMessage names the running request,
 * and then hold IsBusy for the call. Failures go out through the ShowAlertView event with the text
 * to show, so the page decides how to present them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Models.BroadcastMessage;
using GalbeRio.Common.Models.CommonRequest;

namespace GalbeRio.ViewModels.BroadcastMessage
{
    /// <summary>
    /// One broadcast message opened from the list. An unseen inbox message is marked seen on
    /// opening; a message that requires confirmation can be confirmed; any message can be deleted.
    /// </summary>
    public class BroadcastMessageContentPageViewModel : BaseViewModel
    {
        readonly IBroadcastMessageService _broadcastMessageService;
        /// <summary>
        /// This handler and the next are supplied by the caller and raised only after a successful
        /// delete. Either may be null.
        /// </summary>
        readonly EventHandler _reloadBroadcastListEventHandler;
        readonly EventHandler _popUpNavigationEventHandler;
        /// <summary>
        /// Records which request is running, and this value picks the LoadingMessage text.
        /// </summary>
        BroadcastMessageContentPageRequestType _requestType;

        /// <summary>
        /// Raised with the message to show when a request fails.
        /// </summary>
        public EventHandler<string> ShowAlertView;

        public BaseBroadcastMessage BaseBroadcastMessage { get; }

        public BroadcastMessageContentPageRequestType RequestType
        {
            get { return _requestType; }
            set
            {
                _requestType = value;
                OnPropertyChanged(nameof(RequestType));
                // LoadingMessage depends on this value, so its notification is raised here as
                // well.
                OnPropertyChanged(nameof(LoadingMessage));
            }
        }

        /// <summary>
        /// Any value other than DeleteMessage reads as confirming, including the default before any
        /// request has run.
        /// </summary>
        public string LoadingMessage => RequestType == BroadcastMessageContentPageRequestType.DeleteMessage ? "Deleting Message..." : "Confirming Message...";

        /// <summary>
        /// Only a received message that asks for confirmation and is not confirmed yet offers the
        /// confirm button.
        /// </summary>
        public bool IsConfirmButtonVisible
        {
            get
            {
                // Outbox messages fail the cast, so they never show the button.
                var inboxMessage = BaseBroadcastMessage as BroadcastMessageInbox;
                return inboxMessage != null && inboxMessage.RequireConfirmation && !inboxMessage.Confirmed;
            }
        }

        public BroadcastMessageContentPageViewModel(BaseBroadcastMessage baseBroadcastMessage, EventHandler reloadBroadcastListEventHandler, EventHandler popUpNavigationEventHandler)
        {
            _broadcastMessageService = DependencyService.Get<IBroadcastMessageService>();
            BaseBroadcastMessage = baseBroadcastMessage;
            _reloadBroadcastListEventHandler = reloadBroadcastListEventHandler;
            _popUpNavigationEventHandler = popUpNavigationEventHandler;

            // Only received messages carry a seen flag, so sent messages skip the request.
            var inboxMessage = baseBroadcastMessage as BroadcastMessageInbox;
            if (inboxMessage != null && !inboxMessage.Seen)
            {
                // Runs on a thread-pool thread and is not awaited, so the constructor returns at
                // once. Errors are only logged inside RequestSeenMessage.
                Task.Run(async () => await RequestSeenMessage(inboxMessage));
            }
        }

        /// <summary>
        /// A new Command is built on each read of this property.
        /// </summary>
        public ICommand ConfirmMessageCommand => new Command(async () => await RequestConfirmMessage());

        async Task RequestSeenMessage(BroadcastMessageInbox inboxMessage)
        {
            try
            {
                // The list shows the same object, so its seen marker follows.
                inboxMessage.Seen = await _broadcastMessageService.RequestSeenMessage(inboxMessage.Id);
            }
            catch (Exception ex)
            {
                // A failed seen request is only logged. The message stays unseen locally and the
                // user sees nothing.
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "BroadcastMessageContentPageViewModel.RequestSeenMessage" } });
            }
        }

        async Task RequestConfirmMessage()
        {
            var inboxMessage = BaseBroadcastMessage as BroadcastMessageInbox;
            // The IsBusy check drops a second tap while any request from this page is still
            // running.
            if (inboxMessage == null || IsBusy)
            {
                return;
            }
            try
            {
                RequestType = BroadcastMessageContentPageRequestType.ConfirmMessage;
                IsBusy = true;
                // The service's false reply is handled like a failure and shows the failed
                // message.
                if (await _broadcastMessageService.RequestConfirmMessage(inboxMessage.Id))
                {
                    inboxMessage.Confirmed = true;
                    // Confirmed is now true, so the property reads false and the bound button
                    // hides.
                    OnPropertyChanged(nameof(IsConfirmButtonVisible));
                }
                else
                {
                    ShowAlertView?.Invoke(this, Constants.ALERTVIEW_FAILED_MESSAGE);
                }
            }
            catch (NoInternetException)
            {
                ShowAlertView?.Invoke(this, Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "BroadcastMessageContentPageViewModel.RequestConfirmMessage" } });
                ShowAlertView?.Invoke(this, Constants.ALERTVIEW_FAILED_MESSAGE);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// On success the list is told to reload and the page to close.
        /// </summary>
        public async Task RequestDeleteMessage()
        {
            try
            {
                RequestType = BroadcastMessageContentPageRequestType.DeleteMessage;
                IsBusy = true;
                // The service needs to know which side the message is on. Anything that is not an
                // inbox message is deleted as an outbox message.
                var messageType = BaseBroadcastMessage is BroadcastMessageInbox ? BaseBroadcastMessageType.Inbox : BaseBroadcastMessageType.Outbox;
                if (await _broadcastMessageService.DeleteMessage(BaseBroadcastMessage.Id, messageType))
                {
                    // The list is told to reload before the page is told to close. Neither step
                    // runs when the service replies false or throws.
                    _reloadBroadcastListEventHandler?.Invoke(this, EventArgs.Empty);
                    _popUpNavigationEventHandler?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    ShowAlertView?.Invoke(this, Constants.ALERTVIEW_FAILED_MESSAGE);
                }
            }
            catch (NoInternetException)
            {
                ShowAlertView?.Invoke(this, Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "BroadcastMessageContentPageViewModel.RequestDeleteMessage" } });
                ShowAlertView?.Invoke(this, Constants.ALERTVIEW_FAILED_MESSAGE);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
