/*
 * Shows the patrol site list as a tab and builds its view model from the patrol site, patrol
 * activity and dialog services. A tap on a list row, a tap on the current-patrol area, or the view
 * model's NavigateToPatrolFeaturePage event each push a PatrolFeaturePage on the main thread. Each
 * of those pages is given ReloadCurrentPatrolSite so it can ask this page to refetch the patrol
 * activity status. Every search text change reruns the view model's refresh command.
 */
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.CustomControls.Control;
using GalbeRio.ViewModels.PatrolSites;
using GalbeRio.Views.GenericView.TabbedViewBase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ListView = Xamarin.Forms.ListView;
using PatrolSite = GalbeRio.Client.Models.PatrolSites.PatrolSite;
using PatrolActivity = GalbeRio.Client.Models.PatrolSites.PatrolActivity;
using GalbeRio.Common.DependencyService;


namespace GalbeRio.Views.Employee.PatrolSites
{
    public partial class PatrolSiteListPage : TabbedBaseContentView
    {
        /// <summary>
        /// Kept as well as BindingContext so handlers can reach its commands and
        /// CurrentPatrolActivity without casting.
        /// </summary>
        private readonly PatrolSiteListViewModel _viewModel;

        public PatrolSiteListPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, Constants.BACK_BUTTON_TITLE);

            var patrolSiteService = DependencyService.Get<IPatrolSiteService>();
            var patrolActivityService = DependencyService.Get<IPatrolActivityService>();
            var dialogService = DependencyService.Get<IDialogService>();

            BindingContext = _viewModel = new PatrolSiteListViewModel(patrolSiteService, patrolActivityService, dialogService);
            _viewModel.NavigateToPatrolFeaturePage += NavigateToPatrolFeaturePage;

            // LoadList runs the status command with true, whereas the reload callback given to
            // feature pages passes false.
            LoadList = (o, e) =>
            {
                _viewModel.GetPatrolActivityStatus.Execute(true);
            };
        }

        private void NavigateToPatrolFeaturePage(object sender, PatrolActivity patrolActivity)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var route = new PatrolFeaturePage(patrolActivity, ReloadCurrentPatrolSite);
                await Navigation.PushAsync(route);
            });
        }

        private void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            _viewModel.RefreshCommand.Execute(null);
        }

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Tapped items that are not a PatrolSite push nothing.
                if (!(e.Item is PatrolSite item))
                {
                    return;
                }

                var route = new PatrolFeaturePage(item, ReloadCurrentPatrolSite);
                await Navigation.PushAsync(route);

                // Clearing the selection after the push keeps the row from staying highlighted
                // when the user comes back.
                if (sender is ListView lView)
                {
                    lView.SelectedItem = null;
                }
            });
        }

        private void CurrentPatrolSiteGestureRecognizer_OnTapped(object sender, System.EventArgs e)
        {
            
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Opens the feature page for the view model's current activity rather than for a
                // site.
                var route = new PatrolFeaturePage(_viewModel.CurrentPatrolActivity, ReloadCurrentPatrolSite);
                await Navigation.PushAsync(route);
            });
        }
        /// <summary>
        /// Passed to every PatrolFeaturePage this page opens, so those pages can trigger the
        /// refresh.
        /// </summary>
        private void ReloadCurrentPatrolSite(object sender, System.EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                _viewModel.GetPatrolActivityStatus.Execute(false);
            });
        }

        /// <summary>
        /// Runs the same status fetch with true as LoadList does.
        /// </summary>
        private void ReloadPatrolActivityStatus(object o, System.EventArgs e)
        {
            _viewModel.GetPatrolActivityStatus.Execute(true);
        }
    }
}
