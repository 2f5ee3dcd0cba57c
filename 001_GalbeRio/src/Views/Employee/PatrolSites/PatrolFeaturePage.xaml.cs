/*
 * Hosts a patrol site's view model and turns its navigation events into pages. The two public
 * constructors feed one private one: either a site with an optional runsheet visit id and no
 * session id, or a running patrol activity that supplies its site, or a stub holding only the site
 * id, with its session and visit ids. Incident call-out pages pushed from here report back by
 * running StartPatrolCommand or EndIncidentCallOutCommand on the view model. A
 * PatrolActivityChangedHandler event is passed on to the opener's reload handler. Each navigation
 * is queued with Device.BeginInvokeOnMainThread, so it runs on the UI thread whichever thread
 * raised the event.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomViews;
using GalbeRio.CustomViews.QRScan;
using GalbeRio.UtilityClass.NFC;
using GalbeRio.ViewModels.Nfc;
using GalbeRio.ViewModels.PatrolSites;
using GalbeRio.Views.Common.NFCScan;

namespace GalbeRio.Views.Employee.PatrolSites
{
    /// <summary>
    /// One patrol site and the patrol on it. The reload handler given by the opener is raised
    /// whenever a patrol starts or ends.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatrolFeaturePage : BaseContentPage
    {
        private readonly PatrolFeatureViewModel _viewModel;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// Invoked with a null sender and null args, so the opener gets only a signal to reload.
        /// </summary>
        private readonly EventHandler _reloadEventHandler;

        /// <summary>
        /// Opens a site, or a visit of a runsheet when the visit id is given.
        /// </summary>
        public PatrolFeaturePage(PatrolSite patrolSite, EventHandler reloadEventHandler, int? runsheetSessionVisitId = null)
            : this(patrolSite, reloadEventHandler, null, runsheetSessionVisitId)
        {
        }

        /// <summary>
        /// Opens the site of a patrol in progress.
        /// </summary>
        public PatrolFeaturePage(PatrolActivity patrolActivity, EventHandler reloadEventHandler)
            : this(patrolActivity.PatrolSite ?? new PatrolSite { Id = patrolActivity.PatrolSiteId }, reloadEventHandler,
                   patrolActivity.RunsheetSessionId, patrolActivity.RunsheetSessionVisitId)
        {
        }

        /// <summary>
        /// Both public constructors end here; the site-based one always passes a null runsheet
        /// session id.
        /// </summary>
        private PatrolFeaturePage(PatrolSite patrolSite, EventHandler reloadEventHandler, int? runsheetSessionId, int? runsheetSessionVisitId)
        {
            InitializeComponent();
            // Sets the back button label shown on pages pushed from this one.
            NavigationPage.SetBackButtonTitle(this, Constants.BACK_BUTTON_TITLE);

            _dialogService = DependencyService.Get<IDialogService>();
            _reloadEventHandler = reloadEventHandler;

            // The page and the view model share one dialog service instance.
            BindingContext = _viewModel = new PatrolFeatureViewModel(patrolSite, runsheetSessionId, runsheetSessionVisitId,
                                                                     DependencyService.Get<IPatrolSiteService>(),
                                                                     DependencyService.Get<IPatrolActivityService>(),
                                                                     DependencyService.Get<ICompanyService>(),
                                                                     _dialogService);

            _viewModel.NavigateToIncidentCallOutPage += NavigateToIncidentCallOutPage;
            _viewModel.NavigateToIncidentCallOutEndShiftPage += NavigateToIncidentCallOutEndShiftPage;
            _viewModel.NavigateToScanCheckpointPage += NavigateToScanCheckpointPage;
            _viewModel.NavigateToContactPage += NavigateToContactPage;
            _viewModel.PatrolActivityChangedHandler += (o, e) => _reloadEventHandler?.Invoke(null, null);
        }

        private void NavigateToIncidentCallOutPage(object sender, int? docketNumber)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var incidentCallOutPage = new IncidentCallOutPage(docketNumber);
                incidentCallOutPage.ProceedEventHandler += (o, incidentCallout) =>
                {
                    // Proceeding starts the patrol with the call-out details entered on the modal
                    // page.
                    _viewModel.StartPatrolCommand.Execute(incidentCallout);
                };
                await Navigation.PushModalAsync(incidentCallOutPage);
            });
        }

        private void NavigateToIncidentCallOutEndShiftPage(object sender, PatrolActivity patrolActivity)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The end page gets the site's expected time on site along with the activity being
                // ended.
                var endShiftPage = new IncidentCallOutEndShiftPage(patrolActivity, _viewModel.PatrolSite.ExpectedTimeOnSite);
                endShiftPage.ProceedEventHandler += (o, incidentCallout) =>
                {
                    _viewModel.EndIncidentCallOutCommand.Execute(incidentCallout);
                };
                await Navigation.PushModalAsync(endShiftPage);
            });
        }

        /// <summary>
        /// An NFC scan needs the device to support NFC and have it turned on.
        /// </summary>
        private void NavigateToScanCheckpointPage(object sender, string scanOption)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // A QR scan needs no device check; any other option is treated as an NFC scan.
                if (scanOption == Constants.SCAN_QR)
                {
                    await Navigation.PushModalAsync(new CustomNavigationPage(new QRScanPage(QrScanPageType.PatrolSite)));
                    return;
                }

                // Missing NFC hardware and NFC switched off get separate alerts; the scan page
                // opens only when both checks pass.
                if (!NFCUtility.GetInstance().IsAvailable())
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.NFC_NOT_AVAILABLE, false);
                    return;
                }

                if (!NFCUtility.GetInstance().IsEnabled())
                {
                    await _dialogService.ShowFailedDisplayAlertView(Constants.NFC_NOT_ENABLED, false);
                    return;
                }

                await Navigation.PushModalAsync(new CustomNavigationPage(new NFCScanPage(NfcScanType.PatrolSite)));
            });
        }

        private void NavigateToContactPage(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Contacts are pushed onto the stack, not shown modally, so going back returns to
                // this page.
                await Navigation.PushAsync(new PatrolSiteContactPage(_viewModel.PatrolSite));
            });
        }
    }
}
