/*
 * Shows one broadcast message and lets the user delete it or, for sent messages, open their
 * details. The constructor binds a BroadcastMessageContentPageViewModel built from three things:
 * the message, the list page's reload callback and this page's PopUpNavigationEventHandler, which
 * gives the view model a way to close the page. The toolbar always gets a Delete item, and gets a
 * Details item only when the message is a BroadcastMessageOutBox. Delete asks for confirmation and
 * then hands the work to RequestDeleteMessage. Alerts raised by the view model appear as "Oops!"
 * dialogs.
 */
using System;
using GalbeRio.CustomControls.Control;
using FFImageLoading.Forms;
using PCLStorage;
using Plugin.Geolocator;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Common.Models.BroadcastMessage;
using GalbeRio.CustomControls;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using GalbeRio.ViewModels.BroadcastMessage;

namespace GalbeRio.Views.Common.BroadcastMessages
{
    public partial class BroadcastMessageContentPage : BaseContentPage
    {
        BroadcastMessageContentPageViewModel _viewModel;

        /// <summary>
        /// Each font size property is an offset from Utils.GetFontSize(). If that returned 16, this
        /// would be 10, ExtraSmall 12, Small 14, Medium 16, Large 18 and ExtraLarge 20.
        /// </summary>
        public double ExtraExtraSmallFontSize
        {
            get
            {
                return Utils.GetFontSize() - 6;
            }
        }

        public double ExtraSmallFontSize
        {
            get
            {
                return Utils.GetFontSize() - 4;
            }
        }
        /// <summary>
        /// Gets the size of the small font.
        /// </summary>
        /// <value>The size of the small font.</value>
        public double SmallFontSize
        {
            get
            {
                return Utils.GetFontSize() - 2;
            }
        }

        /// <summary>
        /// Gets the size of the medium font.
        /// </summary>
        /// <value>The size of the medium font.</value>
        public double MediumFontSize
        {
            get
            {
                return Utils.GetFontSize();
            }
        }

        /// <summary>
        /// Gets the size of the large font.
        /// </summary>
        /// <value>The size of the large font.</value>
        public double LargeFontSize
        {
            get
            {
                return Utils.GetFontSize() + 2;
            }
        }

        /// <summary>
        /// Gets the size of the extra large font.
        /// </summary>
        /// <value>The size of the extra large font.</value>
        public double ExtraLargeFontSize
        {
            get
            {
                return Utils.GetFontSize() + 4;
            }
        }

        public BroadcastMessageContentPage(BaseBroadcastMessage baseBroadcastMessage, EventHandler reloadBroadcastListEventHandler)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "Back");
            // The same instance is both the binding source and _viewModel, so the handlers below
            // act on the state the XAML shows.
            BindingContext = _viewModel = new BroadcastMessageContentPageViewModel(baseBroadcastMessage, reloadBroadcastListEventHandler, PopUpNavigationEventHandler);

            var deleteButton = new BindableToolbarItem
            {
                Text = "Delete",
                Icon = (FileImageSource)ImageSource.FromFile("icon_delete.png"),
                Order = ToolbarItemOrder.Primary,
                Priority = 0,
            };
            deleteButton.Clicked += DeleteButtonHandler;

            // Null for any message that is not a BroadcastMessageOutBox, such as an inbox message;
            // this decides whether the Details item is added.
            var outboxMessage = baseBroadcastMessage as BroadcastMessageOutBox;
            var detailButton = new BindableToolbarItem
            {
                Text = "Details",
                Icon = (FileImageSource)ImageSource.FromFile("icon_information.png"),
                Order = ToolbarItemOrder.Primary,
                IsVisible = outboxMessage != null,
                Priority = 0,
            };

            detailButton.Clicked += DetailButtonHandler;

            // Clearing first leaves exactly Delete, plus Details for outbox messages, whatever the
            // toolbar held before.
            ToolbarItems.Clear();
            ToolbarItems.Add(deleteButton);
            if (outboxMessage != null)
            {
                ToolbarItems.Add(detailButton);
            }
            // The event's argument is the alert text; the alert is queued onto the main thread
            // whichever thread raises the event.
            _viewModel.ShowAlertView += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Oops!", e, "Ok");
                });
            };
        }

        void DetailButtonHandler(object sender, EventArgs e)
        {
            // The type is checked again against the view model's message, so nothing is pushed
            // unless it is an outbox message.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var outBoxMessage = _viewModel.BaseBroadcastMessage as BroadcastMessageOutBox;
                if (outBoxMessage == null)
                {
                    return;
                }
                await Navigation.PushAsync(new BroadcastMessageDetailPage(outBoxMessage));
            });
        }
        /// <summary>
        /// Passed to the view model in the constructor; calling it pops this page off the
        /// navigation stack on the main thread.
        /// </summary>
        void PopUpNavigationEventHandler(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopAsync();
            });
        }

        void DeleteButtonHandler(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // While the view model reports busy, a tap does nothing, so a second delete cannot
                // start before the first ends.
                if (_viewModel.IsBusy)
                {
                    return;
                }
                const string msg = "Are you sure you want to delete this message?";
                // Only a "Yes" answer goes on to the delete request; "No" leaves the message in
                // place.
                bool yes = await DisplayAlert("Warning", msg, "Yes", "No");
                if (yes == false)
                {
                    return;
                }
                await _viewModel.RequestDeleteMessage();
            });
        }
    }
}
