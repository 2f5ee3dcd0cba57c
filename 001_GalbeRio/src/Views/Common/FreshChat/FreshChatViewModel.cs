/*
 * Runs a support chat page against IFreshChatService. The chat user, channel and conversation ids
 * live in the FreshChatManager singleton, so Initialize only goes to the network while the user or
 * channel is missing; both the constructor and every send call it. A send lists the message
 * locally first, then uploads its images and posts it. The first send that returns a conversation
 * id enables LoadMessages, so polling shows nothing before then. IsMessageTimerLooped drives the
 * polling, starting one repeating timer that stops itself at its next tick after being cleared.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.FreshChat;
using GalbeRio.Helpers;
using GalbeRio.UtilityClass.CustomImagePicker;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.FreshChat
{
    /// <summary>
    /// Support chat with the company's agents: sends the user's text and photos, and while the
    /// page is shown polls the conversation for replies.
    /// </summary>
    public class FreshChatViewModel : BaseViewModel
    {
        /// <summary>
        /// Poll interval in seconds, how many messages each poll asks for, and how many photos one
        /// message may carry.
        /// </summary>
        const int MESSAGE_POLL_SECONDS = 5;
        const int MESSAGES_PER_PAGE = 50;
        const int MAX_IMAGE_ATTACHMENTS = 5;

        readonly IFreshChatService _freshChatService;
        readonly IDialogService _dialogService;

        /// <summary>
        /// Raised with the message the list should scroll to, usually the newest.
        /// </summary>
        public EventHandler<Message> ScrolltoLastItem;

        /// <summary>
        /// Raised when the attachments change, so the page can switch between send and picker.
        /// </summary>
        public EventHandler UpdateSendButton;

        public ObservableCollection<Message> Messages { get; } = new ObservableCollection<Message>();

        public ObservableCollection<MultipartRequestFile> ImageAttachments { get; } = new ObservableCollection<MultipartRequestFile>();

        string _messageText = string.Empty;
        public string MessageText
        {
            get { return _messageText; }
            set
            {
                // Null becomes empty, so SendCommand can trim MessageText without a null check.
                _messageText = value ?? string.Empty;
                OnPropertyChanged(nameof(MessageText));
            }
        }

        /// <summary>
        /// Set while a timer is scheduled. It stops a second timer from starting when the page is
        /// shown again before the old timer's next tick.
        /// </summary>
        bool _isMessageTimerRunning;
        bool _isMessageTimerLooped;
        /// <summary>
        /// While true the conversation is polled for new messages; the page sets it when shown and
        /// clears it when hidden.
        /// </summary>
        public bool IsMessageTimerLooped
        {
            get { return _isMessageTimerLooped; }
            set
            {
                _isMessageTimerLooped = value;
                OnPropertyChanged(nameof(IsMessageTimerLooped));
                // Setting false does not cancel the timer here; the timer's next tick reads the
                // flag and ends itself. Setting true again before that tick reuses the running
                // timer.
                if (value && !_isMessageTimerRunning)
                {
                    _isMessageTimerRunning = true;
                    LoadMessages();
                    Device.StartTimer(TimeSpan.FromSeconds(MESSAGE_POLL_SECONDS), () =>
                    {
                        // Reading the flag on each tick is the only way the timer stops: returning
                        // false from the callback ends Device.StartTimer.
                        _isMessageTimerRunning = IsMessageTimerLooped;
                        if (_isMessageTimerRunning)
                        {
                            LoadMessages();
                        }
                        return _isMessageTimerRunning;
                    });
                }
            }
        }

        /// <summary>
        /// Initialize's result is ignored here. A failure shows its alert, and SendCommand tries
        /// again before sending.
        /// </summary>
        public FreshChatViewModel(IFreshChatService freshChatService, IDialogService dialogService)
        {
            _freshChatService = freshChatService;
            _dialogService = dialogService;

            Device.BeginInvokeOnMainThread(async () =>
            {
                await Initialize();
            });
        }

        /// <summary>
        /// Makes sure the chat user, the agents and the channel are known before anything is sent.
        /// </summary>
        async Task<bool> Initialize()
        {
            var manager = FreshChatManager.GetInstance();
            // Both cached means a chat was already set up in this run, so no request is made, not
            // even for agents.
            if (manager.User != null && manager.ChannelID != null)
            {
                return true;
            }

            IsBusy = true;
            try
            {
                if (manager.User == null)
                {
                    manager.User = await _freshChatService.CreateUser(new FreshChatUser
                    {
                        FirstName = UserDefaultsManager.CurrentUserFullName,
                        Email = UserDefaultsManager.CurrentUserEmail,
                        Properties = new List<Property>
                        {
                            new Property { Name = "CompanyId", Value = UserDefaultsManager.CurrentUserCompanyId.ToString() },
                            new Property { Name = "EmployeeId", Value = UserDefaultsManager.CurrentUserEmployeeId.ToString() }
                        }
                    });
                }

                // The agents are fetched again whenever setup runs, even if the user already
                // existed.
                UserDefaultsManager.FreshChatAgents = await _freshChatService.GetAgents();

                if (manager.ChannelID == null)
                {
                    // Only the first enabled channel of the returned page is used. If none is
                    // enabled, ChannelID stays null and setup reports failure.
                    var channels = await _freshChatService.GetChannels(1);
                    manager.ChannelID = channels?.Channels?.FirstOrDefault(c => c.Enabled)?.Id;
                }

                // True only when both ids are known. A user created with a null result, or no
                // enabled channel, still gives false.
                return manager.User != null && manager.ChannelID != null;
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }

            return false;
        }

        /// <summary>
        /// Fetches the conversation, if one was started, and shows any message not yet listed.
        /// Failed polls are skipped quietly; the next one tries again.
        /// </summary>
        void LoadMessages()
        {
            // The id is read once before the main-thread hop, so this poll uses the conversation
            // that was current when it was scheduled.
            var conversationID = FreshChatManager.GetInstance().ConversationID;
            if (conversationID == null)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Asks for up to 50 messages in the thread, passing the current local time.
                    var thread = await _freshChatService.GetMessageThread(conversationID, MESSAGES_PER_PAGE, DateTime.Now);
                    // A message counts as new when no listed message has its ID. Sent messages get
                    // their server ID in SendCommand, so the server's copy of them is not added
                    // twice. Sorting by creation time keeps the appended batch in order.
                    var newMessages = thread?.Messages?
                        .Where(m => Messages.All(listed => listed.ID != m.ID))
                        .OrderBy(m => m.CreatedDateTime)
                        .ToList() ?? new List<Message>();
                    if (!newMessages.Any())
                    {
                        return;
                    }

                    newMessages.ForEach(m => Messages.Add(m));
                    // Scrolls only when something was added, to the newest listed message.
                    ScrolltoLastItem?.Invoke(this, Messages.Last());
                }
                catch (Exception)
                {
                }
            });
        }

        public ICommand PickImageCommand => new Command(async () =>
        {
            // The check runs before the picker opens. With 4 photos the picker opens and the count
            // becomes 5; the next tap shows the limit alert.
            if (ImageAttachments.Count >= MAX_IMAGE_ATTACHMENTS)
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.FRESHCHAT_ATTACHMENT_LIMIT, false);
                return;
            }

            var media = await ImagePickerUtility.ProvidePicker(null, null);
            if (media?.Stream == null)
            {
                return;
            }

            // Each photo gets a fresh random name with a .jpg extension, and the picked stream is
            // kept for the upload.
            ImageAttachments.Add(new MultipartRequestFile
            {
                Stream = media.Stream,
                FileName = Guid.NewGuid() + ".jpg",
                CompleteFilePath = media.Path,
                MultiPartFileType = MultipartFileType.jpeg,
                Type = Constants.ATTACHMENT_TYPE_FRESHCHAT
            });
            UpdateSendButton?.Invoke(this, EventArgs.Empty);
        });

        public ICommand ClearImagesCommand => new Command(() =>
        {
            ImageAttachments.Clear();
            UpdateSendButton?.Invoke(this, EventArgs.Empty);
        });

        /// <summary>
        /// Sends the typed text and the picked photos as one message. The message is listed at
        /// once as sending, and marked failed if the send does not go through.
        /// </summary>
        public ICommand SendCommand => new Command(async () =>
        {
            // Whitespace-only text counts as empty, so a message needs either real text or at
            // least one photo.
            var text = MessageText.Trim();
            if (text.Length == 0 && ImageAttachments.Count == 0)
            {
                return;
            }

            // Sets up the user and channel if an earlier attempt failed. On failure Initialize has
            // already shown its alert.
            if (!await Initialize())
            {
                return;
            }

            var manager = FreshChatManager.GetInstance();
            // The message uses the chat user's id as both actor and user. It starts with IsSending
            // set so the list can show it as pending.
            var message = new Message
            {
                LocalID = Guid.NewGuid().ToString(),
                AppID = AppSettingsManager.Instance.AppSettings.FreshChatAppID,
                ActorID = manager.User.Id,
                ActorType = Constants.FRESHCHAT_ACTOR_TYPE_USER,
                MessageType = Constants.FRESHCHAT_MESSAGE_TYPE_NORMAL,
                ChannelId = manager.ChannelID,
                UserID = manager.User.Id,
                CreatedDateTime = DateTime.UtcNow,
                MessagePart = new List<MessagePart>(),
                IsSending = true
            };
            if (text.Length > 0)
            {
                message.MessagePart.Add(new MessagePart { Text = new Content { Detail = text } });
            }

            // The photos are copied before the input is cleared, so the page resets at once while
            // the upload uses the copy.
            var attachments = ImageAttachments.ToList();
            MessageText = string.Empty;
            ImageAttachments.Clear();
            UpdateSendButton?.Invoke(this, EventArgs.Empty);
            // The message object listed here is the one later filled with image parts, server ids
            // and status flags.
            Messages.Add(message);
            ScrolltoLastItem?.Invoke(this, message);

            try
            {
                if (attachments.Any())
                {
                    // Each returned URL becomes an image part of the same message. A null result
                    // leaves the message with text only.
                    var imageUrls = await _freshChatService.UploadImage(attachments) ?? new List<string>();
                    imageUrls.ForEach(url => message.MessagePart.Add(new MessagePart { Image = new Avatar { Url = url } }));
                }

                var response = await _freshChatService.SendMessage(new FreshChatConversation
                {
                    AppID = message.AppID,
                    ChannelID = manager.ChannelID,
                    Messages = new List<Message> { message },
                    User = new List<User> { new User { ID = manager.User.Id } },
                    CreatedDateTime = message.CreatedDateTime
                });

                // The first successful send starts the conversation. Keeping its id lets polling
                // begin showing replies.
                if (response?.ConversationID != null)
                {
                    manager.ConversationID = response.ConversationID;
                }

                // The server's id is copied onto the local message so polling recognises it as
                // already listed.
                var sentMessage = response?.Messages?.FirstOrDefault();
                if (sentMessage != null)
                {
                    message.ID = sentMessage.ID;
                    message.ConversationID = sentMessage.ConversationID;
                }
            }
            catch (NoInternetException)
            {
                message.IsFailedToSend = true;
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                message.IsFailedToSend = true;
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                // Runs after success or failure alike, so the message never stays marked as
                // sending. A failed send stays listed with IsFailedToSend set.
                message.IsSending = false;
            }
        });
    }
}
