/*
 * Shows a manager's incident report list inside a tab and binds it to either a site or a patrol
 * view model, chosen once from the constructor's report type. Loading, caching subscription,
 * search text, row taps and filter apply all branch on that stored type and forward to whichever
 * view model was created. The view models request navigation by raising events that carry a page,
 * and each page is pushed modally inside a custom navigation page on the main thread. The filter
 * toolbar item builds a status filter view seeded with the current filter. Android shows it as an
 * overlay inside the tab's layout, other platforms show it through the popup service, and applying
 * it reloads the list.
 */
using System;

using Xamarin.Forms;

using GalbeRio.CustomViews;

using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;

using GalbeRio.Helpers;
using GalbeRio.Common.Interfaces;

using GalbeRio.Client.Interfaces;
using GalbeRio.CustomControls.Control;

using GalbeRio.Views.GenericView.TabbedViewBase;

namespace GalbeRio.Views.Common.ComplianceForm
{
    public partial class ManagerIncidentReportList : TabbedBaseContentView
    {
        /// <summary>
        /// Android-only dimmed overlay that holds the filter; it stays null until the filter is
        /// first opened, then it is kept and toggled by visibility.
        /// </summary>
        AbsoluteLayout FilterView;

        /// <summary>
        /// Passed to both view models so they can request a report page; the handler added in the
        /// constructor pushes that page modally.
        /// </summary>
        public EventHandler<BaseContentPage> NavigateToAddOrUpdateReport;

        /// <summary>
        /// Only one of these two view models is assigned, matching _reportType; the other stays
        /// null.
        /// </summary>
        ManagerIncidentReportSiteViewModel _siteViewModel;
        ManagerIncidentReportPatrolViewModel _patrolViewModel;

        readonly ICustomPopUpService _customPopUpService;

        ReportType _reportType;

