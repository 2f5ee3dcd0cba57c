/*
 * Lists an employee's security licenses. The constructor sets up the navigation bar and the view
 * model, then starts loading licenses for the given employee on a background task without waiting
 * for it. Tapping a license lets the view model handle it first, then pushes a display page that
 * gets ReloadListEventHandler, so that page can make this list load again for the same employee.
 */
using System;
using System.Threading.Tasks;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.CustomViews;
using GalbeRio.ViewModels;
using Xamarin.Forms;

namespace GalbeRio.Views.Employee.SecurityLicenseRenewal
{
    public partial class LicensesPage : BaseContentPage
    {
        SecurityLicenseVieModel securityLicenseViewModel;
        /// <summary>
        /// Stored so reloads triggered from pushed pages can repeat the load for the same employee.
        /// </summary>
        private int _employeeId;
        public LicensesPage(int employeeId)
        {
            InitializeComponent();
            _employeeId = employeeId;
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, "Back");
            // Must run before PopulateLicenses, which calls into securityLicenseViewModel and
            // would find it null otherwise.
            InitializeBinding();
            PopulateLicenses(employeeId);
        }

        void InitializeBinding()
        {
            IDialogService dialogService = DependencyService.Get<IDialogService>();
            BindingContext = securityLicenseViewModel = new SecurityLicenseVieModel(dialogService);
        }

        void PopulateLicenses(int employeeId)
        {
            // The task is not awaited, so the constructor and reloads return at once and the list
            // fills in later.
            Task.Run(() =>
            {
                securityLicenseViewModel.GetLicenses(employeeId); //populate our licenses list
            });
        }

        private void ReloadListEventHandler(object sender, EventArgs e)
        {
            PopulateLicenses(_employeeId);
        }

        void ItemTapped(object sender, ItemTappedEventArgs e)
        {
            SecurityLicense securityLicense = e.Item as SecurityLicense;
            securityLicenseViewModel.ItemTapped(securityLicense);
            LicenseItemDisplayPage licenseItemDisplayPage = new LicenseItemDisplayPage(securityLicense, ReloadListEventHandler, false);
            Navigation.PushAsync(licenseItemDisplayPage);
            (sender as ListView).SelectedItem = null;
        }
    }
}
