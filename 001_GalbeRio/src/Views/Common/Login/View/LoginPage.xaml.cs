/*
 * Code-behind for the main sign-in screen: it gathers the login services, binds them to a
 * LoginViewModel, and handles the taps that show or hide the password, open password recovery, or
 * open domain sign-in.
 */
using Xamarin.Forms;
using GalbeRio.Client;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Interfaces;
using GalbeRio.CustomViews;
using GalbeRio.Views.Common.ForgotPassword.View;
using GalbeRio.Helpers;
using GalbeRio.Views.Common.Login.ViewModel;
using System;
namespace GalbeRio.Views.Common.Login.View
{
	public partial class LoginPage : BaseContentPage
	{
		public LoginPage()
		{
			InitializeComponent ();

            // Marks the app as off the main page whenever this screen is built, including when a
            // company switch rebuilds it as the root page.
            UserDefaultsManager.IsOnMainPage = false;

            IDialogService dialogService = DependencyService.Get<IDialogService>();
            AuthenticationService authenticationService = new AuthenticationService();
            IEmployeeService employeeService = DependencyService.Get<IEmployeeService>();
            IBackgroundTasks backgroundTasks = DependencyService.Get<IBackgroundTasks>();
            IApplicationVersionService applicationVersionService = DependencyService.Get<IApplicationVersionService>();
            BindingContext = new LoginViewModel(dialogService, authenticationService, employeeService, backgroundTasks, applicationVersionService);
		}

        void PasswordActionTapped(object sender, EventArgs e)
        {
            // Each tap flips the entry between masked and plain text.
            PasswordEntry.IsPassword = !PasswordEntry.IsPassword;
        }

        void ForgotPasswordTapped(object sender, EventArgs e)
        {
            // Password recovery is pushed onto the normal navigation stack, so the back button
            // returns here.
            Navigation.PushAsync(new ForgotPasswordPage());
        }

        void LoginWithDomainTapped(object sender, EventArgs e)
        {
            // Domain sign-in opens as a modal, which LoginDomainPage dismisses with PopModalAsync
            // on cancel.
            Navigation.PushModalAsync(new LoginDomainPage());
        }
    }
}
