/*
 * Two report-list tabs that share one list builder. Each page creates its view model from services
 * got through the dependency service and sets it as the binding context. ReportList then makes a
 * ListView that binds to that view model's report collection, RefreshCommand and IsRefreshing by
 * path. Taps go back to the view model's CheckReport. The own-reports tab also listens for the
 * view model's navigation events and pushes the add or update page.
 */
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.CustomControls.Control;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;
using GalbeRio.Views.GenericView.TabbedViewBase;
using Xamarin.Forms;

namespace GalbeRio.Views.Common.ComplianceForm
{
    /// <summary>
    /// Tab with the user's own reports for a site; tapping one opens it to add to or update.
    /// </summary>
    public class IncidentReportListPage : TabbedBaseContentView
    {
        readonly IncidentReportListViewModel _viewModel;

        public IncidentReportListPage(PositionModel position)
        {
            BindingContext = _viewModel = new IncidentReportListViewModel(DependencyService.Get<IIncidentReportFormService>(),
                                                                          DependencyService.Get<IEmployeeService>(),
                                                                          DependencyService.Get<IDialogService>(),
                                                                          position);
            // The add page is given NavigationPopType.Pop, and the update page is given true along
            // with the report.
            _viewModel.NavigateToAddReport += (o, report) =>
                Navigation.PushAsync(new AddCompliancePage(report, NavigationPopType.Pop));
            _viewModel.NavigateToEditReport += (o, report) =>
                Navigation.PushAsync(new UpdateCompliancePage(report, true));
            // Here CheckReport gets true as a second argument; the site tab calls it with the
            // report alone.
            Content = ReportList.Provide(nameof(IncidentReportListViewModel.Compliances), report => _viewModel.CheckReport(report, true));
        }
    }

    /// <summary>
    /// Tab with every report of a site, by week day; tapping one opens it read-only.
    /// </summary>
    public class SiteIncidentReportListPage : TabbedBaseContentView
    {
        readonly SiteIncidentReportListViewModel _viewModel;

        public SiteIncidentReportListPage(int positionId)
        {
            BindingContext = _viewModel = new SiteIncidentReportListViewModel(DependencyService.Get<IIncidentReportFormService>(),
                                                                              DependencyService.Get<IDialogService>(),
                                                                              positionId);
            Content = ReportList.Provide(nameof(SiteIncidentReportListViewModel.Compliances), report => _viewModel.CheckReport(report));
        }
    }

    /// <summary>
    /// Builds the list both tabs use, so the two differ only in items path and tap action.
    /// </summary>
    static class ReportList
    {
        /// <summary>A list bound to the view model's reports, with pull to refresh.</summary>
        public static ListView Provide(string itemsPath, System.Action<ComplianceSubmitted> onTapped)
        {
            var listView = new ListView
            {
                AutomationId = "ReportList",
                IsPullToRefreshEnabled = true,
                ItemTemplate = new DataTemplate(() =>
                {
                    var cell = new TextCell();
                    cell.SetBinding(TextCell.TextProperty, nameof(ComplianceSubmitted.Title));
                    cell.SetBinding(TextCell.DetailProperty, nameof(ComplianceSubmitted.UploadAndStatusMessage));
                    return cell;
                })
            };
            // These paths resolve against the binding context the list inherits from its page, so
            // each view model must expose the given collection, a RefreshCommand and an
            // IsRefreshing.
            listView.SetBinding(ListView.ItemsSourceProperty, itemsPath);
            listView.SetBinding(ListView.RefreshCommandProperty, "RefreshCommand");
            listView.SetBinding(ListView.IsRefreshingProperty, "IsRefreshing");
            // e.Item is cast straight to ComplianceSubmitted, so the bound collection must hold
            // only that type.
            listView.ItemTapped += (o, e) => onTapped((ComplianceSubmitted)e.Item);
            return listView;
        }
    }
}
