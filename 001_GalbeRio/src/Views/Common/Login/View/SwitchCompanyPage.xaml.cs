/*
 * Builds a SwitchCompanyViewModel from services resolved through DependencyService, binds it to
 * the page, and then starts the company switch for the given user once the constructor has
 * finished.
 */
using System;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Views.Common.Login.ViewModel;
using Plugin.Permissions;
using GalbeRio.CustomNavigationService;
using GalbeRio.Helpers;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;

namespace GalbeRio.Views.Common.Login.View
{
    /// <summary>
    /// Switch company page.
    /// </summary>
    public partial class SwitchCompanyPage : CustomViews.BaseContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SwitchCompanyPage"/> class.
        /// </summary>
        /// <param name="userId">User identifier.</param>
        public SwitchCompanyPage(int userId)
        {
            InitializeComponent();

            // View Model
            var dialogService = DependencyService.Get<IDialogService>();
            // Unlike the other services, the authentication service is created here rather than
            // resolved, so each page gets its own instance.
            var authenticationService = new AuthenticationService();
            var employeeService = DependencyService.Get<IEmployeeService>();
            var backgroundTasks = DependencyService.Get<IBackgroundTasks>();
            var applicationVersionService = DependencyService.Get<IApplicationVersionService>();
            var navigationService = DependencyService.Get<INavigationService>();
            var viewModel = new SwitchCompanyViewModel(
                authenticationService,
                applicationVersionService,
                employeeService,
                backgroundTasks,
                dialogService,
                navigationService);
            // The binding context is set before the switch is queued, so the page is bound to the
            // view model before that work starts.
            BindingContext = viewModel;


            // Queuing on the main thread lets the constructor return without waiting for the
            // switch to complete.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await viewModel
                    .SwitchCompanyAsync(userId);
            });
        }
    }
}
