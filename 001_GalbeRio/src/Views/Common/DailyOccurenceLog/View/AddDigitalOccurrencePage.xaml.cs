/*
 * Shows the form for filling in a daily occurrence report, either new from a template or filled in
 * from an already submitted report. Both constructors wire the same pieces: a height refresh that
 * the view model triggers when a cell changes size, a Cancel toolbar button that asks for
 * confirmation, and a close event from the view model that can first notify the caller through
 * DOLUploadHandler. Every close goes through PopPage, which pops normally or modally as the caller
 * chose at construction.
 */
using System;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomViews;
using GalbeRio.Views.Common.DailyOccurenceLog.ViewModel;

namespace GalbeRio.Views.Common.DailyOccurenceLog.View
{
    public partial class AddDigitalOccurrencePage : BaseContentPage
    {
        AddDigitalOccurrenceViewModel _viewModel;
        /// <summary>
        /// Each constructor subscribes to this before passing it to the view model. Delegates are
        /// immutable, so the view model keeps the value it was given and would not see handlers
        /// added to this field later.
        /// </summary>
        public EventHandler ViewCellUpdateHeightHandler;
        /// <summary>
        /// This is raised with a null sender and null arguments, and only when the view model
        /// closes the page and asks for the previous page to be reloaded.
        /// </summary>
        public EventHandler DOLUploadHandler;
        NavigationPopType _navigationPopType;

        public AddDigitalOccurrencePage(ComplianceTemplate template, NavigationPopType navigationPopType)
        {
            InitializeComponent();
            _navigationPopType = navigationPopType;

            ViewCellUpdateHeightHandler += (o, e) =>
            {
                questionListView.ForceNativeTableUpdate();
            };

            BindingContext = _viewModel = new AddDigitalOccurrenceViewModel(DependencyService.Get<IDialogService>(), DependencyService.Get<IIncidentReportFormService>(), false, ViewCellUpdateHeightHandler, false, template);
            ProvideCancelButton();
            _viewModel.PopNavigationEventHandler += (s, isReloadPrevPage) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (isReloadPrevPage)
                        DOLUploadHandler?.Invoke(null, null);
                    await PopPage();
                });
            };
        }

        public AddDigitalOccurrencePage(ComplianceSubmitted complianceSubmitted, NavigationPopType navigationPopType)
        {
            InitializeComponent();
            _navigationPopType = navigationPopType;

            ViewCellUpdateHeightHandler += (o, e) =>
            {
                questionListView.ForceNativeTableUpdate();
            };

            BindingContext = _viewModel = new AddDigitalOccurrenceViewModel(DependencyService.Get<IDialogService>(), DependencyService.Get<IIncidentReportFormService>(), false, ViewCellUpdateHeightHandler, false, complianceSubmitted);
            ProvideCancelButton();
            _viewModel.PopNavigationEventHandler += (s, isReloadPrevPage) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (isReloadPrevPage)
                        DOLUploadHandler?.Invoke(null, null);
                    await PopPage();
                });
            };
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true blocks the hardware back button, so the page can only close through
            // the confirmed Cancel or the view model's close event.
            return true;
        }

        void ProvideCancelButton()
        {
            ToolbarItems.Add(new ToolbarItem(Constants.ACTIONSHEETVIEW_CANCEL, null, async () =>
            {
                if (await DisplayAlert(Constants.ALERTVIEW_WARNING_TITLE, Constants.ALERTVIEW_UNSAVED_DATA_WILL_BE_LOST_MESSAGE, Constants.ALERTVIEW_YES, Constants.ALERTVIEW_NO))
                {
                    await PopPage();
                }
            }));
        }

        async System.Threading.Tasks.Task PopPage()
        {
            if (_navigationPopType == NavigationPopType.Pop)
            {
                await Navigation.PopAsync();
                return;
            }
            await Navigation.PopModalAsync();
        }
    }
}
