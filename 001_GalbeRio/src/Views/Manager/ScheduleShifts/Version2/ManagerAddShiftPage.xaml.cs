/*
 * Drives the page where a manager builds a new shift: it creates a view model from services
 * resolved through Xamarin.Forms DependencyService, loads its defaults and binds to it. Each
 * selection row pushes a list page and subscribes to that list's ItemTapped, and the handler pops
 * the list and writes the chosen item back into the view model. Some choices reset others: a new
 * site clears the position, rate and staff, and a new role clears the staff. Notes are edited on a
 * separate page and come back through a callback. Saving is reported through the caller's handler,
 * and the view model can close the page through PopPageEventHandler.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Common;
using GalbeRio.ViewModels.ManagerSchedule;
using GalbeRio.Common.Models;
using GalbeRio.Client.Services;
using GalbeRio.Common.DependencyService;
using GalbeRio.CustomViews;
using GalbeRio.CustomViews.SelectionListView;
using GalbeRio.Helpers;
using GalbeRio.Client.Interfaces;
using System.Linq;
using GalbeRio.Views.Manager.Notes;
using GalbeRio.ViewModels.Notes;
using System.ComponentModel;
using GalbeRio.CustomControls;

namespace GalbeRio.Views.Manager.ScheduleShifts.Version2
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManagerAddShiftPage : BaseContentPage
    {
        /// <summary>
        /// Binding context that holds all shift state; the page's handlers only read and write its
        /// members or run its commands.
        /// </summary>
        readonly ManagerAddShiftPageViewModel _viewModel;
        /// <summary>
        /// The same dialog service instance is also passed to the view model, so page alerts and
        /// view-model alerts go through one service.
        /// </summary>
        readonly IDialogService _dialogService;

        /// <summary>
        /// Constructor for ManagerAddShiftPage
        /// </summary>
        public ManagerAddShiftPage(DateTime selectedDate, AssignedLocationModel customer, bool hasCustomerSubcontractorSharing, EventHandler<EmployeeShiftModel> successSaveEventHandler)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, Constants.BACK_BUTTON_TITLE);

            var scheduleService = Xamarin.Forms.DependencyService.Get<IScheduleService>();
            // The chained assignment stores the service in the field for later alerts and in a
            // local for the view-model constructor.
            var dialogService = _dialogService =  Xamarin.Forms.DependencyService.Get<IDialogService>();
            BindingContext = _viewModel = new ManagerAddShiftPageViewModel(Xamarin.Forms.DependencyService.Get<IPositionService>(), scheduleService, dialogService, selectedDate, customer, hasCustomerSubcontractorSharing);
            _viewModel.LoadDefaultDataCommand.Execute(null);
            _viewModel.ShowEditNotesPage += ShowEditNotesPageEventHandler;
            // The caller's handler is attached directly, so the caller is notified by the view
            // model itself when a save succeeds.
            _viewModel.SuccessSaveEventHandler += successSaveEventHandler;
            // View-model requests to close reuse the cancel path, so they are also ignored while
            // the page is busy.
            _viewModel.PopPageEventHandler += Cancel_Clicked;
        }

        private void Cancel_Clicked(object sender, EventArgs e)
        {
            // While IsBusy is set the tap does nothing; otherwise the page removes itself from the
            // modal stack.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (IsBusy)
                    return;

                await Navigation.PopModalAsync();
            });
        }

        private void SiteSelection_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The site list is filtered by the customer's location.
                var page = new ManagerScheduleSiteListPage(_viewModel.Customer.LocationId);
                page.MyListView.ItemTapped += async (sender1, itemTapped) =>
                {
                    var item = itemTapped.Item as PositionModel;
                    (sender1 as ListView).SelectedItem = null;

                    // Sites with auto-publishing are refused, and the return comes before
                    // PopAsync, so the site list stays open for another pick.
                    if (item.AutoPublishEnabled)
                    {
                        await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_GUARDHOUSE_TITLE, "Auto-publishing is configured for this site. All shifts will come from customer account.", Constants.ALERTVIEW_OK, false);
                        return;
                    }
                    if (item != null)
                    {
                        // Dependent fields are reset only when the site changes; with no current
                        // site the comparison is against 0. For example, with site 12 selected,
                        // tapping 12 keeps position, rate and staff, while tapping 15 resets them.
                        if (item.PositionId != (_viewModel.SelectedSite?.Id ?? 0))
                        {
                            var site = new PositionModel { Id = item.PositionId, Name = item.PositionName, CustomerID = item.CustomerID };
                            _viewModel.SelectedSite = site;

                            // The tapped site's role template becomes the default compliance role.
                            _viewModel.DefaultComplianceRoleTemplate = item?.RoleTemplate;

                            _viewModel.SelectedSitePosition = null;
                            _viewModel.SelectedCustomerRate = null;

                            // When the service row is shown, a default service is loaded again for
                            // the new site.
                            if (_viewModel.IsSiteServiceSelectionVisible)
                            {
                                _viewModel.SelectedCustomerRate = null;
                                _viewModel.RefreshDefaultServiceCommand.Execute(null);
                            }

                            // Staff chosen for the old site is dropped, because the staff list is
                            // filtered by site.
                            _viewModel.RemoveSelectedEmployeeCommand.Execute(null);
                        }
                    }

                    // Reached for any accepted tap, whether or not the site changed.
                    await Navigation.PopAsync();
                };
                await Navigation.PushAsync(page);
            });

        }

        /// <summary>
        /// The position list is popped first, then the position is stored, its name is copied into
        /// the site note, and the position's defaults are loaded.
        /// </summary>
        async void SitePositionListView_ItemTapped(object sender1, ItemTappedEventArgs itemTapped)
        {
            await Navigation.PopAsync();
            _viewModel.SelectedSitePosition = itemTapped.Item as Client.Models.SitePosition;
            _viewModel.SiteNote = _viewModel.SelectedSitePosition?.Name;
            await _viewModel.GetSitePositionDefaults();
        }

        private void PositionSelection_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Without a site that has a non-zero Id the tap does nothing and shows no message.
                if(_viewModel.SelectedSite != null && _viewModel.SelectedSite.Id != 0)
                {
                    var page = new PaginatedSelectionListViewPage(PaginatedSelectionType.ManagerScheduleSitePositionSelection, "Select Position", _viewModel.SelectedSite?.Id);
                    page.MyListView.ItemTapped += SitePositionListView_ItemTapped;
                    await Navigation.PushAsync(page);
                }
            });
        }

        private void RoleSelection_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // When critical compliance matching is enabled in the company config, only super
                // admins may change the role template.
                if (!UserDefaultsManager.IsSuperAdmin && CachedData.Instance.CompanyConfig.CriticalComplianceMatchingEnabled)
                {
                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_GUARDHOUSE_TITLE, "Your access level does not meet the requirement to update the Role template.", Constants.ALERTVIEW_OK, false);
                    return;
                }

                var page = new PaginatedSelectionListViewPage(PaginatedSelectionType.ManagerScheduleRoleSelection, "Select Role");
                page.MyListView.ItemTapped += async (sender1, itemTapped) =>
                {
                    await Navigation.PopAsync();
                    // The cast gives null if the tapped item is not a ComplianceRoleTemplate.
                    _viewModel.SelectedComplianceRoleTemplate = itemTapped.Item as Client.Models.ComplianceRoleTemplate.ComplianceRoleTemplate;

                    // clear selected staff every time role gets updated
                    _viewModel.RemoveSelectedEmployeeCommand.Execute(null);
                };

                await Navigation.PushAsync(page);
            });
        }

        private void StartTime_Tapped(object sender, EventArgs e)
        {
            // The picker is enabled and focused so that tapping the row opens its chooser; the
            // same pattern is used for the end time, meal break and end option rows.
            StartTimePicker.IsEnabled = true;
            StartTimePicker.Focus();
        }

        private void EndTime_Tapped(object sender, EventArgs e)
        {
            EndTimePicker.IsEnabled = true;
            EndTimePicker.Focus();
        }

        private void StaffSelection_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Staff selection needs a site, because the staff list is filtered by it.
                if (_viewModel.SelectedSite == null)
                {
                    await DisplayAlert(Constants.ALERTVIEW_FAILED_TITLE, "No site selected", Constants.ALERTVIEW_OK);
                    return;
                }

                // The list is filtered by site, by the role template id (null when no role is
                // chosen) and by the shift start time.
                var page = new ManagerStaffSelectionListPage(_viewModel.SelectedSite.Id, _viewModel.SelectedComplianceRoleTemplate?.RoleTemplateId, _viewModel.StartTime, null);
                page.MyListView.ItemTapped += async (sender1, itemTappedE) =>
                {
                    var itemTapped = itemTappedE.Item as StaffSelectionItemViewModel;

                    // When CheckStaffEligibility returns true the alert is shown and the list
                    // stays open, so another staff member can be picked.
                    if (_viewModel.CheckStaffEligibility(itemTapped.ShiftEmployeeOrSubcontractor))
                        await DisplayAlert(Constants.ALERTVIEW_FAILED_TITLE, "Auto-publishing is configured for this site. Please select specific staff.", Constants.ALERTVIEW_OK);
                    else
                    {
                        await Navigation.PopAsync();
                        // An entry with no Type is rejected with a generic failure alert after the
                        // list has already closed.
                        if (itemTapped?.ShiftEmployeeOrSubcontractor?.Type is not null)
                        {
                            _viewModel.SelectedEntity = itemTapped.ShiftEmployeeOrSubcontractor;
                            // Conflict checks and the default pay group apply only to employees;
                            // subcontractors skip both.
                            if (_viewModel.SelectedEntity.Type == ShiftEmployeeOrSubcontractorType.Employee)
                            {
                                _viewModel.GetEmployeeShiftConflicts();
                                _viewModel.GetDefaultPayGroupOption(_viewModel.SelectedSite.Id, _viewModel.SelectedEntity.Employee.EmployeeId);
                            }
                        }
                        else
                        {
                            await DisplayAlert(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_FAILED_MESSAGE, Constants.ALERTVIEW_OK);
                        }
                    }
                };

                await Navigation.PushAsync(page);
            });
        }

        private void MealBreakOption_Tapped(object sender, EventArgs e)
        {
            MealBreakOptionPicker.IsEnabled = true;
            MealBreakOptionPicker.Focus();
        }

        private void EndOption_Tapped(object sender, EventArgs e)
        {
            EndOptionPicker.IsEnabled = true;
            EndOptionPicker.Focus();
        }

        void timePicker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the Time property are handled, and conflicts are rechecked only when
            // an employee is selected.
            if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (_viewModel.SelectedEntity?.Employee == null)
                        return;
                    _viewModel.GetEmployeeShiftConflicts();
                });
            }
        }

        void ShowEditNotesPageEventHandler(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The notes page gets a copy of every current note field and calls
                // EditNotesSaveChangesEventHandler when changes are saved.
                var page = new EditNotesPage(_viewModel.Note, _viewModel.SiteNote, _viewModel.LongNote, _viewModel.InternalNote, _viewModel.CustomerNote, _viewModel.InvoiceNote, _viewModel.PONumber, _viewModel.CanViewNote, EditNotesSaveChangesEventHandler);
                await Navigation.PushAsync(page);
            });

        }

        void EditNotesSaveChangesEventHandler(object sender, EditNotesResult result)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Every field is overwritten from the result, including ones the user did not
                // touch, and then the notes page is popped.
                _viewModel.Note = result.Note;
                _viewModel.SiteNote = result.SiteNote;
                _viewModel.LongNote = result.LongNote;
                _viewModel.InternalNote = result.InternalNote;
                _viewModel.CustomerNote = result.CustomerNote;
                _viewModel.InvoiceNote = result.InvoiceNote;
                _viewModel.PONumber = result.PONumber;
                _viewModel.CanViewNote = result.CanViewNote;
                await Navigation.PopAsync();
            });
        }

        private void ServiceSelection_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // A site is required before the service list can be scoped.
                if (_viewModel.SelectedSite == null)
                {
                    await DisplayAlert(Constants.ALERTVIEW_FAILED_TITLE, "No site selected", Constants.ALERTVIEW_OK);
                    return;
                }

                // The service rate list is scoped by customer location and selected site.
                var page = new PaginatedSelectionListViewPage(PaginatedSelectionType.ManagerScheduleServiceSelection, "Select Service Rate", _viewModel.Customer.LocationId, _viewModel.SelectedSite.Id);
                page.MyListView.ItemTapped += async (sender1, itemTapped) =>
                {
                    await Navigation.PopAsync();
                    // The cast gives null when the tapped item is not a CustomerRate, which clears
                    // the selected rate.
                    _viewModel.SelectedCustomerRate = itemTapped.Item as CustomerRate;
                };

                await Navigation.PushAsync(page);
            });
        }

        private void RateSelection_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Pay group options are fetched again on every tap; a null result means no list
                // page is opened.
                var payGroups = await _viewModel.GetPayGroupOptions();

                if (payGroups == null)
                    return;

                // Cast throws InvalidCastException if any element is not a BaseSelectionModel.
                var page = new SelectionListViewPage(payGroups.Cast<BaseSelectionModel>().ToList(), "Select");
                page.MyListView.ItemTapped += async (sender1, itemTapped) =>
                {
                    await Navigation.PopAsync();
                    // The cast gives null when the tapped item is not a PayGroup, which clears the
                    // selected pay group.
                    _viewModel.SelectedPayGroup = itemTapped.Item as PayGroup;
                };

                await Navigation.PushAsync(page);
            });

        }

    }
}
