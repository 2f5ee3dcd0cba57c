/*
 * Runs a filter panel for incident reports. All of its selections live in a
 * ManagerIncidentReportStatusFilterViewModel, which the constructor creates and binds as the
 * view's context. A host seeds the panel through LoadData, then listens for ApplyStatusFilter,
 * which carries the filter built from the current selections, and for CloseStatusFilter. Tapping a
 * customer, site, template, patrol site or staff option opens a modal paginated list and writes
 * the tapped item back into the view model. Date taps use a native picker service on Android and
 * the XAML date pickers on other platforms.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.CustomNavigationService;
using GalbeRio.Common.Models;
using GalbeRio.Common;
using GalbeRio.CustomViews.SelectionListView;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;
using GalbeRio.Common.DependencyService;
using GalbeRio.Interfaces;
using GalbeRio.Helpers;

namespace GalbeRio.Views.Common.ComplianceForm
{
    public partial class ManagerIncidentReportStatusFilterContentView : ContentView
	{
        /// <summary>
        /// Raised with a null sender and null arguments when the close button is clicked; the host
        /// decides how to dismiss the panel.
        /// </summary>
        public EventHandler CloseStatusFilter;
        /// <summary>
        /// Raised by Apply_Clicked with the filter the view model assembles from its current
        /// selections; the sender passed is null.
        /// </summary>
        public EventHandler<IncidentReportFilter> ApplyStatusFilter;

        /// <summary>
        /// Created once in the constructor and used as the BindingContext, so the XAML bindings and
        /// every handler share the same selection state.
        /// </summary>
        ManagerIncidentReportStatusFilterViewModel _viewModel;
        INavigationService _navigationService;
        IDialogService _dialogService;


        public ManagerIncidentReportStatusFilterContentView()
		{
            // Both services come from the Xamarin.Forms DependencyService; the option handlers use
            // navigation and the end-date check uses the dialog service.
            _navigationService = DependencyService.Get<INavigationService>();
            _dialogService = DependencyService.Get<IDialogService>();

            InitializeComponent();
            // The single expression both stores the view model in _viewModel and makes it the
            // binding context.
            this.BindingContext = _viewModel = new ManagerIncidentReportStatusFilterViewModel();
        }

        public void LoadData(IncidentReportFilter reportFilter, ReportType reportType)
        {
            // Delegates entirely to the view model, which holds the filter state for this panel.
            _viewModel.LoadData(reportFilter, reportType);
        }

        public void Apply_Clicked(object sender, EventArgs e)
        {
            // The filter is built from the view model at click time, so selections made after
            // LoadData are included.
            var filter = _viewModel.GetAllSelectedStatus();

            ApplyStatusFilter?.Invoke(null, filter);
        }

        public void Close_Clicked(object sender, EventArgs e)
        {
            CloseStatusFilter?.Invoke(null, null);
        }

        private void RefreshFilter_Clicked(object sender, EventArgs e)
        {
            // Delegates to the view model; the bound controls pick up any changes through the
            // binding context.
            _viewModel.RefreshData();
        }

        private void EndDate_Tapped(object sender, EventArgs e)
        {
            // An end date needs a start date first. With none selected, an alert is shown on the
            // main thread and the handler returns without opening a picker.
            if (_viewModel.SelectedStartDate == null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowFailedDisplayAlertView("Please Select Start Date.", false);
                });
                return;
            }

            // Sets the XAML end picker's minimum to the chosen start date before any picker opens.
            EndDatePicker.MinimumDate = _viewModel.SelectedStartDate.Value;

            // On Android a picker from IWidgetPickerService is shown, and its callback writes the
            // chosen date into the view model. On other platforms the view model sets a default
            // end date, and the XAML picker is enabled and focused.
            if (Device.RuntimePlatform == Device.Android)
            {
                IWidgetPickerService widgetPickerService = DependencyService.Get<IWidgetPickerService>();
                widgetPickerService.ShowDatePicker((s, dateTime) => {
                    _viewModel.SelectedEndDate = dateTime;
                }, null);

            }
            else
            {
                _viewModel.SetDefaultEndDate();
                EndDatePicker.IsEnabled = true;
                EndDatePicker.Focus();
            }
        }

        private void StartDate_Tapped(object sender, EventArgs e)
        {       
            // Follows the same platform split as EndDate_Tapped but has no precondition, and the
            // Android picker receives only the callback.
            if (Device.RuntimePlatform == Device.Android)
            {
                IWidgetPickerService widgetPickerService = DependencyService.Get<IWidgetPickerService>();
                widgetPickerService.ShowDatePicker((s, dateTime) => {
                    _viewModel.SelectedStartDate = dateTime;
                });
            }
            else
            {
                _viewModel.SetDefaulStartDate();
                StartDatePicker.IsEnabled = true;
                StartDatePicker.Focus();
            }
        }

        private void CustomerOption_Tapped(object sender, EventArgs e)
        {
            // Each option handler follows one pattern on the main thread. It builds a
            // PaginatedSelectionListViewPage for one selection type; a tap pops the modal and
            // stores the item, PopNavigation pops without changing anything, and then the page is
            // pushed modally.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var paginatedListView = new PaginatedSelectionListViewPage(PaginatedSelectionType.ManagedCustomerList, "Select Customer");

                paginatedListView.MyListView.ItemTapped += async (sender1, itemTapped) =>
                {
                    await _navigationService.PopModalAsync();
                    // The as cast yields null when the tapped item is not a Location, and that
                    // null is then stored as the customer.
                    _viewModel.Customer = itemTapped.Item as GalbeRio.Common.Models.Location;
                };

                paginatedListView.PopNavigation += async (o, a) =>
                {
                    await _navigationService.PopModalAsync();
                };

                await _navigationService.PushModalAsync(paginatedListView);
            });
        }

        private void SiteOption_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The site list is scoped by the selected customer's LocationId; with no customer
                // chosen, null is passed instead.
                var paginatedListView = new PaginatedSelectionListViewPage(PaginatedSelectionType.ManagedSites, "Select Site", _viewModel.Customer?.LocationId);

                paginatedListView.MyListView.ItemTapped += async (sender1, itemTapped) =>
                {
                    await _navigationService.PopModalAsync();
                    _viewModel.Site = itemTapped.Item as Position;
                };

                paginatedListView.PopNavigation += async (o, a) =>
                {
                    await _navigationService.PopModalAsync();
                };

                await _navigationService.PushModalAsync(paginatedListView);
            });
        }

        private void TemplateOption_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var paginatedListView = new PaginatedSelectionListViewPage(PaginatedSelectionType.IncidentReportTemplates, "Select Template");

                paginatedListView.MyListView.ItemTapped += async (sender1, itemTapped) =>
                {
                    await _navigationService.PopModalAsync();
                    _viewModel.Template = itemTapped.Item as ComplianceTemplate;
                };

                paginatedListView.PopNavigation += async (o, a) =>
                {
                    await _navigationService.PopModalAsync();
                };

                await _navigationService.PushModalAsync(paginatedListView);
            });
        }

        private void PatrolSiteOption_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var paginatedListView = new PaginatedSelectionListViewPage(PaginatedSelectionType.PatrolSites, "Select Patrol Site");

                paginatedListView.MyListView.ItemTapped += async (sender1, itemTapped) =>
                {
                    await _navigationService.PopModalAsync();
                    _viewModel.PatrolSite = itemTapped.Item as Client.Models.PatrolSites.PatrolSite;
                };

                paginatedListView.PopNavigation += async (o, a) =>
                {
                    await _navigationService.PopModalAsync();
                };

                await _navigationService.PushModalAsync(paginatedListView);
            });
        }

        private void EmployeeOption_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var paginatedListView = new PaginatedSelectionListViewPage(PaginatedSelectionType.Employees, "Select Staff");

                paginatedListView.MyListView.ItemTapped += async (sender1, itemTapped) =>
                {
                    await _navigationService.PopModalAsync();
                    _viewModel.Employee = itemTapped.Item as EmployeeModel;
                };

                paginatedListView.PopNavigation += async (o, a) =>
                {
                    await _navigationService.PopModalAsync();
                };

                await _navigationService.PushModalAsync(paginatedListView);
            });
        }

        /// <summary>
        /// Reacts only to changes of the start picker's Date property, letting the view model bring
        /// the end date in line with the new start. Changes to other properties, such as IsEnabled,
        /// are ignored.
        /// </summary>
        private void StartDatePicker_PropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != DatePicker.DateProperty.PropertyName)
                return;

            _viewModel.UpdateEndDateBasedOnStartDate();
        }
    }
}
