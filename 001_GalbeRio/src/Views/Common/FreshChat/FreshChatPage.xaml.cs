/*
 * Code-behind for a chat page that builds its view model from dependency-service lookups, adds an
 * info toolbar button, and wires view-model events to the message list and the send and picker
 * buttons. Appearing and Disappearing switch the view model's message-timer loop flag on and off.
 * On iOS, the safe area is dropped while the keyboard is open. Button visibility is recomputed
 * from the trimmed input text and the attachment count.
 */
using System;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.CustomControls.Control;
using GalbeRio.Common.DependencyService;
using GalbeRio.CustomViews;
using GalbeRio.Common.Models.FreshChat;
using GalbeRio.Interfaces;
using GalbeRio.Common.Models;

namespace GalbeRio.Views.Common.FreshChat
{
    public partial class FreshChatPage
    {
        FreshChatViewModel _freshChatViewModel;
        IDialogService _dialogService;

        public IKeyboardNotificationProvider KeyboardNotificationProvider;
        public EventHandler UpdateSendButton;

        public FreshChatPage()
        {
            // The same dialog service instance is passed to the view model and used by the info
            // button's alert.
            _dialogService = DependencyService.Get<IDialogService>();
            KeyboardNotificationProvider = DependencyService.Get<IKeyboardNotificationProvider>();
            InitializeComponent();
            Appearing += FreshChatPage_Appearing;
            Disappearing += FreshChatPage_Disappearing;

            // The binding context is assigned after InitializeComponent, so the XAML bindings
            // resolve against this view model.
            BindingContext = _freshChatViewModel = new FreshChatViewModel(DependencyService.Get<IFreshChatService>(), _dialogService);

            var infoButton = new BindableToolbarItem
            {
                Text = "Info",
                Icon = (FileImageSource)ImageSource.FromFile("icon_information.png"),
                Order = ToolbarItemOrder.Primary,
                Priority = 0
            };
            infoButton.Clicked += InfoButtonHandler;
            ToolbarItems.Add(infoButton);

            _freshChatViewModel.ScrolltoLastItem += (s, message) =>
            {
                try
                {
                    // The scroll is queued on the main thread; the surrounding catch only covers
                    // queuing, not exceptions thrown later inside the queued action.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        ListViewMessage.ScrollTo(message, ScrollToPosition.End, true);
                    });
                }
                catch (Exception)
                {
                }
            };
            _freshChatViewModel.UpdateSendButton += (sender, eventArgs) =>
            {
                UpdateButtonStatus();
            };

            // Runs last in the constructor, after the view model and its event handlers are set
            // up.
            IOSKeyboardSpaceChecker();
        }

        private void IOSKeyboardSpaceChecker()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
                KeyboardNotificationProvider.KeyboardStateReceived += (sender, eventArgs) =>
                {
                    var args = (KeyboardStateEventArgs)eventArgs;
                    // A null argument is ignored, leaving the current safe-area setting unchanged.
                    if (args == null)
                    {
                        return;
                    }
                    // Safe area is on only while the keyboard is closed: IsOpen true gives false,
                    // and IsOpen false gives true.
                    Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), !args.IsOpen);
                };
            }
        }

        void InfoButtonHandler(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await _dialogService.ShowDisplayAlertView(Constants.FRESHCHAT_REMINDER_TITLE, Constants.FRESHCHAT_REMINDER_BODY, Constants.ALERTVIEW_OK, false);
            });
        }

        private void FreshChatPage_Disappearing(object sender, EventArgs e)
        {
            // Clearing the flag when the page is hidden and setting it again on Appearing ties the
            // view model's timer loop to page visibility.
            _freshChatViewModel.IsMessageTimerLooped = false;
        }

        private void FreshChatPage_Appearing(object sender, EventArgs e)
        {
            _freshChatViewModel.IsMessageTimerLooped = true;
        }

        private void chatTextInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateButtonStatus();
        }

        public void UpdateButtonStatus()
        {
            // Trimming makes whitespace-only input count as empty.
            var text = ChatTextInput.Text.Trim();
            if(text.Length > 0 && _freshChatViewModel.ImageAttachments.Count == 0)
            {
                SendButton.IsVisible = true;
                PickerButton.IsVisible = false;
            }
            else
            {
                // Send shows whenever there is text or any attachment, and the picker shows only
                // when both are empty. For example, "  " with 0 attachments hides Send and shows
                // the picker, while empty text with 2 images shows Send and hides the picker.
                SendButton.IsVisible = (text.Length > 0) || (_freshChatViewModel.ImageAttachments.Count > 0);
                PickerButton.IsVisible = (text.Length == 0) && (_freshChatViewModel.ImageAttachments.Count == 0);
            }
        }
    }
}
