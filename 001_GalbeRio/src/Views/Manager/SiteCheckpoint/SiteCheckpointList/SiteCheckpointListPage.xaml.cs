/*
 * Lists checkpoints for either a site position or a patrol site, and lets a manager add or edit
 * NFC checkpoints. Each constructor records which kind of list it shows, builds the matching view
 * model with services from DependencyService, binds it, and adds the toolbar add button. Adding
 * and editing both open a modal page wrapped in a CustomNavigationPage, and that page's success
 * event makes the view model reload its checkpoints. Tapping a row reads the checkpoint mode from
 * the item type that matches the recorded list kind, and QR rows are turned away before any edit
 * page opens.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GalbeRio.UtilityClass.NFC;
using GalbeRio.ViewModels.Checkpoint;
using GalbeRio.Views.Manager.SiteCheckpoint.AddSiteCheckpointNFC;
using GalbeRio.Views.Manager.SiteCheckpoint.UpdateCheckpointNFC;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomViews;

using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.DependencyService;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models.PatrolSites;

using static GalbeRio.Common.Constants;
using GalbeRio.Common.Models;

namespace GalbeRio.Views.Manager.SiteCheckpoint.SiteCheckpointList
{
    public partial class SiteCheckpointListPage : BaseContentPage
    {
        /// <summary>
        /// Set once in each constructor; decides which tapped-item type supplies the checkpoint
        /// mode.
        /// </summary>
        private readonly SiteCheckpointListPageType _siteCheckpointListPageType;
        /// <summary>
        /// Held as the base view model type so the add and edit code serves both list kinds.
        /// </summary>
        private readonly BaseCheckpointListViewModel _viewModel;
        private readonly IDialogService _dialogService;

        public SiteCheckpointListPage(PositionModel selectedPosition)
        {

            // The dialog service is fetched first because the view model built below receives it.
            _dialogService = DependencyService.Get<IDialogService>();
            InitializeComponent();
            _siteCheckpointListPageType = SiteCheckpointListPageType.Site;

            var checkpointListViewModel = new SiteCheckpointListViewModel(selectedPosition, _dialogService, Xamarin.Forms.DependencyService.Get<ISiteLocationService>());
            _viewModel = checkpointListViewModel;
            BindingContext = checkpointListViewModel;

            AddAddButton();

        }

        /// <summary>
        /// Patrol-site variant: the same steps as the position constructor, but with the
        /// patrol-site view model and its checkpoint service.
        /// </summary>
        public SiteCheckpointListPage(GalbeRio.Client.Models.PatrolSites.PatrolSite patrolSite)
        {
            _dialogService = DependencyService.Get<IDialogService>();
            InitializeComponent();
            _siteCheckpointListPageType = SiteCheckpointListPageType.PatrolSite;

            var patrolSiteCheckpointService = Xamarin.Forms.DependencyService.Get<IPatrolSiteCheckpointService>();
            var checkpointListViewModel = new PatrolSiteCheckpointListViewModel(patrolSite,_dialogService, patrolSiteCheckpointService);
            _viewModel = checkpointListViewModel;
            BindingContext = checkpointListViewModel;

            AddAddButton();

        }
        private void AddAddButton()
        {

            // The handler checks NFC in order: first hardware support, then whether it is switched
            // on, and only then opens the add page; each failure shows its own alert and stops.
            ToolbarItems.Add(new ToolbarItem(ADD_BUTTON_TITLE, null, async () =>
            {
                if (!NFCUtility.GetInstance().IsAvailable())
                {
                    await _dialogService.ShowFailedDisplayAlertView("Device does not support NFC Scan.", false);
                    return;
                }
                if (!NFCUtility.GetInstance().IsEnabled())
                {
                    await _dialogService.ShowDisplayAlertView(ALERTVIEW_FAILED_TITLE,
                    "NFC Scan is not enabled", ALERTVIEW_OK, false);
                    return;
                }
                await AddSiteCheckpoint();
            }));
        }

        private async System.Threading.Tasks.Task AddSiteCheckpoint()
        {

            // At most one argument carries ReferenceId: the first for a Site list, the second for
            // a PatrolSite list, with the other null; for any other list type both are null.
            var addCheckpointPage = new AddSiteCheckpointNFCPage(_viewModel.CheckpointListType == CheckpointListType.Site ? _viewModel.ReferenceId : (int?)null, _viewModel.CheckpointListType == CheckpointListType.PatrolSite ? _viewModel.ReferenceId : (int?)null);
            // Reloading on success keeps the list in step with the newly added checkpoint.
            addCheckpointPage.SuccessAddSiteLocationEventHandlder += (o, e) =>
            {
                _viewModel.GetCheckpoints();
            };
            await Navigation.PushModalAsync(new CustomNavigationPage(addCheckpointPage));
        }
        void SiteLocationItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
            // Only the cast matching the item's actual type is non-null; the other is null.
            var siteLocation = e.Item as SiteLocation;
            var patrolSiteLocationCheckpoint = e.Item as PatrolSiteLocationCheckpoint;

            // A mode of exactly "QR" blocks editing; any other value, including a different letter
            // case, goes on to the edit page.
            if ((_siteCheckpointListPageType == SiteCheckpointListPageType.Site ? siteLocation.CheckpointMode : patrolSiteLocationCheckpoint.CheckpointMode).Equals("QR"))
            {
                _dialogService.ShowFailedDisplayAlertView("Unable to Setup QR Checkpoint. Select item with NFC Checkpoint mode.", false);
                return;
            }
            UpdateSiteCheckpoint(siteLocation, patrolSiteLocationCheckpoint);
        }

        private void UpdateSiteCheckpoint(SiteLocation siteLocation, PatrolSiteLocationCheckpoint patrolSiteLocationCheckpoint)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The null-conditional makes the test false for whichever argument is null, so
                // only the non-null item's id is checked; an id of 0 shows the no-record alert.
                if (siteLocation?.SiteID == 0 || patrolSiteLocationCheckpoint?.Id == 0)
                {
                    await _dialogService.ShowFailedDisplayAlertView(NFC_NO_RECORD_AVAILABLE, false);
                    return;
                }

                // The constructor overload is chosen by the view model's list type, the same test
                // the add flow uses.
                UpdateCheckpointNFCPage updateSiteCheckpointPage = _viewModel.CheckpointListType == CheckpointListType.Site ? new UpdateCheckpointNFCPage(siteLocation) : new UpdateCheckpointNFCPage(patrolSiteLocationCheckpoint);

                updateSiteCheckpointPage.SuccessUpdateSiteLocationEventHandlder +=
                              ((o, e) =>
                              {
                                  _viewModel.GetCheckpoints();
                              });

                await Navigation.PushModalAsync(new CustomNavigationPage(updateSiteCheckpointPage));
            });
        }
    }
}
