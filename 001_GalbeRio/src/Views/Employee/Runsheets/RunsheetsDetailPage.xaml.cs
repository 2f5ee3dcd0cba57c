/*
 * Shows one runsheet session's visits inside a tabbed view and lets the user open the patrol site
 * behind a visit. The constructor builds the view model from the session and services taken from
 * the dependency service, and that view model is also the binding context. Tapping an open visit
 * pushes a patrol feature page and passes it ReloadData, which fetches the current session again
 * and then fires the slider reload handler. The two setter methods forward handlers from the
 * hosting page into the view model, which the constructor has already created.
 */
using System;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.Runsheet;
using GalbeRio.Views.Employee.PatrolSites;
using GalbeRio.ViewModels.Runsheets;
using GalbeRio.Views.GenericView.TabbedViewBase;
using Xamarin.Forms;
using GalbeRio.Client.Models.PatrolSites;

namespace GalbeRio.Views.Employee.Runsheets
{
    public partial class RunsheetsDetailPage : TabbedBaseContentView
    {
        public EventHandler RedirectToRunsheetListPage;
        /// <summary>
        /// Created once in the constructor. The setter methods and ReloadData all read and write
        /// this same instance.
        /// </summary>
        private readonly RunsheetDetailViewModel _viewModel;

        public RunsheetsDetailPage(RunsheetSession runsheetSession)
        {
            InitializeComponent();

            IRunsheetService runsheetService = DependencyService.Get<IRunsheetService>();
            IDialogService dialogService = DependencyService.Get<IDialogService>();

            BindingContext = _viewModel = new RunsheetDetailViewModel(runsheetSession, runsheetService, dialogService);

            // Gives the tabbed base view the same refresh that patrol feature pages call back
            // into, so both paths reload the same way.
            LoadList = ReloadData;
        }

        public void SetRedirectToRunsheetListEventHandler(EventHandler eventHandler)
        {
            _viewModel.RedirectToRunsheetListPage = eventHandler;
        }

        public void SetReloadRunsheetSliderDetailEventHandler(EventHandler eventHandler)
        {
            _viewModel.ReloadRunsheetSliderDetailEventHandler = eventHandler;
        }

        void CustomListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var customListView = sender as ListView;
            if (customListView != null)
            {
                // Clearing the selection removes the row highlight, so the same visit can be
                // tapped again.
                customListView.SelectedItem = null;
            }

            RunsheetSessionVisit visit = e.Item as RunsheetSessionVisit;
            // Only visits whose status is exactly "NotStarted" or "InProgress" open a page. The
            // string comparison is case-sensitive, and any other status returns without
            // navigating.
            if (!visit.Status.Equals("NotStarted") && !visit.Status.Equals("InProgress"))
            {
                return;
            }
            // The patrol site is built from the visit's id and name alone; no other site fields
            // are filled in.
            PatrolSite patrolSite = new PatrolSite
            {
                Id = visit.PatrolSiteId,
                Name = visit.PatrolSiteName
            };
            // ReloadData goes with the visit id, so the patrol page can refresh this list when its
            // work is done.
            Navigation.PushAsync(new PatrolFeaturePage(patrolSite, ReloadData, visit.RunsheetSessionVisitId));
        }

        void ReloadData(object sender, EventArgs e)
        {
            // The await makes the slider handler fire only after the session request has finished.
            // If no slider handler was set, the null-conditional call does nothing.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await _viewModel.RequestCurrentRunsheetSession();

                _viewModel.ReloadRunsheetSliderDetailEventHandler?.Invoke(null, null);
            });
        }
    }
}
