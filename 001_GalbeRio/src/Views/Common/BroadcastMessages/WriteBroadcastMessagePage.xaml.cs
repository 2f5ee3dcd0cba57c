/*
 * First step of composing a broadcast message, shown inside a modal navigation page. It owns the
 * WriteBroadcastMessageViewModel and shows that view model's alerts. It also relays the view
 * model's reload event as ReloadBroadcastMessageListEvent, which the list page uses to refresh.
 * Next checks the title and body, then pushes a SelectStaffBroadcastMessagePage. That page is made
 * once and reused, so recipients chosen there persist when the user goes back to edit the text.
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
using GalbeRio.CustomViews;
using GalbeRio.CustomControls;

namespace GalbeRio.Views.Common.BroadcastMessages
{
    public partial class WriteBroadcastMessagePage : CustomModalContentPage
    {
        WriteBroadcastMessageViewModel _viewModel;
        SelectStaffBroadcastMessagePage _selectStaffBroadcastMessagePage;

        /// <summary>
        /// A public delegate field rather than an event, so outside code can also assign or invoke
        /// it directly.
        /// </summary>
        public EventHandler ReloadBroadcastMessageListEvent;
        public Color NextButtonBackgroundColor
        {
            get { return App.BlueGreenBgColor; }
        }
        public WriteBroadcastMessagePage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "Back");
            BindingContext = _viewModel = new WriteBroadcastMessageViewModel();
            _viewModel.ShowAlertView += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Oops!", e, "Ok");
                });
            };

            _viewModel.ReloadBroadcastMessageListEvent += (object sender, EventArgs e) =>
            {
                // The sender is replaced by this page and the arguments by null; the list page's
                // handler ignores both.
                ReloadBroadcastMessageListEvent?.Invoke(this, null);
            };
        }

        void CloseButtonHandler(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopModalAsync();
            });
        }

        void NextButtonHandler(object sender, EventArgs e)
        {
            if (!_viewModel.IsTitleBodyValidated())
            {
                return;
            }
            // Created only on the first Next that passes validation, and kept for later ones.
            if (_selectStaffBroadcastMessagePage == null)
            {
                _selectStaffBroadcastMessagePage = new SelectStaffBroadcastMessagePage(_viewModel);
            }
       
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushAsync(_selectStaffBroadcastMessagePage);
            });
        }
    }
}
