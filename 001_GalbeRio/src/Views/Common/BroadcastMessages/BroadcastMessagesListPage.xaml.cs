/*
 * Lists broadcast messages under Inbox and Outbox tabs and is the entry point for reading and
 * writing them. The view model loads messages when the page is built and on every refresh.
 * RefreshButtonTapped is both the Refresh toolbar handler and the reload callback handed to the
 * content page and the compose page, so a deletion or a sent message reloads the list. Tapping a
 * row pushes a BroadcastMessageContentPage. The Add item, offered only to admins and managers,
 * opens WriteBroadcastMessagePage modally.
 */
using GalbeRio.CustomControls.Control;
using PCLStorage;
using FFImageLoading.Forms;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Task = System.Threading.Tasks.Task;
using GalbeRio.ViewModels;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.BroadcastMessage;
using GalbeRio.Helpers;
using GalbeRio.CustomControls;

namespace GalbeRio.Views.Common.BroadcastMessages
{
    public partial class BroadcastMessagesListPage : CustomContentPage
    {
        BroadCastMessageListViewModel _viewModel;

        #region Font size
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
        #endregion
        public BroadcastMessagesListPage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new BroadCastMessageListViewModel();
            ProvideRefreshButton();
            ProvideAddTeamMessageButton();
            NavigationPage.SetBackButtonTitle(this, "Back");
            // The first load runs on a thread-pool thread, so the constructor returns without
            // waiting for it.
            Task.Run(async () =>
            {
                await _viewModel.RequestEmployeeInboxMessages();
            });
        }

        void AddBroadCastMessageHandler(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var addBroadCastMessagePage = new WriteBroadcastMessagePage();
                // Each tap makes a new compose page and a new subscription, so handlers do not
                // accumulate on an old page.
                addBroadCastMessagePage.ReloadBroadcastMessageListEvent += (s, ev) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        RefreshButtonTapped(s, ev);
                    });

                };

                // Wrapping the compose page in its own navigation page lets it push
                // SelectStaffBroadcastMessagePage inside the modal.
                var navPage = new CustomNavigationPage(addBroadCastMessagePage)
                {
                    BarTextColor = App.BarTextColor,
                };
                await Navigation.PushModalAsync(navPage);
            });

        }

        void InboxListViewItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            // A tap with no item does nothing.
            if (e.Item == null)
            {
                return;
            }
            var baseBroadcastMessage = e.Item as BaseBroadcastMessage;
            Device.BeginInvokeOnMainThread(async () =>
            {
                // RefreshButtonTapped is passed along so the content page's view model can reload
                // this list.
                await Navigation.PushAsync(new BroadcastMessageContentPage(baseBroadcastMessage, RefreshButtonTapped));
            });
            Task.Delay(300);
            // Clearing the selection removes the row highlight, so the same row can be tapped
            // again.
            var listView = sender as ListView;
            if (listView != null)
            {
                listView.SelectedItem = null;
            }
        }

        /// <summary>
        /// Switching tabs only sets SelectedTab on the view model; no request is made here.
        /// </summary>
        void InboxTabBarButtonTapped(object sender, EventArgs e)
        {
            _viewModel.SelectedTab = BroadcastMessageTypeTabSelected.Inbox;
        }

        void OutboxTabBarButtonTapped(object sender, EventArgs e)
        {
            _viewModel.SelectedTab = BroadcastMessageTypeTabSelected.Outbox;
        }

        void RefreshButtonTapped(object sender, EventArgs e)
        {
            // The reload is queued onto the main thread, so callers on any thread can use this
            // handler.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await _viewModel.RequestEmployeeInboxMessages();
            });
        }

        void ProvideRefreshButton()
        {
            var refreshButton = new BindableToolbarItem
            {
                Text = "Refresh",
                Icon = (FileImageSource)ImageSource.FromFile("icon_refresh.png"),
                Order = ToolbarItemOrder.Primary,
                Priority = 0,
            };
            ToolbarItems.Add(refreshButton);
            refreshButton.Clicked += RefreshButtonTapped;
        }

        void ProvideAddTeamMessageButton()
        {
            // Users who are not admins or managers get no Add item; because of this early return,
            // IsVisible below is always true when reached.
            if (!UserDefaultsManager.IsAdminOrManager)
            {
                return;
            }
            var addButton = new BindableToolbarItem
            {
                Text = "Add",
                Icon = (FileImageSource)ImageSource.FromFile("icon_add.png"),
                Order = ToolbarItemOrder.Primary,
                Priority = 0,
                IsVisible = UserDefaultsManager.IsAdminOrManager
            };
            addButton.Clicked += AddBroadCastMessageHandler;
            ToolbarItems.Add(addButton);
        }
    }
}
