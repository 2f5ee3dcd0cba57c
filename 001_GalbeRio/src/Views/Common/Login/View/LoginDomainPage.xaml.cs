/*
 * Code-behind for the sign-in-with-domain screen: it fetches the dialog, employee, background-task
 * and app-version services from DependencyService, creates an AuthenticationService directly, and
 * binds them to a LoginDomainViewModel.
 */
using Xamarin.Forms;
using GalbeRio.Client;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Interfaces;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using GalbeRio.Views.Common.Login.ViewModel;
using GalbeRio.Common.Models;
using GalbeRio.Views.Common.FreshChat;
using System;
using GalbeRio.Client.Helpers;
using GalbeRio.Common.Helpers;

namespace GalbeRio.Views.Common.Login.View
{
	public partial class LoginDomainPage : BaseContentPage
	{
		public LoginDomainPage()
		{
			InitializeComponent ();

            IDialogService dialogService = DependencyService.Get<IDialogService>();
            AuthenticationService authenticationService = new AuthenticationService();
            IEmployeeService employeeService = DependencyService.Get<IEmployeeService>();
            IBackgroundTasks backgroundTasks = DependencyService.Get<IBackgroundTasks>();
            IApplicationVersionService applicationVersionService = DependencyService.Get<IApplicationVersionService>();

            BindingContext = new LoginDomainViewModel(authenticationService, applicationVersionService, employeeService, backgroundTasks, dialogService);
        }

        /// <summary>
        /// LoginPage pushes this page as a modal, so cancelling pops the modal stack and the user
        /// lands back on LoginPage.
        /// </summary>
        void CancelButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }
    }

}
