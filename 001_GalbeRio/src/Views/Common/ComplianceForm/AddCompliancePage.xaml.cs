/*
 * Hosts the compliance form editor with an AddComplianceViewModel as its binding context, built
 * either from an already submitted compliance or from a template. The page hands the view model a
 * callback that recomputes row heights, listens for the view model's request to leave, and adds a
 * Cancel toolbar item that asks for confirmation first. The hardware back button is swallowed, so
 * those two routes are the only ways out. Both routes go through PopPage, which uses the pop style
 * the caller chose.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Client.Interfaces;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomViews;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;

namespace GalbeRio.Views.Common.ComplianceForm
{
    public partial class AddCompliancePage : BaseContentPage
    {
        AddComplianceViewModel _addComplianceViewModel;
        /// <summary>
        /// Set by the caller and read only by PopPage; it decides whether leaving pops the
        /// navigation stack or the modal stack.
        /// </summary>
        NavigationPopType _navigationPopType;

        /// <summary>
        /// Passed to the view model so rows whose conditional content changes can ask the list to
        /// recompute heights.
        /// </summary>
        public EventHandler ViewCellUpdateHeightHandler;

        public AddCompliancePage(ComplianceSubmitted complianceSubmitted,
                                 NavigationPopType navigationPushType)
        {
            InitializeComponent();
            _navigationPopType = navigationPushType;

            // If condition can't be render automatically, reload list to be recalculate row height
            ViewCellUpdateHeightHandler += (o, e) => { questionListView.ForceNativeTableUpdate(); };

            // The handler is attached first because the view model receives the delegate as it
            // stands at this call. A later += on the field would not reach the view model's copy.
            BindingContext = _addComplianceViewModel = new AddComplianceViewModel(DependencyService.Get<IDialogService>(),
                                                                                  DependencyService.Get<IIncidentReportFormService>(),
                                                                                  false,
                                                                                  ViewCellUpdateHeightHandler,
                                                                                  false,
                                                                                  complianceSubmitted);

            // Both helpers run after the view model exists, since ProvideEventHandlers subscribes
            // to it.
            ProvideEventHandlers();
            ProvideCancelButton();
        }

        /// <summary>
        /// Same setup as the other constructor; only the starting data differs, a template instead
        /// of a submitted compliance.
        /// </summary>
        public AddCompliancePage(ComplianceTemplate complianceTemplate,
                                 NavigationPopType navigationPopType)
        {
            InitializeComponent();
            _navigationPopType = navigationPopType;

            // If condition can't be render automatically, reload list to be recalculate row height
            ViewCellUpdateHeightHandler += (o, e) => { questionListView.ForceNativeTableUpdate(); };

            BindingContext = _addComplianceViewModel = new AddComplianceViewModel(DependencyService.Get<IDialogService>(),
                                                                                  DependencyService.Get<IIncidentReportFormService>(),
                                                                                  false,
                                                                                  ViewCellUpdateHeightHandler,
                                                                                  false,
                                                                                  complianceTemplate);

            ProvideEventHandlers();
            ProvideCancelButton();
        }

        /// <summary>
        /// Returning true marks the press as handled, so the page stays open. Leaving goes through
        /// Cancel or through the view model's pop request.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Disable device back button
            return true;
        }

        void ProvideEventHandlers()
        {
            _addComplianceViewModel.PopNavigationEventHandler += (s, isReloadPrevPage) =>
            {
                // Runs the pop on the UI thread, whichever thread raised the event.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopPage();
                });
            };
        }

        void ProvideCancelButton()
        {
            ToolbarItems.Add(new ToolbarItem(Constants.ACTIONSHEETVIEW_CANCEL, null, async () =>
            {
                // Only a Yes answer leaves; No keeps the page open with its unsaved input.
                if (await DisplayAlert(Constants.ALERTVIEW_WARNING_TITLE, Constants.ALERTVIEW_UNSAVED_DATA_WILL_BE_LOST_MESSAGE, Constants.ALERTVIEW_YES, Constants.ALERTVIEW_NO))
                {
                    await PopPage();
                }
            }));
        }

        async Task PopPage()
        {
            // Pop uses the navigation stack; PopModal and any unrecognised value fall through to
            // the modal pop.
            switch (_navigationPopType)
            {
                case (NavigationPopType.Pop):
                    await Navigation.PopAsync();
                    break;
                case (NavigationPopType.PopModal):
                default:
                    await Navigation.PopModalAsync();
                    break;
            }
        }
    }
}
