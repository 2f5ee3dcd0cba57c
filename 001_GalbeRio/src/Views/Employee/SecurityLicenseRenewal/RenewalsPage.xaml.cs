/*
 * Lists an employee's renewals, filled in by a view model load that runs on a background task and
 * is not awaited. Tapping a renewal pushes a display page built from a new EmployeeRenewal made
 * from the tapped item. That page also gets ReloadListEventHandler, which repeats the load for the
 * stored employee id. The close button pops the modal stack with animation.
 */
using System;
using System.Threading.Tasks;
using GalbeRio.CustomViews;
using GalbeRio.Common.Models.Renewal;
using GalbeRio.ViewModels;
using Xamarin.Forms;

namespace GalbeRio.Views.Employee.SecurityLicenseRenewal
{
    public partial class RenewalsPage : BaseContentPage
    {
        RenewalsViewModel renewalsViewModel;
        private int _employeeId;
        private bool _isReloadNeeded;
        public RenewalsPage(int employeeId)
        {
            InitializeComponent();
            // Stored so reloads from pushed pages load the same employee's renewals.
            _employeeId = employeeId;
            BindingContext = renewalsViewModel = new RenewalsViewModel();
            PopulateRenewals(employeeId); //populate our renewals list
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, "Back");
        }

        private void ReloadListEventHandler(object sender, EventArgs e)
        {
            PopulateRenewals(_employeeId);
        }

        void ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The display page is built from a new EmployeeRenewal constructed from the tapped
            // item, and no editable flag is passed, so the default applies.
            var renewalItemDisplayPage = new RenewalItemDisplayPage(new EmployeeRenewal(e.Item as EmployeeRenewal), ReloadListEventHandler);
            Navigation.PushAsync(renewalItemDisplayPage);
            (sender as ListView).SelectedItem = null;
        }

        void PopulateRenewals(int employeeId)
        {
            Task.Run(() =>
            {
                renewalsViewModel.GetRenewalList(employeeId); //populate our renewals list
            });
        }

        void CloseButtonHandleTapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopModalAsync(true);
            });
        }
    }
}
