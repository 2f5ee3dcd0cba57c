/*
 * Shows a sign-on sheet for a chosen week and opens a PDF page for it. Both constructors get the
 * report, employee and dialog services from DependencyService and build one view model, which
 * serves as both the page's binding context and the shared state for the handlers. A week-picker
 * change writes the new date range into the view model and then runs one of two load commands. A
 * tap copies that range into the report fields and opens the PDF page as a modal, handing it the
 * same view model.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Services;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.ViewModels;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomViews;

namespace GalbeRio.Views.Common.SignOnSheet
{
    [XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Skip)]
    public partial class SignOnSheetPage : BaseContentPage
    {
        private readonly SignOnSheetViewModel _viewModel;

        public SignOnSheetPage()
        {
            InitializeComponent();

            var reportService = DependencyService.Get<IReportService>();
            var employeeService = DependencyService.Get<IEmployeeService>();
            var dialogService = DependencyService.Get<IDialogService>();
            // The same instance is the binding context and the handlers' target, so their changes
            // reach the bindings.
            BindingContext = _viewModel = new SignOnSheetViewModel(reportService, employeeService, dialogService);
        }
        public SignOnSheetPage(PositionModel position)
        {
            InitializeComponent();
            var reportService = DependencyService.Get<IReportService>();
            var employeeService = DependencyService.Get<IEmployeeService>();
            var dialogService = DependencyService.Get<IDialogService>();
            // Same as the default constructor, except the position is passed to the view model.
            BindingContext = _viewModel = new SignOnSheetViewModel(position, reportService, employeeService, dialogService);
        }

        private void SelectedWeekChanged(object sender, WeekPickerViewCallBackResult result)
        {
            // While busy, the change is dropped: no dates are stored and no reload starts.
            if (_viewModel.IsBusy)
                return;
            // Dates are set before a command runs so the load reads the new range.
            _viewModel.SelectedEndDate = result.EndWeekDateTime;
            _viewModel.SelectedStartDate = result.StartWeekDateTime;
            
            _viewModel.SelectedDate = result.SelectedDateTime;

            // A set customer portal site selects the portal loader; null selects the standard one.
            if(_viewModel.CustomerPortalSite != null)
                _viewModel.LoadCustomerPortalSignOnSheetCommand.Execute(null);
            else
                _viewModel.LoadSignOnSheetCommand.Execute(null);
        }

        private void ViewHandleTapped(object sender, EventArgs args)
        {
            // A null clock-in record skips this check, so navigation goes ahead.
            if(_viewModel.EmployeeClockIn != null)
                if(!_viewModel.EmployeeClockIn.IsClockedIn)
                {
                    DisplayAlert(Constants.ALERTVIEW_FAILED_TITLE, "You have to be Clocked in to enable this feature.", Constants.ALERTVIEW_OK);
                    return;
                }

            // The PDF page gets this same view model, so it starts from the week shown here.
            _viewModel.ReportSelectedStartDate = _viewModel.SelectedStartDate;
            _viewModel.ReportSelectedEndDate = _viewModel.SelectedEndDate;
            // The push is not awaited, so the handler returns before the modal appears.
            Navigation.PushModalAsync(new CustomNavigationPage(new SignOnSheetGeneratePDFPage(_viewModel)));
        }
    }
}
