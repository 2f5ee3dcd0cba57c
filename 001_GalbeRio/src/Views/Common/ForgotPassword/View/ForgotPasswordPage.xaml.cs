using Xamarin.Forms;
using GalbeRio.Client;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.CustomViews;
using GalbeRio.Views.Common.ForgotPassword.ViewModel;

namespace GalbeRio.Views.Common.ForgotPassword.View
{
    public partial class ForgotPasswordPage : BaseContentPage
    {
        /// <summary>
        /// Wired like LoginPage: AuthenticationService is created directly, the rest comes from
        /// DependencyService.
        /// </summary>
        public ForgotPasswordPage()
        {
            InitializeComponent();

            var viewModel = new ForgotPasswordViewModel(
                DependencyService.Get<IEmployeeService>(),
                new AuthenticationService(),
                DependencyService.Get<IDialogService>());
            viewModel.EmailUpdateResponseEventHandler += EmailUpdateResponse;
            BindingContext = viewModel;
        }

        /// <summary>
        /// After the reset e-mail is sent the page goes back to login; an unconfirmed account,
        /// which the view model does not report itself, gets its alert here.
        /// </summary>
        async void EmailUpdateResponse(object sender, ForgotPasswordStatus status)
        {
            if (status == ForgotPasswordStatus.EmailResetPassword)
            {
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_EMAIL_NOT_EXIST, Constants.ALERTVIEW_OK);
            }
        }
    }
}
