/*
 * Second step of composing a broadcast message, where the author picks recipients and sends. It
 * shares the compose page's WriteBroadcastMessageViewModel. The title and body entered there, the
 * employee list and the selections therefore all live in that one object. Alerts raised while
 * sending appear through the compose page's handler. Tapping a row toggles its IsSelected and
 * notifies the view model, and a successful send closes the whole modal flow.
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

namespace GalbeRio.Views.Common.BroadcastMessages
{
    public partial class SelectStaffBroadcastMessagePage : BaseContentPage
    {
        WriteBroadcastMessageViewModel _viewModel;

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
        #endregion
        public Color SaveButtonBackgroundColor
        {
            get { return App.BlueGreenBgColor; }
        }
        public SelectStaffBroadcastMessagePage(WriteBroadcastMessageViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = _viewModel = viewModel;

            // Employees must already exist. The list is fetched only while it is empty, so
            // returning to this reused page keeps earlier selections.
            Task.Run(async () =>
            {
                if (_viewModel.Employees.Count == 0)
                {
                    await _viewModel.GetActiveEmployees();
                }
            });
        }

        void Handle_Clicked(object sender, System.EventArgs e)
        {
            // PopModalAsync removes the modal navigation page this page sits in, closing the
            // compose flow without sending.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopModalAsync();
            });
        }

        void SelectAllButton_Clicked(object sender, System.EventArgs e)
        {
            _viewModel.SetAllEmployeesSelected();
        }

        void SendButtonHandler(object sender, EventArgs e)
        {
            Task.Run(async () =>
            {
                // The send runs off the main thread; if it fails, the page stays open with its
                // selections intact.
                var sentSuccessfully = await _viewModel.SendBroadcastMessage();
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (sentSuccessfully)
                    {
                        await Navigation.PopModalAsync();
                    }
                });
            });
        }

        void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }
            var empModel = e.Item as BroadCastEmployeeModel;
            // Toggling and then calling SelectedEmployeesChanged lets the view model recompute
            // whatever depends on the selection.
            empModel.IsSelected = !empModel.IsSelected;
            _viewModel.SelectedEmployeesChanged();
            Task.Delay(500);
            var listView = sender as ListView;
            if (listView != null)
            {
                listView.SelectedItem = null;
            }
        }
    }
}
