/*
 * Code-behind for a page that adds a timesheet entry for a given shift model. It builds the view
 * model with services from the dependency service and relays three view-model events: reload is
 * forwarded through the page's own ReloadTimesheetPage, pop navigates back, and show-save adds a
 * Save toolbar item. Each tap handler for location, position, entry type and break minutes pushes
 * a SelectionListViewPage built from the matching view-model list cast to BaseSelectionModel.
 * Tapping an item writes the choice back to the view model and pops the picker page. Location and
 * position can't be changed when the shift model already has a shift.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.StaffTimeSheet;
using GalbeRio.Views.Common.SubmitEmployeeTimeSheet.ViewModel;

namespace GalbeRio.Views.Common.SubmitEmployeeTimeSheet
{
    public partial class AddTimesheetPage : GalbeRio.CustomViews.BaseContentPage
    {
        AddTimesheetViewModel _addTimesheetViewModel;
        /// <summary>
        /// Raised when the view model asks for a reload; the page hosting this one subscribes to
        /// refresh its list.
        /// </summary>
        public EventHandler ReloadTimesheetPage;

        public AddTimesheetPage(EmployeeShiftModel employeeShiftModel)
        {
            InitializeComponent();

            BindingContext = _addTimesheetViewModel = new AddTimesheetViewModel(employeeShiftModel, DependencyService.Get<IDialogService>(), DependencyService.Get<ILocationsService>(), DependencyService.Get<ICompanyService>(), DependencyService.Get<ITimesheetService>());

            // Forwards with a null sender and null arguments, so subscribers can't rely on either.
            _addTimesheetViewModel.ReloadTimesheetPage += (s1, args) => ReloadTimesheetPage?.Invoke(null, null);
            // The pop runs on the main thread because the event may be raised from the view
            // model's background work.
            _addTimesheetViewModel.PopAddPage += (s1, args) => Device.BeginInvokeOnMainThread(async () => await Navigation.PopAsync());
            _addTimesheetViewModel.ShowSaveToolbarButton += (s1, args) => ProvideToolbarSaveButton();
        }

        /// <summary>
        /// Creates the Save item on the main thread and adds it to ToolbarItems; each call adds one
        /// item, whose click runs the view model's save command with a null parameter.
        /// </summary>
        void ProvideToolbarSaveButton()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var button = new GalbeRio.CustomControls.Control.BindableToolbarItem
                {
                    Text = "Save",
                    Order = ToolbarItemOrder.Primary,
                    Priority = 0
                };

                button.Clicked += InfoToolbarItem_Clicked;

                ToolbarItems.Add(button);
            });
        }

        void InfoToolbarItem_Clicked(object sender, EventArgs e)
        {
            _addTimesheetViewModel.SaveTimesheetCommand.Execute(null);
        }

        /// <summary>
        /// When the shift model has a shift, the location is fixed, so the picker isn't opened.
        /// </summary>
        void CustomerTapped(object sender, System.EventArgs e)
        {
            if (_addTimesheetViewModel.EmployeeShiftModel.HasShift)
            {
                return;
            }
            var locations = _addTimesheetViewModel.LocationList.Cast<BaseSelectionModel>().ToList();
            var selectionListPage = new GalbeRio.CustomViews.SelectionListViewPage(locations, "Select");

            selectionListPage.MyListView.ItemTapped += async (s, itemTapped) =>
            {
                // The tapped item is cast with as, so an item of another type sets
                // SelectedLocation to null.
                var model = itemTapped.Item as AssignedLocationModel;
                _addTimesheetViewModel.SelectedLocation = model;
                await
                    Navigation.PopAsync();
            };

            Device.BeginInvokeOnMainThread(async () =>
                   await Navigation.PushAsync(selectionListPage));
        }

        /// <summary>
        /// No picker opens when there is a shift, when no position is selected yet, or when the
        /// selected position's name equals the loading-site constant.
        /// </summary>
        void PositionTapped(object sender, System.EventArgs e)
        {
            if (_addTimesheetViewModel.EmployeeShiftModel.HasShift)
            {
                return;
            }
            if (_addTimesheetViewModel.SelectedPosition is null)
            {
                return;
            }
            if (_addTimesheetViewModel.SelectedPosition.Name.Equals(
                Constants.TIMESHEET_LOADING_SITE))
            {
                return;
            }
            var positions = _addTimesheetViewModel.Positions.Cast<BaseSelectionModel>().ToList();
            var selectionListPage =
                new GalbeRio.CustomViews.SelectionListViewPage(positions, "Select");

            selectionListPage.MyListView.ItemTapped += async (s, itemTapped) =>
            {
                var model = itemTapped.Item as PositionModel;
                _addTimesheetViewModel.SelectedPosition = model;
                await
                    Navigation.PopAsync();
            };

            Device.BeginInvokeOnMainThread(async () =>
                   await Navigation.PushAsync(selectionListPage));
        }

        /// <summary>
        /// Unlike location and position, the entry type can be picked whether or not a shift
        /// exists.
        /// </summary>
        void TypeTapped(object sender, System.EventArgs e)
        {
            var timesheetEntryTypes = _addTimesheetViewModel.TimesheetEntryTypes.Cast<BaseSelectionModel>().ToList();
            var selectionListPage = new GalbeRio.CustomViews.SelectionListViewPage(timesheetEntryTypes, "Select");

            selectionListPage.MyListView.ItemTapped += async (s, itemTapped) =>
            {
                var model = itemTapped.Item as TimesheetEntryType;
                _addTimesheetViewModel.SelectedTimesheetEntryType = model;
                await
                    Navigation.PopAsync();
            };

            Device.BeginInvokeOnMainThread(async () =>
                   await Navigation.PushAsync(selectionListPage));
        }

        /// <summary>
        /// Only the chosen BreakMinute's Minute value is stored in the view model, not the
        /// selection model itself.
        /// </summary>
        void BreakMinutesTapped(object sender, System.EventArgs e)
        {
            var breakMinutes = _addTimesheetViewModel.BreakMinutes.Cast<BaseSelectionModel>().ToList();
            var selectionListPage = new GalbeRio.CustomViews.SelectionListViewPage(breakMinutes, "Select");

            selectionListPage.MyListView.ItemTapped += async (s, itemTapped) =>
            {
                var model = itemTapped.Item as BreakMinute;
                _addTimesheetViewModel.SelectedBreakMinutes = model.Minute;
                await
                    Navigation.PopAsync();
            };

            Device.BeginInvokeOnMainThread(async () =>
                   await Navigation.PushAsync(selectionListPage));
        }

        /// <summary>
        /// Focusing the time picker opens its platform time dialog, so tapping the row acts like
        /// tapping the picker.
        /// </summary>
        void StartTimeTapped(object sender, EventArgs e)
        {
            startTimePicker.Focus();
        }

        void EndTimeTapped(object sender, EventArgs e)
        {
            endTimePicker.Focus();
        }
    }
}
