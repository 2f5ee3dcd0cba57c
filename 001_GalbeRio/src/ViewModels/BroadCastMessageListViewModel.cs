/*
 * Holds the employee's broadcast inbox and outbox in two private lists and shows whichever one
 * SelectedTab picks through Messages and HasNoMessages. RequestEmployeeInboxMessages fills both
 * lists from one service call. Changing SelectedTab only raises change notifications again, so
 * switching tabs never calls the server. The services come from the Xamarin.Forms
 * DependencyService in the constructor. Failures show a dialog instead of reaching the caller: a
 * no-internet alert for NoInternetException, and otherwise a logged error and a generic failure
 * alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.BroadcastMessage;
using GalbeRio.Common.Models.CommonRequest;

namespace GalbeRio.ViewModels
{
    /// <summary>
    /// The signed-in employee's broadcast inbox and outbox; the selected tab decides which of the
    /// two lists the page shows.
    /// </summary>
    public class BroadCastMessageListViewModel : BaseViewModel
    {
        readonly IBroadcastMessageService _broadcastMessageService;
        readonly IDialogService _dialogService;

        BroadcastMessageTypeTabSelected _selectedTab;
        List<BroadcastMessageInbox> _inboxMessages = new List<BroadcastMessageInbox>();
        List<BroadcastMessageOutBox> _outboxMessages = new List<BroadcastMessageOutBox>();

        /// <summary>
        /// IsInboxSelected, IsOutboxSelected and the message properties are computed and have no
        /// setters, so their notifications are raised here to keep tab-dependent bindings in step.
        /// </summary>
        public BroadcastMessageTypeTabSelected SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                _selectedTab = value;
                OnPropertyChanged(nameof(SelectedTab));
                OnPropertyChanged(nameof(IsInboxSelected));
                OnPropertyChanged(nameof(IsOutboxSelected));
                OnMessagesChanged();
            }
        }

        public bool IsInboxSelected => SelectedTab == BroadcastMessageTypeTabSelected.Inbox;

        public bool IsOutboxSelected => SelectedTab == BroadcastMessageTypeTabSelected.Outbox;

        /// <summary>
        /// The messages of the selected tab.
        /// </summary>
        public List<BaseBroadcastMessage> Messages
        {
            // Builds a new list on every read, as a base-typed copy of the selected tab's list.
            // Any tab value other than Inbox falls through to the outbox.
            get
            {
                if (SelectedTab == BroadcastMessageTypeTabSelected.Inbox)
                {
                    return _inboxMessages.Cast<BaseBroadcastMessage>().ToList();
                }
                return _outboxMessages.Cast<BaseBroadcastMessage>().ToList();
            }
        }

        /// <summary>
        /// Reads Messages, so it follows the selected tab as well. It is true when that tab's list
        /// is empty.
        /// </summary>
        public bool HasNoMessages => !Messages.Any();

        public BroadCastMessageListViewModel()
        {
            _broadcastMessageService = DependencyService.Get<IBroadcastMessageService>();
            _dialogService = DependencyService.Get<IDialogService>();
        }

        /// <summary>
        /// Fetches the inbox and the outbox together, since the server returns both in one call.
        /// </summary>
        public async Task RequestEmployeeInboxMessages()
        {
            try
            {
                IsBusy = true;
                var broadcastMessageList = await _broadcastMessageService.GetEmployeeBroadcastInboxOutboxMessages();
                // A null reply or a missing list becomes an empty list, so Messages and
                // HasNoMessages never see null.
                _inboxMessages = broadcastMessageList?.Inbox ?? new List<BroadcastMessageInbox>();
                _outboxMessages = broadcastMessageList?.Outbox ?? new List<BroadcastMessageOutBox>();
                OnMessagesChanged();
            }
            catch (NoInternetException)
            {
                // On any failure the lists keep their previous contents.
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "BroadCastMessageListViewModel.RequestEmployeeInboxMessages" } });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Messages and HasNoMessages have no backing fields to raise their own notifications, so
        /// this runs after the lists are replaced or the tab changes.
        /// </summary>
        void OnMessagesChanged()
        {
            OnPropertyChanged(nameof(Messages));
            OnPropertyChanged(nameof(HasNoMessages));
        }
    }
}
