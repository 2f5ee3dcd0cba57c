/*
 * Drives a manager's shift-editing screen. The constructor builds the view model from injected
 * services and the passed shift, then wires the caller's save and delete callbacks straight to
 * view model events. Taps on fields push selection pages, and each page's item tap writes the
 * chosen value back into the view model. While the page is visible it listens for messages that
 * update schedule conflicts and shared-copy state for the same shift id. Publishing and note
 * editing start from view model events, and their results return through handlers that call the
 * view model's save, delete or note setters.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomViews;
using GalbeRio.CustomViews.SelectionListView;
using GalbeRio.Helpers;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.ViewModels.ManagerSchedule;
using GalbeRio.ViewModels.Notes;
using GalbeRio.Views.Manager.Notes;
using GalbeRio.Views.Manager.ScheduleShifts.Version2.PopUpPage;

namespace GalbeRio.Views.Manager.ScheduleShifts.Version2
{
    public partial class ManagerEditShiftPage : BaseContentPage
    {
        /// <summary>
        /// Serves as both the binding context and the source of the events this page handles, so
        /// every handler reads and writes this one instance.
        /// </summary>
        readonly ManagerEditShiftPageViewModel _viewModel;
        /// <summary>
        /// Set only when a shared-copy delete shows the pop-up dialog on a non-Android platform.
        /// DismissRejectReasonPopUp relies on it there, so the dialog must be shown before it can
        /// be dismissed.
        /// </summary>
        ICustomPopUpService _customPopUpService;
        readonly IDialogService _dialogService;

        /// <summary>
        /// The two caller-supplied handlers are attached directly to view model events, so the
        /// caller receives the saved shift model or the deleted id from the view model itself.
        /// </summary>
        public ManagerEditShiftPage(EmployeeShiftModel employeeShiftModel, DateTime selectedDate, AssignedLocationModel customer, bool hasCustomerSubcontractorSharing, EventHandler<EmployeeShiftModel> successSaveEventHandler, EventHandler<int> deleteSuccessEventHandler)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, Constants.BACK_BUTTON_TITLE);

            var ScheduleService = DependencyService.Get<IScheduleService>();
            var recurringInvoiceService = DependencyService.Get<IRecurringInvoiceService>();
            _dialogService = DependencyService.Get<IDialogService>();

            // Assigned in one expression so that the binding context and _viewModel refer to the
            // same instance.
            BindingContext = _viewModel = new ManagerEditShiftPageViewModel(employeeShiftModel, _dialogService, ScheduleService, recurringInvoiceService, selectedDate, customer, hasCustomerSubcontractorSharing);
            _viewModel.ShowEditNotesPage += ShowEditNotesPageEventHandler;
            _viewModel.SuccessSaveEventHandler += successSaveEventHandler;
            // Reusing Cancel_Clicked means pops requested by the view model go through the same
            // busy check as the cancel button.
            _viewModel.PopPageEventHandler += Cancel_Clicked;
            _viewModel.DeleteSuccessEventHandler += deleteSuccessEventHandler;
            _viewModel.ShowUpdatePublishShiftPageEventHandler += ShowUpdatePublishShiftPageEventHandler;
            // Messages are handled only between appearing and disappearing: subscribing happens on
            // each appearance and unsubscribing on each disappearance.
            Appearing += ManagerEditShiftPage_Appearing;
            Disappearing += ManagerEditShiftPage_Disappearing;
        }

        void ManagerEditShiftPage_Disappearing(object sender, EventArgs e)
        {
            // The keys must match the ones used in ManagerEditShiftPage_Appearing, because
            // unsubscribing is done per subscriber and key.
            MessagingCenter.Unsubscribe<EmployeeShiftModel>(this, Constants.MessagingCenterKey.UpdateScheduleConflicts.ToString());
            MessagingCenter.Unsubscribe<EmployeeShiftModel>(this, Constants.MessagingCenterKey.UpdateShiftSharingCopyState.ToString());
        }

        void ManagerEditShiftPage_Appearing(object sender, EventArgs e)
        {
            MessagingCenter.Subscribe<EmployeeShiftModel>(this, Constants.MessagingCenterKey.UpdateScheduleConflicts.ToString(), async (employeeShiftModel) =>
            {
                // Messages can arrive for any shift, and only one whose Id equals this page's
                // shift id updates state. For example, a message for shift 17 is ignored while
                // shift 42 is being edited.
                if (employeeShiftModel.Id != _viewModel.ScheduleShiftId)
                    return;
                _viewModel.ScheduleConflicts = employeeShiftModel.ScheduleConflicts;
            });
            MessagingCenter.Subscribe<EmployeeShiftModel>(this, Constants.MessagingCenterKey.UpdateShiftSharingCopyState.ToString(), async (employeeShiftModel) =>
            {
                if (employeeShiftModel.Id != _viewModel.ScheduleShiftId)
                    return;
                _viewModel.IsSharedShiftCopy = employeeShiftModel.IsSharedShiftCopy;
            });
        }

        void Cancel_Clicked(object sender, EventArgs e)
        {
            // Run on the main thread because navigation must happen there, and this handler can
            // also be raised from the view model.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // While the page is busy, for example during a save, the pop is skipped and the
                // page stays open.
                if (IsBusy)
                    return;
                await Navigation.PopAsync();
            });
        }

        void SiteSelection_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The site can only change when shift-sharing fields are editable and the customer
                // has at least one position to offer.
                if (!_viewModel.HasEditableShiftSharingField)
                    return;

                if (!_viewModel.Customer.Positions.Any())
                    return;

                // The site list is scoped to the customer's location id.
                var selectionPage = new ManagerScheduleSiteListPage(_viewModel.Customer.LocationId);
                selectionPage.MyListView.ItemTapped += async (sender1, itemTapped) =>
                {
                    var position = itemTapped.Item as PositionModel;
                    (sender1 as ListView).SelectedItem = null;
                    // Sites with auto-publishing are refused with an alert, and the list page is
                    // left open.
                    if (position.AutoPublishEnabled)
                    {
                        await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_GUARDHOUSE_TITLE, "Auto-publishing is configured for this site. All shifts will come from customer account.", Constants.ALERTVIEW_OK, false);
                        return;
                    }
                    if (position != null)
                    {
                        // Tapping the site that is already selected just closes the list and
                        // leaves dependent fields untouched. With no site selected, the id
                        // compares against 0.
                        if (position.PositionId == (_viewModel.SelectedSite?.Id ?? 0))
                        {
                            await Navigation.PopAsync();
                            return;
                        }
                    }

                    // Converts the tapped item into the site model, using its PositionId and
                    // PositionName as the site's Id and Name.
                    var positionModel = new PositionModel() { Id = position.PositionId, Name = position.PositionName, CustomerID = position.CustomerID };
                    _viewModel.SelectedSite = positionModel;
                    _viewModel.DefaultComplianceRoleTemplate = position?.RoleTemplate;
                    // A new site invalidates the chosen position, the service rate (when that
                    // section is visible) and the employee. All three are cleared before the list
                    // closes.
                    _viewModel.SelectedSitePosition = null;
                    if (_viewModel.IsSiteServiceSelectionVisible)
                    {
                        _viewModel.SelectedCustomerRate = null;
                        _viewModel.RefreshDefaultServiceCommand.Execute(null);
                    }
                    _viewModel.RemoveSelectedEmployeeCommand.Execute(null);
                    await Navigation.PopAsync();
                };
                await Navigation.PushAsync(selectionPage);
            });
        }

        void PositionSelection_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_viewModel.SelectedSite?.Id == null)
                    return;

                // The position list is scoped to the currently selected site id.
                var selectionPage = new PaginatedSelectionListViewPage(GalbeRio.CustomViews.SelectionListView.PaginatedSelectionType.ManagerScheduleSitePositionSelection, "Select Position", _viewModel.SelectedSite?.Id);
                selectionPage.MyListView.ItemTapped += async (sender1, itemTapped) =>
                {
                    await Navigation.PopAsync();
                    _viewModel.SelectedSitePosition = itemTapped.Item as SitePosition;
                    // Prefills the site note with the position's name, replacing any earlier
                    // value, and then loads that position's defaults.
                    _viewModel.SiteNote = _viewModel.SelectedSitePosition?.Name;
                    await _viewModel.GetSitePositionDefaults();
                };
                await Navigation.PushAsync(selectionPage);
            });
        }

        void RoleSelection_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Role editing is blocked for users who are not super admins whenever the company
                // config enables critical compliance matching.
                if (!UserDefaultsManager.IsSuperAdmin && CachedData.Instance.CompanyConfig.CriticalComplianceMatchingEnabled)
                {
                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_GUARDHOUSE_TITLE, "Your access level does not meet the requirement to update the Role template.", Constants.ALERTVIEW_OK, false);
                    return;
                }

                var selectionPage = new PaginatedSelectionListViewPage(PaginatedSelectionType.ManagerScheduleRoleSelection, "Select Role");
                selectionPage.MyListView.ItemTapped += async (sender1, itemTapped) =>
                {
                    await Navigation.PopAsync();
                    _viewModel.SelectedComplianceRoleTemplate = itemTapped.Item as Client.Models.ComplianceRoleTemplate.ComplianceRoleTemplate;
                    // Only when the auto-publish field restriction applies does a role change
                    // clear the employee. The staff list below is filtered by role template.
                    if (!_viewModel.HasAutoPublishShiftFieldRestriction)
                        return;
                    _viewModel.RemoveSelectedEmployeeCommand.Execute(null);
                };
                await Navigation.PushAsync(selectionPage);
            });
        }

        /// <summary>
        /// The picker is enabled and focused on demand, which opens its native chooser. This
        /// happens only when shift-sharing fields are editable.
        /// </summary>
        void StartTime_Tapped(object sender, EventArgs e)
        {
            if (!_viewModel.HasEditableShiftSharingField)
                return;
            StartTimePicker.IsEnabled = true;
            StartTimePicker.Focus();
        }

        void EndTime_Tapped(object sender, EventArgs e)
        {
            if (!_viewModel.HasEditableShiftSharingField)
                return;
            EndTimePicker.IsEnabled = true;
            EndTimePicker.Focus();
        }

        void StaffSelection_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!_viewModel.HasAutoPublishShiftFieldRestriction)
                    return;

                if (_viewModel.SelectedSite == null)
                {
                    await DisplayAlert(Constants.ALERTVIEW_FAILED_TITLE, "No site selected", Constants.ALERTVIEW_OK);
                    return;
                }
                // Staff candidates are filtered by site, role template, selected date and the
                // current shift id.
                var selectionPage = new ManagerStaffSelectionListPage(_viewModel.SelectedSite.Id, _viewModel.SelectedComplianceRoleTemplate?.RoleTemplateId, _viewModel.SelectedDateTime, _viewModel.ScheduleShiftId);
                selectionPage.MyListView.ItemTapped += async (sender1, itemTappedE) =>
                {
                    var vm = itemTappedE.Item as StaffSelectionItemViewModel;
                    // When CheckStaffEligibility returns true for the tapped entity, an alert is
                    // shown and the list stays open.
                    if (_viewModel.CheckStaffEligibility(vm.ShiftEmployeeOrSubcontractor))
                    {
                        await DisplayAlert(Constants.ALERTVIEW_FAILED_TITLE, "Auto-publishing is configured for this site. Please select specific staff.", Constants.ALERTVIEW_OK);
                        return;
                    }
                    await Navigation.PopAsync();
                    if (vm?.ShiftEmployeeOrSubcontractor?.Type == null)
                    {
                        await DisplayAlert(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_FAILED_MESSAGE, Constants.ALERTVIEW_OK);
                        return;
                    }
                    _viewModel.SelectedEntity = vm.ShiftEmployeeOrSubcontractor;
                    // Conflicts and the default pay group are loaded only for employees.
                    // Subcontractor selections skip both calls.
                    if (_viewModel.SelectedEntity.Type == ShiftEmployeeOrSubcontractorType.Employee)
                    {
                        _viewModel.GetEmployeeShiftConflicts();
                        _viewModel.GetDefaultPayGroupOption(_viewModel.SelectedSite.Id, _viewModel.SelectedEntity.Employee.EmployeeId);
                    }
                };
                await Navigation.PushAsync(selectionPage);
            });
        }

        void MealBreakOption_Tapped(object sender, EventArgs e)
        {
            if (!_viewModel.HasEditableShiftSharingField)
                return;
            MealBreakOptionPicker.IsEnabled = true;
            MealBreakOptionPicker.Focus();
        }

        void EndOption_Tapped(object sender, EventArgs e)
        {
            if (!_viewModel.HasEditableShiftSharingField)
                return;
            EndOptionPicker.IsEnabled = true;
            EndOptionPicker.Focus();
        }

        void timePicker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the Time property matter here. Conflicts are recomputed only when an
            // employee with a nonzero id is selected.
            if (e.PropertyName != TimePicker.TimeProperty.PropertyName)
                return;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_viewModel.SelectedEntity?.Employee == null || _viewModel.SelectedEntity.Employee.EmployeeId == 0)
                    return;
                _viewModel.GetEmployeeShiftConflicts();
            });
        }

        void ShowEditNotesPageEventHandler(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Passes the current note values and a callback, so the edited values come back
                // through EditNotesSaveChangesEventHandler.
                var editNotesPage = new EditNotesPage(_viewModel.Note, _viewModel.SiteNote, _viewModel.LongNote, _viewModel.InternalNote, _viewModel.CustomerNote, _viewModel.InvoiceNote, _viewModel.PONumber, _viewModel.CanViewNote, EditNotesSaveChangesEventHandler);
                await Navigation.PushAsync(editNotesPage);
            });
        }

        /// <summary>
        /// Stops a second publish modal from being stacked if the view model raises the event
        /// again. Only CancelEventHandler clears it.
        /// </summary>
        private bool _isShowingPublishPage;
        void ShowUpdatePublishShiftPageEventHandler(object sender, ManagerUpdatePublishedShiftType type)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_isShowingPublishPage)
                    return;

                _isShowingPublishPage = true;
                // The modal is wrapped in its own navigation page and receives the type together
                // with both result handlers.
                await Navigation.PushModalAsync(new CustomNavigationPage(new ManagerUpdatePublishedShiftPage(type, SaveAndPublishEventHandler, CancelEventHandler)));
            });
        }

        void CancelEventHandler(object sender, object obj)
        {
            _isShowingPublishPage = false;
        }

        void SaveAndPublishEventHandler(object sender, ManagerUpdatePublishedShiftResult result)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Any result type other than UpdateShift is handled as a delete, carrying the same
                // notification choices.
                if (result.Type == ManagerUpdatePublishedShiftType.UpdateShift)
                {
                    // The notification choices from the modal are forwarded unchanged to the view
                    // model's save or delete.
                    await _viewModel.CheckShiftChanges(result.HasEmailNotification, result.HasMobileNotification, result.HasSMSNotification);
                }
                else
                {
                    await _viewModel.DeleteShift(result.HasEmailNotification, result.HasMobileNotification, result.HasSMSNotification);
                }
            });
        }

        void EditNotesSaveChangesEventHandler(object sender, EditNotesResult result)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Copies every edited note field back into the view model, then pops the notes
                // page with animation.
                _viewModel.Note = result.Note;
                _viewModel.SiteNote = result.SiteNote;
                _viewModel.LongNote = result.LongNote;
                _viewModel.InternalNote = result.InternalNote;
                _viewModel.CustomerNote = result.CustomerNote;
                _viewModel.InvoiceNote = result.InvoiceNote;
                _viewModel.PONumber = result.PONumber;
                _viewModel.CanViewNote = result.CanViewNote;
                await Navigation.PopAsync(true);
            });
        }

        void ServiceSelection_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Service rates are scoped by the customer's location id and the selected site id.
                var selectionPage = new PaginatedSelectionListViewPage(PaginatedSelectionType.ManagerScheduleServiceSelection, "Select Service Rate", _viewModel.Customer.LocationId, _viewModel.SelectedSite.Id);
                selectionPage.MyListView.ItemTapped += async (sender1, itemTapped) =>
                {
                    await Navigation.PopAsync();
                    _viewModel.SelectedCustomerRate = itemTapped.Item as CustomerRate;
                };
                await Navigation.PushAsync(selectionPage);
            });
        }

        void RateSelection_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // A null result means there are no pay groups to offer, so no page is pushed.
                var payGroupOptions = await _viewModel.GetPayGroupOptions();
                if (payGroupOptions == null)
                    return;

                // Cast to the base selection type because the generic list page only accepts that
                // type.
                var selectionPage = new SelectionListViewPage(payGroupOptions.Cast<BaseSelectionModel>().ToList(), "Select");
                selectionPage.MyListView.ItemTapped += async (sender1, itemTapped) =>
                {
                    await Navigation.PopAsync();
                    _viewModel.SelectedPayGroup = itemTapped.Item as PayGroup;
                };
                await Navigation.PushAsync(selectionPage);
            });
        }

        void SaveButton_Clicked(object sender, EventArgs e)
        {
            // On Android, while the inline reject-reason layout is visible, the save button
            // dismisses that layout instead of saving.
            if (Device.RuntimePlatform == Device.Android && ManagerScheduleRejectSharedShiftStackLayout.IsVisible)
            {
                DismissRejectReasonPopUp();
                return;
            }
            _viewModel.UpdateCommand.Execute(null);
        }

        void DeleteButton_Clicked(object sender, EventArgs e)
        {
            // Deleting a shared copy first asks for a reject reason. Other shifts are deleted at
            // once with an empty string as the argument.
            if (_viewModel.IsSharedShiftCopy)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    ManagerScheduleRejectSharedShiftStackLayout.IsVisible = true;
                    SetRejectReasonEventHandler(ManagerScheduleRejectSharedShiftView);
                    return;
                }

                // Stored in the field so that DismissRejectReasonPopUp can later close this same
                // dialog.
                _customPopUpService = DependencyService.Get<ICustomPopUpService>();
                var managerScheduleRejectSharedShiftContentView = new ManagerScheduleRejectSharedShiftContentView();
                _customPopUpService.ShowDialogView(managerScheduleRejectSharedShiftContentView);
                SetRejectReasonEventHandler(managerScheduleRejectSharedShiftContentView);
                return;
            }
            _viewModel.DeleteShiftCommand.Execute(string.Empty);
        }

        /// <summary>
        /// Both close and reject hide the reason view first. Reject then passes the entered reason
        /// to the delete command.
        /// </summary>
        void SetRejectReasonEventHandler(ManagerScheduleRejectSharedShiftContentView managerScheduleRejectSharedShiftContentView)
        {
            managerScheduleRejectSharedShiftContentView.CloseEventHandler += (sender1, ea) =>
            {
                DismissRejectReasonPopUp();
            };
            managerScheduleRejectSharedShiftContentView.RejectEventHandler += (sender2, rejectReason) =>
            {
                DismissRejectReasonPopUp();
                _viewModel.DeleteShiftCommand.Execute(rejectReason);
            };
        }

        void DismissRejectReasonPopUp()
        {
            // Android hides the inline layout, while other platforms dismiss the dialog shown by
            // DeleteButton_Clicked.
            if (Device.RuntimePlatform == Device.Android)
            {
                ManagerScheduleRejectSharedShiftStackLayout.IsVisible = false;
                return;
            }
            _customPopUpService.DismissDialogView();
        }
    }
}
