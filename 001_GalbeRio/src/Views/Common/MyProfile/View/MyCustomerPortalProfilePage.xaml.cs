/*
 * Shows the user's own profile in the customer portal. It turns on the navigation bar with a
 * "Back" title for the back button. The constructor gets the dialog, employee and company services
 * from the dependency service and binds a MyProfileViewModel built from them. All further
 * behaviour is in that view model and the page's XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;

using GalbeRio.CustomViews;
using GalbeRio.ViewModels;
using GalbeRio.Views.Common.MyProfile.ViewModel;

namespace GalbeRio.Views.Common.MyProfile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyCustomerPortalProfilePage : BaseContentPage
    {
        public MyCustomerPortalProfilePage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, "Back");

            var dialogService = DependencyService.Get<IDialogService>();
            var employeeService = Xamarin.Forms.DependencyService.Get<IEmployeeService>();
            var companyService = Xamarin.Forms.DependencyService.Get<ICompanyService>();

            // The view model is not kept in a field because the code-behind has no handlers that
            // need to reach it.
            BindingContext = new MyProfileViewModel(dialogService, employeeService, companyService);
        }
    }
}
