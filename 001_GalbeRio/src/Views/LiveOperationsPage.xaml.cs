/*
 * Shows live operations for a selected site and opens details for a tapped entry. Tapping the site
 * picker pushes a selection list of the view model's Positions sorted by name. Picking one sets
 * SelectedPosition, runs LoadLiveOperationsCommand and pops the list. The refresh button reruns
 * the same command, and a tapped row opens LiveOperationsDetailPage with the tracking item and
 * this page's refresh handler.
 */
using System;
using System.Linq;
using GalbeRio.CustomViews;
using GalbeRio.ViewModels.LiveOperations;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.CustomControls.Control;
using GalbeRio.Common.Models.LiveOperations;
using GalbeRio.Views.Manager.LiveOps;

namespace GalbeRio.Views
{
    public partial class LiveOperationsPage : BaseContentPage
    {
        LiveOperationsViewModel _viewModel;
        public LiveOperationsPage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new LiveOperationsViewModel();
        }

        private void OnSitePickerTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            // Runs on the main thread because it pushes pages; with no positions the tap does
            // nothing.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!(_viewModel.Positions.Any()))
                {
                    return;
                }

                // Positions are sorted by Name and cast to BaseSelectionModel, the type the
                // selection page takes.
                SelectionListViewPage siteListPage = new SelectionListViewPage(_viewModel.Positions.OrderBy(c => c.Name).Cast<BaseSelectionModel>().ToList(), "Select Site");
                siteListPage.MyListView.ItemTapped += async (itemSender, itemTapped) =>
                {
                    var value = itemTapped.Item as PositionModel;
                    _viewModel.SelectedPosition = value;
                    // Loading is started before the list page is popped, so the new site's data is
                    // already requested when this page shows again.
                    _viewModel.LoadLiveOperationsCommand.Execute(null);

                    await Navigation.PopAsync();
                };

                await Navigation.PushAsync(siteListPage);
            });
        }

        void LiveOperationsRefresh_Clicked(object sender, EventArgs e)
        {
            _viewModel.LoadLiveOperationsCommand.Execute(null);
        }

        void ListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            var gpsTrackingInfo = e.Item as MobileGPSTrackingInfo;
            // This page's refresh handler is handed to the detail page so it can reload this list.
            Navigation.PushAsync(new LiveOperationsDetailPage(gpsTrackingInfo, LiveOperationsRefresh_Clicked));
            // Clearing the selection keeps the tapped row from staying highlighted.
            listLiveOps.SelectedItem = null;
        }
    }
}
