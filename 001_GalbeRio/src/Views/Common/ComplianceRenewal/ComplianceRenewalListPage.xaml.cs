/*
 * Hosts the renewal list view model and adds toolbar items for adding and closing. It opens detail
 * pages and new-item pages and passes each one ReloadListEventHandler, so those pages can make
 * this list fetch again. The constructor uses the same handler for the first fetch. The view
 * model's IsEditable value chooses whether detail pages allow editing.
 */
using System;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.Renewal;
using GalbeRio.CustomViews;
using GalbeRio.Views.Employee.SecurityLicenseRenewal;

namespace GalbeRio.Views.Common.ComplianceRenewal
{
    /// <summary>
    /// An employee's security licences and compliance renewals. Tapping one opens it; when the
    /// list is editable, Add starts a new licence or renewal. Shown modally it has a Close button,
    /// which raises ClosePageEventHandler.
    /// </summary>
    public partial class ComplianceRenewalListPage : BaseContentPage
    {
        /// <summary>
        /// The action sheet returns the text of the chosen button. These strings are both the
        /// labels shown and the values compared in OnAddClicked.
        /// </summary>
        const string SECURITY_LICENCE_OPTION = "Security Licence";
        const string COMPLIANCE_OPTION = "Compliance";

        readonly ComplianceRenewalListViewModel _viewModel;
        readonly int _employeeId;
        readonly bool _isModal;

        public EventHandler ClosePageEventHandler;

        /// <summary>
        /// isModal decides between PopModalAsync and PopAsync when closing. hasCloseButton and
        /// isEditable decide which toolbar items are added.
        /// </summary>
        public ComplianceRenewalListPage(int employeeId, bool isModal, bool hasCloseButton, bool isEditable)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, Constants.BACK_BUTTON_TITLE);
            _employeeId = employeeId;
            _isModal = isModal;
            BindingContext = _viewModel = new ComplianceRenewalListViewModel(employeeId, isEditable,
                DependencyService.Get<IComplianceRenewalService>(), DependencyService.Get<IDialogService>());

            if (isEditable)
            {
                ToolbarItems.Add(new ToolbarItem("Add", null, OnAddClicked, ToolbarItemOrder.Primary));
            }
            if (hasCloseButton)
            {
                ToolbarItems.Add(new ToolbarItem(Constants.COMPLIANCE_RENEWAL_CLOSE, null, OnCloseClicked, ToolbarItemOrder.Primary));
            }

            // The first load goes through the same path as later reloads.
            ReloadListEventHandler(this, EventArgs.Empty);
        }

        void ReloadListEventHandler(object sender, EventArgs e)
        {
            // GetComplianceRenewals sets bound properties, so it starts on the main thread. This
            // handler returns before the fetch ends.
            Device.BeginInvokeOnMainThread(async () => await _viewModel.GetComplianceRenewals());
        }

        void ComplianceRenewalTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is SecurityLicense securityLicense)
            {
                // The reload handler lets the detail page refresh this list.
                Navigation.PushAsync(new LicenseItemDisplayPage(new SecurityLicense(securityLicense), ReloadListEventHandler, _viewModel.IsEditable));
            }
            else if (e.Item is EmployeeRenewal employeeRenewal)
            {
                Navigation.PushAsync(new RenewalItemDisplayPage(new EmployeeRenewal(employeeRenewal), ReloadListEventHandler, _viewModel.IsEditable));
            }
            // The selection is cleared so the tapped row does not stay highlighted.
            if (sender is ListView listView)
            {
                listView.SelectedItem = null;
            }
        }

        async void OnAddClicked()
        {
            // Cancel, or dismissing the sheet, matches neither option, and nothing happens.
            var option = await DisplayActionSheet("Add", Constants.ACTIONSHEETVIEW_CANCEL, null, SECURITY_LICENCE_OPTION, COMPLIANCE_OPTION);
            if (option == SECURITY_LICENCE_OPTION)
            {
                // A new item starts with only this page's employee ID set.
                await Navigation.PushAsync(new LicenseItemPage(new SecurityLicense { EmployeeID = _employeeId }, ReloadListEventHandler));
            }
            else if (option == COMPLIANCE_OPTION)
            {
                await Navigation.PushAsync(new RenewalItemPage(new EmployeeRenewal { EmployeeID = _employeeId }, ReloadListEventHandler));
            }
        }

        async void OnCloseClicked()
        {
            // Listeners run before navigation starts, while the page is still on the stack.
            ClosePageEventHandler?.Invoke(this, EventArgs.Empty);
            if (_isModal)
            {
                await Navigation.PopModalAsync();
            }
            else
            {
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// The hardware back button closes the page too, so listeners hear of it the same way.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ClosePageEventHandler?.Invoke(this, EventArgs.Empty);
            return base.OnBackButtonPressed();
        }
    }
}