        public ManagerIncidentReportList(ReportType reportType)
        {
            _customPopUpService = DependencyService.Get<ICustomPopUpService>();

            InitializeComponent();

            _reportType = reportType;
            NavigateToAddOrUpdateReport += (o, reportPage) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PushModalAsync(new CustomNavigationPage(reportPage));
                });
            };

            // Any report type other than Site, including All, falls into the patrol branch.
            if (_reportType == ReportType.Site)
            {
                BindingContext = _siteViewModel = new ManagerIncidentReportSiteViewModel(NavigateToAddOrUpdateReport,
                        DependencyService.Get<IIncidentReportFormService>(), DependencyService.Get<GalbeRio.Common.DependencyService.IDialogService>(),
                                                                                         DependencyService.Get<IEmployeeService>());
                // Only the site view model gets the extra handlers for site-list and template
                // navigation.
                ProvideSiteCallback(_siteViewModel);
            }
            else
            {
                BindingContext = _patrolViewModel = new ManagerIncidentReportPatrolViewModel(NavigateToAddOrUpdateReport,
                        DependencyService.Get<IIncidentReportFormService>(), DependencyService.Get<GalbeRio.Common.DependencyService.IDialogService>());
            }

            PrimaryToolbarItemCallback += (o, baseContentView) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    ManagerIncidentReportStatusFilterContentView managerFilter
                        = new ManagerIncidentReportStatusFilterContentView();

                    // Seeds the new filter view with the active filter, so reopening it shows the
                    // last applied choices.
                    IncidentReportFilter filterToLoad
                        = (_reportType == ReportType.Site) ? _siteViewModel.ReportFilter : _patrolViewModel.ReportFilter;

                    managerFilter.LoadData(filterToLoad, reportType);
                    // A fresh filter view is built on each tap, so its apply and close handlers
                    // are wired again here each time.
                    ProvideFilterCallback(managerFilter);

                    if (Device.RuntimePlatform == Device.Android)
                    {
                        // The cast assumes the host passes its AbsoluteLayout as the callback
                        // argument; any other layout type throws InvalidCastException.
                        ProvideAndroidView((AbsoluteLayout)baseContentView, managerFilter);
                    }
                    else
                    {
                        _customPopUpService.ShowDialogView(managerFilter);
                    }
                });
            };
            SecondaryToolbarItemCallback += (o, baseContentView) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _siteViewModel.AddReport();
                });
            };

            // Subscribing on appear and unsubscribing on disappear keeps the caching callback
            // active only while this tab is visible.
            ProvideCachingCallback(_reportType);

            // The tab host asks its content to load when the tab is shown.
            LoadList += (o, e) =>
            {
                // Reload reuses the view model's own current filter, so returning to the tab keeps
                // the filter last applied.
                if (_reportType == ReportType.Site)
                {
                    _siteViewModel.Reload(_siteViewModel.ReportFilter, ReportType.All);
                    return;
                }
                _patrolViewModel.Reload(_patrolViewModel.ReportFilter, ReportType.All);
            };
        }

        void ProvideSiteCallback(ManagerIncidentReportSiteViewModel _siteViewModel)
        {
            _siteViewModel.NavigateToSiteList += (o, siteListPage) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PushModalAsync(new CustomNavigationPage(siteListPage));
                });
            };

            _siteViewModel.NavigateToReportTemplate += (o, templateListPage) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PushModalAsync(new CustomNavigationPage(templateListPage));
                });
            };
        }

        void ProvideCachingCallback(ReportType _reportType)
        {
            OnPageAppear += (o, e) =>
            {
                // The parameter shadows the field and holds the same value passed from the
                // constructor.
                if (_reportType == ReportType.Site)
                {
                    _siteViewModel.SubscribeCachingCallback();
                    return;
                }
                _patrolViewModel.SubscribeCachingCallback();
            };

            OnPageDisappear += (o, e) =>
            {
                if (_reportType == ReportType.Site)
                {
                    _siteViewModel.UnsubscribeCachingCallback();
                    return;
                }
                _patrolViewModel.UnsubscribeCachingCallback();
            };
        }

        void ProvideFilterCallback(ManagerIncidentReportStatusFilterContentView securityLicenseFilter)
        {
            // The event argument is the filter chosen in the view; the overlay or dialog is closed
            // first, then the list reloads with that filter.
            securityLicenseFilter.ApplyStatusFilter += (o, e) =>
            {
                DismissFilterView();

                if (_reportType == ReportType.Site)
                {
                    _siteViewModel.Reload(e, ReportType.All);
                    return;
                }

                _patrolViewModel.Reload(e, ReportType.All);
            };
            securityLicenseFilter.CloseStatusFilter += (o, e) =>
            {
                DismissFilterView();
            };
        }

        void DismissFilterView()
        {
            // Must mirror how the filter was shown: Android hides the overlay kept in FilterView,
            // and other platforms ask the popup service to dismiss its dialog.
            if (Device.RuntimePlatform == Device.Android)
            {
                FilterView.IsVisible = false;
            }
            else
            {
                _customPopUpService.DismissDialogView();
            }
        }

        void Handle_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            if (_reportType == ReportType.Site)
            {
                // Search text changes reuse the refresh command, so each change to the text
                // triggers a refresh.
                _siteViewModel.RefreshCommand.Execute(null);
                return;
            }

            _patrolViewModel.RefreshCommand.Execute(null);
        }

        void ListView_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            var selectedItem = e.Item;

            var incidentReport = selectedItem as ManagerIncidentReportItemViewModel;
            // Taps on anything other than a report row item are ignored.
            if (incidentReport == null)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                ((Xamarin.Forms.ListView)sender).SelectedItem = null;

                // The row selection is cleared first to remove the highlight, then the tapped
                // report goes to CheckReport with false as its second argument.
                if (_reportType == ReportType.Site)
                {
                    _siteViewModel.CheckReport(incidentReport, false, _reportType);
                    return;
                }

                _patrolViewModel.CheckReport(incidentReport, false, _reportType);
            });
        }

        #region Android specifics
        void ProvideAndroidView(AbsoluteLayout baseContentView, ManagerIncidentReportStatusFilterContentView managerFilter)
        {
            // On later opens the existing overlay is shown again and the method returns without
            // building a new one.
            if (FilterView != null)
            {
                FilterView.IsVisible = true;
                return;
            }

            AbsoluteLayout parentlayout = new AbsoluteLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // A half-transparent black box that covers the whole area dims the list behind the
            // filter.
            BoxView boxViewBlur = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Xamarin.Forms.Color.Black,
                Opacity = 0.5
            };

            AbsoluteLayout.SetLayoutFlags(boxViewBlur, AbsoluteLayoutFlags.All);
            // With AbsoluteLayoutFlags.All, bounds (0, 0, 1, 1) are proportional, so the child
            // fills its parent from the top-left corner.
            AbsoluteLayout.SetLayoutBounds(boxViewBlur, new Rectangle(0, 0, 1, 1f));

            AbsoluteLayout.SetLayoutFlags(managerFilter, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(managerFilter, new Rectangle(0, 0, 1, 1f));

            parentlayout.Children.Add(boxViewBlur);
            // The filter is added after the dimming box so that it draws on top of it.
            parentlayout.Children.Add(managerFilter);

            AbsoluteLayout.SetLayoutFlags(parentlayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(parentlayout, new Rectangle(0, 0, 1, 1f));

            // Stored so that DismissFilterView and later opens act on this same overlay.
            FilterView = parentlayout;
            baseContentView.Children.Add(parentlayout);
        }
        #endregion
    }
}
