/*
 * Code-behind for the manager's occurrence log list, which builds its view model from
 * dependency-service lookups and loads the list with that view model's current filter. It opens
 * report details from list taps, shows a status filter and starts new or resent reports from the
 * add button. A banner for a failed report is updated through messages that the page listens for
 * only while it is on screen, and through upload callbacks from the add page. The filter appears
 * as an in-page overlay on Android and as a popup on other platforms, so showing and dismissing
 * must take the same platform branch.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Services;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Interfaces;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomViews;
using GalbeRio.Views.Common.ComplianceForm;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;
using GalbeRio.Views.Common.DailyOccurenceLog.ViewModel;
using GalbeRio.Helpers;

namespace GalbeRio.Views.Common.DailyOccurenceLog.View
{
    public partial class ManagerDigitalOccurenceLogPage : BaseContentPage
    {
        /// <summary>
        /// Kept as a typed field because the handlers below call members that BindingContext alone
        /// would not expose.
        /// </summary>
        private ManagerDigitalOccurenceLogViewModel _occurenceViewModel;
        private readonly ICustomPopUpService _customPopUpService;
        /// <summary>
        /// Android-only overlay, created on the first filter request and then hidden or shown again
        /// rather than rebuilt.
        /// </summary>
        private AbsoluteLayout FilterView;

        public ManagerDigitalOccurenceLogPage()
        {
            // Looked up before InitializeComponent, so the service is ready before any handler can
            // use it.
            _customPopUpService = DependencyService.Get<ICustomPopUpService>();
            InitializeComponent();
            BindingContext = _occurenceViewModel = new ManagerDigitalOccurenceLogViewModel(
                                                         occurenceService:DependencyService.Get<IDigitalOccurenceService>(),
                                                         dialogService: DependencyService.Get<IDialogService>(),
                                                         incidentReportFormService: DependencyService.Get<IIncidentReportFormService>(),
                                                         employeeService: DependencyService.Get<IEmployeeService>());

            // The first load uses whatever filter the view model already holds, the same object
            // the filter view is later given to edit.
            _occurenceViewModel.Reload(_occurenceViewModel.ReportFilter);
            ProvideCallback();
        }

        void ProvideCallback()
        {
            // Lets the view model's resend command open the resend page, which needs this page's
            // Navigation.
            _occurenceViewModel.ResendFailedReportHandler += async (o, e) =>
            {
                ResendReport();
            };

            // Subscribing on Appearing and unsubscribing on Disappearing means messages only
            // change the banner while this page is visible, and subscriptions do not pile up
            // across visits.
            Appearing += (o, e) =>
            {
                MessagingCenter.Subscribe<object, Compliance>(
                    this,
                    Constants.MessagingCenterKey.IncidentReportSuccessUI.ToString(),
                    async (sender, compliance) =>
                    {
                        // A successful upload passes true, which hides the banner.
                        _occurenceViewModel.CheckFailedReportBanner(true);
                });

                MessagingCenter.Subscribe<object, int>(
                    this,
                    Constants.MessagingCenterKey.IncidentReportFailedUI.ToString(),
                    async (sender, compliance) =>
                    {
                        // A failed upload calls the check with no argument, so the cached report
                        // is read again and shown in the banner.
                        _occurenceViewModel.CheckFailedReportBanner();
                });
            };

            Disappearing += (o, e) =>
            {
                // The type arguments and keys must match the Subscribe calls exactly, or the
                // subscriptions stay active.
                MessagingCenter.Unsubscribe<object, Compliance>(
                   this,
                   Constants.MessagingCenterKey.IncidentReportSuccessUI.ToString());

                MessagingCenter.Unsubscribe<object, int>(
                   this,
                   Constants.MessagingCenterKey.IncidentReportFailedUI.ToString());
            };
        }

        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item;
            ManagerDigitalOccurenceItemViewModel itemviewmodel = item as ManagerDigitalOccurenceItemViewModel;
            // Taps on anything other than an item view model are ignored.
            if (itemviewmodel == null)
                return;
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The second argument is passed as true for every report opened from this list.
                ManagerDigitalOccurenceDetailPage detailPage = new ManagerDigitalOccurenceDetailPage(itemviewmodel, true);
                await Navigation.PushAsync(detailPage);
            });
            // Clearing the selection runs straight away, before the queued push, so the row loses
            // its highlight while the detail page opens.
            var listView = (ListView)sender;
            listView.SelectedItem = null;
        }

        /// <summary>
        /// Applying a filter closes the view and reloads the list with the filter the view sends;
        /// closing it only dismisses the view.
        /// </summary>
        void ProvideFilterCallback(ManagerIncidentReportStatusFilterContentView securityLicenseFilter)
        {
            securityLicenseFilter.ApplyStatusFilter += (o, e) =>
            {
                DismissFilterView();
                _occurenceViewModel.Reload(e);
            };

            securityLicenseFilter.CloseStatusFilter += (o, e) =>
            {
                DismissFilterView();
            };
        }

        void DismissFilterView()
        {
            // Must match the branch in ToolbarItem_Clicked: Android hides the overlay it added,
            // other platforms close the popup they showed.
            if (Device.RuntimePlatform == Device.Android)
            {
                FilterView.IsVisible = false;
            }
            else
            {
                _customPopUpService.DismissDialogView();
            }

        }

        void ProvideAndroidView(ManagerIncidentReportStatusFilterContentView managerFilter)
        {
            if (FilterView != null)
            {
                FilterView.IsVisible = true;
            }
            else
            {
                // The overlay is a full-size layout holding a half-transparent black backdrop with
                // the filter view on top.
                AbsoluteLayout absoluteLayout = new AbsoluteLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };


                BoxView backGround = new BoxView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Black,
                    Opacity = 0.5
                };

                // Proportional flags with bounds 0,0,1,1 make each child fill its parent at any
                // screen size.
                AbsoluteLayout.SetLayoutFlags(backGround, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(backGround, new Rectangle(0f, 0f, 1f, 1f));

                AbsoluteLayout.SetLayoutFlags(managerFilter, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(managerFilter, new Rectangle(0f, 0f, 1f, 1f));

                absoluteLayout.Children.Add(backGround);
                absoluteLayout.Children.Add(managerFilter);

                AbsoluteLayout.SetLayoutFlags(absoluteLayout, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(absoluteLayout, new Rectangle(0f, 0f, 1f, 1f));

                FilterView = absoluteLayout;

                // ParentContainer is defined in the page's XAML; adding the overlay last puts it
                // above the list.
                ParentContainer.Children.Add(absoluteLayout);

            }
        }

        void ToolbarItem_Clicked(object sender, System.EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {

                // A new filter view is made on each tap and loaded with the view model's current
                // filter, for the digital occurrence report type.
                ManagerIncidentReportStatusFilterContentView securityLicenseFilter =
                        new ManagerIncidentReportStatusFilterContentView();

                var filter = _occurenceViewModel.ReportFilter;

                securityLicenseFilter.LoadData(filter, ReportType.DigitalOccurence);

                ProvideFilterCallback(securityLicenseFilter);

                if (Device.RuntimePlatform == Device.Android)
                {
                    ProvideAndroidView(securityLicenseFilter);
                }
                else
                {
                    _customPopUpService.ShowDialogView(securityLicenseFilter);
                }
            });
        }

        void Add_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The returned status picks what the add button opens; any status other than the
                // three cases below does nothing.
                EmployeeStatus employeeStatus = await _occurenceViewModel.GetAddDOLStatus();

                switch (employeeStatus)
                {
                    case EmployeeStatus.Resend:
                        {
                            ResendReport();
                        }
                        break;
                    case EmployeeStatus.DOLTemplate:
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                // Needs the clock-in data stored by GetEmployeeStatus, and
                                // receives null if loading the template fails.
                                var digitalOccurrenceTemplate = await _occurenceViewModel.GetDigitalOccurrenceTemplate();

                                AddDigitalOccurrencePage addDigitalOccurrencePage =
                                new AddDigitalOccurrencePage(digitalOccurrenceTemplate, NavigationPopType.PopModal);

                                // After an upload from the new report, the failed-report banner is
                                // hidden.
                                addDigitalOccurrencePage.DOLUploadHandler += (o, args) =>
                                {
                                    _occurenceViewModel.CheckFailedReportBanner(true);
                                };

                                // The new-report page is wrapped in a navigation page, as is the
                                // resend page below.
                                await Navigation.PushModalAsync(new CustomNavigationPage(addDigitalOccurrencePage));
                            });
                        }
                        break;
                    case EmployeeStatus.SiteList:
                        {
                            // With no template to offer, the user picks a site in a modal site
                            // page; both flags are passed as true.
                            ComplianceSitePage addDigitalOccurrencePage = new ComplianceSitePage(true, true);
                            await Navigation.PushModalAsync(new CustomNavigationPage(addDigitalOccurrencePage));
                        }
                        break;
                }
            });
        }

        void ResendReport()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The failed report cached on the device is opened again in the add page so it can
                // be sent once more.
                var incidentReport = await CachedData.Instance.CachedIncidentReport.OccurrenceReport();

                AddDigitalOccurrencePage addDigitalOccurrencePage =
                    new AddDigitalOccurrencePage((ComplianceSubmitted)incidentReport, NavigationPopType.PopModal);

                // As with a new report, an upload from the resent one hides the banner.
                addDigitalOccurrencePage.DOLUploadHandler += (o, e) =>
                {
                    _occurenceViewModel.CheckFailedReportBanner(true);
                };

                await Navigation.PushModalAsync(new CustomNavigationPage(addDigitalOccurrencePage));
            });
        }
    }
}
