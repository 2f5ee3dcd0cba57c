/*
 * Lists the employee's daily occurrence reports for a chosen week and sends the Add action to the
 * right next step based on the employee's status. Three sources lead to the same two outcomes: the
 * view model's resend request, the Add tap, and incident-report success or failure messages either
 * reopen the cached failed report or refresh the failed-report banner. Report forms opened from
 * here are shown modally, and their upload notification refreshes that banner. Tapping a listed
 * report pushes its detail page in non-manager mode.
 */
using System;
using Xamarin.Forms;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using GalbeRio.Views.Common.ComplianceForm;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;
using GalbeRio.Views.Common.DailyOccurenceLog.ViewModel;
using GalbeRio.Client.Interfaces;

namespace GalbeRio.Views.Common.DailyOccurenceLog.View
{
    public partial class EmployeeDigitalOccurenceLogPage : BaseContentPage
    {
        EmployeeDigitalOccurenceLogViewModel _viewModel;
        /// <summary>
        /// This is fetched before InitializeComponent, so the view model and the clocked-out alert
        /// in Add_Clicked use the same instance.
        /// </summary>
        IDialogService _dialogService;

        public EmployeeDigitalOccurenceLogPage()
        {
            _dialogService = DependencyService.Get<IDialogService>();
            InitializeComponent();
            BindingContext = _viewModel = new EmployeeDigitalOccurenceLogViewModel(DependencyService.Get<IDigitalOccurenceService>(), _dialogService, DependencyService.Get<IIncidentReportFormService>(), DependencyService.Get<IEmployeeService>());
            _viewModel.InitialLoad();
            ProvideCallback();
        }

        void ResendReport()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // This reopens the cached report. The cast requires the cache to hold a
                // ComplianceSubmitted, otherwise it throws InvalidCastException.
                var cachedReport = (ComplianceSubmitted)await CachedData.Instance.CachedIncidentReport.OccurrenceReport();
                var addDigitalOccurrencePage = new AddDigitalOccurrencePage(cachedReport, NavigationPopType.PopModal);
                addDigitalOccurrencePage.DOLUploadHandler += (o, e) => 
                {
                    // This makes the same banner call as the success message below. The
                    // failure-message path leaves out uncheckFailedReport and so uses the method's
                    // default.
                    _viewModel.CheckFailedReportBanner(uncheckFailedReport:true);
                };
                await Navigation.PushModalAsync(new CustomNavigationPage(addDigitalOccurrencePage));
            });
        }

        /// <summary>
        /// Provide callback to latest compliance service update. Using MessagingCenter.
        /// </summary>
        void ProvideCallback()
        {
            _viewModel.ResendFailedReportHandler += async (o, e) =>
            {
                ResendReport();
            };
            Appearing += (o, e) =>
            {
                // Subscriptions exist only while the page is visible, so messages sent while
                // another page covers it are not handled here. The generic types must match the
                // ones the sender uses, or the callback never fires.
                MessagingCenter.Subscribe<object, Compliance>(this, Constants.MessagingCenterKey.IncidentReportSuccessUI.ToString(), async (sender, compliance) =>
                {
                    _viewModel.CheckFailedReportBanner(uncheckFailedReport: true);
                });
                MessagingCenter.Subscribe<object, int>(this, Constants.MessagingCenterKey.IncidentReportFailedUI.ToString(), async (sender, compliance) =>
                {
                    _viewModel.CheckFailedReportBanner();
                });
            };
            // The page subscribes again on every appear, so removing both keys on every disappear
            // stops callbacks while the page is hidden.
            Disappearing += (o, e) =>
            {
                MessagingCenter.Unsubscribe<object, Compliance>(this, Constants.MessagingCenterKey.IncidentReportSuccessUI.ToString());
                MessagingCenter.Unsubscribe<object, int>(this, Constants.MessagingCenterKey.IncidentReportFailedUI.ToString());
            };
        }

        void Add_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var employeeState = await _viewModel.GetAddDOLStatus();
                // Any status not matched below does nothing and shows no message.
                switch (employeeState)
                {
                    case EmployeeStatus.Resend:
                        ResendReport();
                        break;
                    case EmployeeStatus.SiteList:
                        var sitePage = new ComplianceSitePage(true, true);
                        await Navigation.PushModalAsync(new CustomNavigationPage(sitePage));
                        break;
                    case EmployeeStatus.ClockInRequired:
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_COMPLIANCE_EMPLOYEE_STATUS_CLOCKED_OUT_MESSAGE, false);
                        break;
                    case EmployeeStatus.DOLTemplate:
                        // The template is awaited before the page is built, so the form opens
                        // already bound to it.
                        var digitalOccurrencePage = new AddDigitalOccurrencePage(await _viewModel.GetDigitalOccurrenceTemplate(), NavigationPopType.PopModal);
                        digitalOccurrencePage.DOLUploadHandler += (o, args) => 
                        {
                            _viewModel.CheckFailedReportBanner(uncheckFailedReport: true);
                        };
                        await Navigation.PushModalAsync(new CustomNavigationPage(digitalOccurrencePage));

                        break;
                }
            });
        }

        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item;

            // Rows of any other type are ignored. The detail page is opened with isManager false,
            // which differs from its default of true.
            if (!(item is ManagerDigitalOccurenceItemViewModel digitalOccurenceItemViewModel))
                return;

            // The selection is cleared right after navigation is queued, so the same row can be
            // tapped again on return.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushAsync(new ManagerDigitalOccurenceDetailPage(digitalOccurenceItemViewModel,false));
            });

            ((Xamarin.Forms.ListView)sender).SelectedItem = null;
        }

        /// <summary>
        ///1. Retrieve the selected date from the weekpickerview events.
        ///2. Update the start and end date values in the viewmodel.
        ///3. Execute the refresh command so that only the relevant data is fetched.
        /// </summary>
        public void WeekPickerView_DateSelectedEventHandler(object sender, CustomViews.WeekPickerViewCallBackResult e)
        {
            _viewModel.SelectedEndDate = e.EndWeekDateTime;
            _viewModel.SelectedStartDate = e.StartWeekDateTime;
            _viewModel.RefreshCommand.Execute(null);
        }
    }
}
