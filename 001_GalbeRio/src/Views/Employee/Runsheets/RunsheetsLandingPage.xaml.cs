/*
 * Shows a tabbed list of runsheet sessions and lets the employee start one. The constructor
 * resolves the dialog, runsheet and employee services, builds the view model as binding context
 * and subscribes to its redirect event. Loading the list and editing the search text both run
 * RefreshCommand. Tapping a row asks for confirmation before StartRunsheetSessionCommand runs.
 * When the view model later raises its redirect, the view passes the session to its own public
 * handlers and then asks for a reload.
 */
using System;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GalbeRio.CustomControls.Control;
using GalbeRio.Helpers;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.ViewModels;
using GalbeRio.Common.DependencyService;
using GalbeRio.Client.Interfaces;
using GalbeRio.ViewModels.Runsheets;
using GalbeRio.Common.Models.Runsheet;
using GalbeRio.Views.GenericView.TabbedViewBase;

namespace GalbeRio.Views.Employee.Runsheets
{
    public partial class RunsheetsLandingPage : TabbedBaseContentView
    {
        private readonly IDialogService _dialogService;

        public EventHandler<RunsheetSession> RedirectToRunsheetSessionDetailEventHandler;
        public EventHandler ReloadRunsheetSliderDetailEventHandler;
        
        private readonly RunsheetsLandingPageViewModel _viewModel;

        public RunsheetsLandingPage()
        {
            InitializeComponent();

            _dialogService = Xamarin.Forms.DependencyService.Get<IDialogService>();
            var runsheetService = Xamarin.Forms.DependencyService.Get<IRunsheetService>();
            var employeeService = Xamarin.Forms.DependencyService.Get<IEmployeeService>();

            // The view model is created only after the services are resolved, and the subscription
            // on the next line routes its redirect into this view's public handlers.
            BindingContext = _viewModel = new RunsheetsLandingPageViewModel(runsheetService, employeeService, _dialogService);
            _viewModel.RedirectToRunsheetSessionDetailPage += RedirectToRunsheetSessionDetailPage;

            // Assigning this delegate makes every list load performed through the base view a
            // refresh of the view model.
            LoadList = delegate
            {
                _viewModel.RefreshCommand.Execute(null);
            };
        }

        private void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            _viewModel.RefreshCommand.Execute(null);
        }

        private async void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var listView = sender as ListView;
                if (listView != null)
                {
                    // Clearing the selection keeps the tapped row from staying highlighted.
                    listView.SelectedItem = null;
                }

                var runsheetSession = (e.Item as RunsheetSession);
                // Taps on anything that is not a RunsheetSession end here without showing a
                // dialog.
                if (runsheetSession == null)
                {
                    return;
                }
                var response = await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_GUARDHOUSE_TITLE, "Would you like to start Runsheet " + runsheetSession.RunsheetTemplateName, "Yes", "No", false);
                if (response)
                {
                    // The command receives the template id, not the tapped session object.
                    _viewModel.StartRunsheetSessionCommand.Execute(runsheetSession.RunsheetTemplateId);
                }
            });
        }

        private void RedirectToRunsheetSessionDetailPage(object o, RunsheetSession runsheetSession)
        {
            // The sender is passed as null, so subscribers get only the session; the detail
            // redirect is raised before the reload.
            RedirectToRunsheetSessionDetailEventHandler?.Invoke(null, runsheetSession);
            ReloadRunsheetSliderDetailEventHandler?.Invoke(null, null);
        }

        private void dee(object o, EventArgs e)
        {
            _viewModel.RefreshCommand.Execute(null);
        }
    }
}
