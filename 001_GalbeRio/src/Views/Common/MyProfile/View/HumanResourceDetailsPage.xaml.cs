/*
 * Shows an employee's address details and, unless the page is read-only, lets the user pick a
 * country and then a state. The constructor binds a HumanResourceDetailViewModel built from the
 * employee id, the read-only flag, the employee and dialog services and a callback that pops this
 * page. Each picker tap builds a fresh SelectionListViewPage from the view model's data and
 * attaches an ItemTapped handler before pushing it. That handler writes the choice into
 * Employee.Address, reassigns Employee and pops the list page. A state can only be picked once a
 * country is set, because the states come from the matching country.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GalbeRio.CustomViews;

using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;

using GalbeRio.Views.Common.MyProfile.ViewModel;


namespace GalbeRio.Views.Common.MyProfile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HumanResourceDetailsPage : BaseContentPage
    {
        private HumanResourceDetailViewModel _viewModel;

        private readonly IDialogService _dialogService;
        /// <summary>
        /// The dialog service is fetched twice. The field copy is for the state picker's alerts,
        /// and the local copy is passed to the view model.
        /// </summary>
        public HumanResourceDetailsPage(int employeeId, bool isReadOnly)
        {
            _dialogService = DependencyService.Get<IDialogService>();
            InitializeComponent();

            var employeeService = DependencyService.Get<IEmployeeService>();
            var dialogService = DependencyService.Get<IDialogService>();

            // PopUpNavigationEventHandler is handed over so the view model can close this page.
            BindingContext = _viewModel = new HumanResourceDetailViewModel(employeeId, isReadOnly, employeeService, dialogService, PopUpNavigationEventHandler);
        }

        private void CountrySelectionTapped(object sender, EventArgs e)
        {
            // In read-only mode the tap does nothing and no list page is opened.
            if (_viewModel.IsReadOnly)
                return;
            
            // The countries are cast to BaseSelectionModel because the list page takes a list of
            // that base type.
            var list = _viewModel.Countries.Cast<BaseSelectionModel>().ToList();
            var selectionListPage = new SelectionListViewPage(list, "Select");

            // A new list page is created on each tap, so this handler is attached to that page
            // only and handlers do not pile up.
            selectionListPage.MyListView.ItemTapped += async (s, itemTapped) => {
                Country selectedItem = itemTapped.Item as Country;
                // If the employee has no address yet, an empty one is created so the country has
                // somewhere to be stored.
                if (_viewModel.Employee.Address == null)
                {
                    _viewModel.Employee.Address = new Address();
                }
                _viewModel.Employee.Address.Country = selectedItem;
                
                // The previous state belongs to the old country, so it is cleared and must be
                // picked again.
                _viewModel.Employee.Address.State = null;
                // Employee is assigned to itself so that its setter runs again after the nested
                // Address change.
                _viewModel.Employee = _viewModel.Employee;
                await Navigation.PopAsync();
            };

            Device.BeginInvokeOnMainThread(async () => {
                await Navigation.PushAsync(selectionListPage);
            });
        }

        private void StateSelectionTapped(object sender, EventArgs e)
        {
            if (_viewModel.IsReadOnly)
                return;

            // Each link in the chain is checked in order, so CountryCode is never read through a
            // null address or country.
            if (_viewModel.Employee.Address == null || _viewModel.Employee.Address.Country == null || _viewModel.Employee.Address.Country.CountryCode == null)
            {
                _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_MYPROFILE_PICK_COUNTRY_FIRST, Constants.ALERTVIEW_OK, false);
                return;
            }
                
            // The country is looked up again by code in the view model's Countries, because that
            // list supplies the States collection.
            var currentCountry = _viewModel.Countries.Where(c => c.CountryCode == _viewModel.Employee.Address.Country.CountryCode).FirstOrDefault();
            if (currentCountry == null)
            {
                _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_MYPROFILE_PICK_COUNTRY_FIRST, Constants.ALERTVIEW_OK, false);
                return;
            }
            var list = currentCountry.States.Cast<BaseSelectionModel>().ToList();
            var selectionListPage = new SelectionListViewPage(list, "Select");

            selectionListPage.MyListView.ItemTapped += async (s, itemTapped) => {
                State selectedItem = itemTapped.Item as State;
                _viewModel.Employee.Address.State = selectedItem;

                _viewModel.Employee = _viewModel.Employee;
                await Navigation.PopAsync();
            };

            Device.BeginInvokeOnMainThread(async () => {
                await Navigation.PushAsync(selectionListPage);
            });
        }

        /// <summary>
        /// The view model raises this event to close the page. The pop is queued on the main thread
        /// because navigation must run there.
        /// </summary>
        private void PopUpNavigationEventHandler(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopAsync();
            });
        }
    }
}
