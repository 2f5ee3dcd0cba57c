/*
 * Runs a manager's schedule screen for one location. The constructor resolves services through
 * DependencyService, builds and binds the view model, and starts loading. Tap handlers open pages
 * for adding, editing and publishing shifts and for day notes. Each page gets the view model's
 * current location, date and customer, plus a callback that reloads the shift list or the schedule
 * config when the page reports success. The date picker and the publish options split by platform:
 * Android uses a native picker service and an inline layout, while other platforms use the XAML
 * DatePicker and a pop-up service.
 */
using System;
using Xamarin.Forms;
using GalbeRio.Client;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.CustomControls;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomViews;
using GalbeRio.Interfaces;
using GalbeRio.Views.Manager.ScheduleShifts.Version2;
using GalbeRio.Views.Manager.ScheduleShifts.Version2.PopUpPage;
using GalbeRio.ViewModels.ManagerSchedule;

namespace GalbeRio.Views.Manager.ScheduleShifts
{
    public partial class ManagerSchedulePage : BaseContentPage
    {
        /// <summary>
        /// The only view model and also the BindingContext; every handler reads SelectedDateTime
        /// and Customer from it, so a page it opens gets whatever date is selected at tap time.
        /// </summary>
        readonly ManagerSchedulePageViewModel _managerSchedulePageViewModel;

        /// <summary>
        /// Assigned only on the non-Android branch of OptionsButtonTapped, and
        /// DismissPublishOptionPopUp uses it on that same branch, so the options pop-up must have
        /// been shown before it can be dismissed.
        /// </summary>
        private ICustomPopUpService _customPopUpService;

        public ManagerSchedulePage(AssignedLocationModel assignedLocationModel)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, Constants.BACK_BUTTON_TITLE);

            // The null-conditional gives a null title instead of throwing for a null location; the
            // view model still receives that null model.
            Title = assignedLocationModel?.Name;

            IScheduleService scheduleService = DependencyService.Get<IScheduleService>();
            ICompanyService companyService = DependencyService.Get<ICompanyService>();
            IDialogService dialogService = DependencyService.Get<IDialogService>();
            // Assigning both in one expression keeps the binding and the field on the same
            // instance.
            BindingContext = _managerSchedulePageViewModel = new ManagerSchedulePageViewModel(assignedLocationModel, scheduleService, companyService, dialogService);

            // Loading is started from the constructor, so the fetch begins before the page is
            // shown.
            _managerSchedulePageViewModel.LoadContextCommand.Execute(null);
        }

        void DatePickerButtonTapped(object sender, EventArgs e)
        {
            // On Android the picker service's callback writes the date and refreshes at once;
            // elsewhere the XAML DatePicker is enabled and focused, and the refresh comes later
            // from DatePickerDateSelected.
            if (Device.RuntimePlatform == Device.Android)
            {
                DependencyService.Get<IWidgetPickerService>().ShowDatePicker((o, dateTime) =>
                {
                    _managerSchedulePageViewModel.SelectedDateTime = dateTime;
                    _managerSchedulePageViewModel.RefreshCommand.Execute(null);
                });
            }
            else
            {
                DatePicker.IsEnabled = true;
                DatePicker.Focus();
            }
        }

        void DatePickerDateSelected(object sender, DateChangedEventArgs e)
        {
            // Reads no date from e; it only runs the refresh.
            _managerSchedulePageViewModel.RefreshCommand.Execute(null);
        }

        void AddShiftButtonTapped(object sender, EventArgs e)
        {
            // The modal add page gets SuccessAddShiftEventHandler, so a saved shift reloads the
            // list.
            Device.BeginInvokeOnMainThread(async () =>
            {
                CustomNavigationPage navigationPage = new CustomNavigationPage(new ManagerAddShiftPage(_managerSchedulePageViewModel.SelectedDateTime, _managerSchedulePageViewModel.Customer, _managerSchedulePageViewModel.HasSubcontractorSharing, SuccessAddShiftEventHandler));
                await Navigation.PushModalAsync(navigationPage);
            });
        }

        void OptionsButtonTapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    // Android shows the option view embedded in this page and rewires it on every
                    // tap; other platforms build a fresh option view each time and show it through
                    // the pop-up service.
                    ManagerSchedulePublishOptionStackLayout.IsVisible = true;
                    SetPublishOptionsEventHandler(ManagerSchedulePublishOptionView);
                    this.ManagerSchedulePublishOptionView.LoadContext(_managerSchedulePageViewModel.Customer.LocationId, _managerSchedulePageViewModel.SelectedDateTime);
                }
                else
                {
                    _customPopUpService = DependencyService.Get<ICustomPopUpService>();

                    ManagerSchedulePublishOptionView  managerPublishShiftsOptionPage = new ManagerSchedulePublishOptionView();
                    SetPublishOptionsEventHandler(managerPublishShiftsOptionPage);
                    managerPublishShiftsOptionPage.LoadContext(_managerSchedulePageViewModel.Customer.LocationId, _managerSchedulePageViewModel.SelectedDateTime);

                    _customPopUpService.ShowDialogView(managerPublishShiftsOptionPage);
                }
            });
        }

        /// <summary>
        /// Wires the four callbacks of an options view. Each action first dismisses the options UI,
        /// then opens its page modally inside a CustomNavigationPage. Publish and both share pages
        /// report success through PublishShiftSuccessEventHandler, which reloads the list. The
        /// handlers are assigned with =, so rewiring the same Android view replaces them instead of
        /// stacking them.
        /// </summary>
        void SetPublishOptionsEventHandler(ManagerSchedulePublishOptionView managerPublishShiftsOptionPage)
        {
            managerPublishShiftsOptionPage.PublishShiftTappedEventHandler = new EventHandler(async (sender1, ea) =>
            {
                DismissPublishOptionPopUp();
                ManagerPublishShiftsPage managerPublishShiftsPage = new ManagerPublishShiftsPage(_managerSchedulePageViewModel.Customer.LocationId, _managerSchedulePageViewModel.SelectedDateTime, PublishShiftSuccessEventHandler);
                await Navigation.PushModalAsync(new CustomNavigationPage(managerPublishShiftsPage));
            });

            managerPublishShiftsOptionPage.CloseEventHandler = new EventHandler((sender1, ea) =>
            {
                DismissPublishOptionPopUp();
            });

            managerPublishShiftsOptionPage.ShareToCustomerTappedEventHandler = new EventHandler(async (sender1, ea) =>
            {
                DismissPublishOptionPopUp();
                ManagerScheduleShareToCustomerPage managerScheduleShareToCustomerPage = new ManagerScheduleShareToCustomerPage(_managerSchedulePageViewModel.Customer.LocationId, _managerSchedulePageViewModel.SelectedDateTime);
                // The share page takes its success callback as a property set after construction,
                // while the publish page takes it as a constructor argument.
                managerScheduleShareToCustomerPage.SuccessShareShiftEventHandler = new EventHandler(PublishShiftSuccessEventHandler);
                await Navigation.PushModalAsync(new CustomNavigationPage(managerScheduleShareToCustomerPage));
            });

            managerPublishShiftsOptionPage.ShareToSubcontractorTappedEventHandler = new EventHandler(async (sender1, ea) =>
            {
                DismissPublishOptionPopUp();
                ManagerScheduleShareToSubcontractorPage managerScheduleShareToSubcontractorPage = new ManagerScheduleShareToSubcontractorPage(_managerSchedulePageViewModel.Customer.LocationId, _managerSchedulePageViewModel.SelectedDateTime);
                managerScheduleShareToSubcontractorPage.SuccessShareShiftEventHandler = new EventHandler(PublishShiftSuccessEventHandler);
                await Navigation.PushModalAsync(new CustomNavigationPage(managerScheduleShareToSubcontractorPage));
            });
        }

        void DismissPublishOptionPopUp()
        {
            // Mirrors the platform split in OptionsButtonTapped: hide the inline layout on
            // Android, dismiss the pop-up elsewhere.
            if (Device.RuntimePlatform == Device.Android)
            {
                ManagerSchedulePublishOptionStackLayout.IsVisible = false;
            }
            else
            {
                _customPopUpService.DismissDialogView();
            }
        }

        void AddDayNoteTapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Day note pages get DayNoteModificationSuccessEventHandler, which reloads the
                // schedule config rather than the shift list.
                CustomNavigationPage navigationPage = new CustomNavigationPage(new ManagerAddDayNotePage(_managerSchedulePageViewModel.Customer.LocationId, _managerSchedulePageViewModel.SelectedDateTime, DayNoteModificationSuccessEventHandler));
                await Navigation.PushModalAsync(navigationPage);
            });
        }

        void DayNoteListTapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                ManagerDayNotesPage managerDayNotesPage = new ManagerDayNotesPage(_managerSchedulePageViewModel.Customer.LocationId, _managerSchedulePageViewModel.SelectedDateTime, DayNoteModificationSuccessEventHandler);
                // Pushed onto the navigation stack rather than shown modally, unlike the add note
                // page.
                await Navigation.PushAsync(managerDayNotesPage);
            });
        }

        void SuccessAddShiftEventHandler(object sender, EmployeeShiftModel employeeShiftModel)
        {
            // Marshalled to the main thread; the edit, delete and publish handlers below run the
            // same reload command directly, on whichever thread raises them.
            Device.BeginInvokeOnMainThread(async () =>
            {
                _managerSchedulePageViewModel.ReloadListCommand.Execute(null);
            });
        }

        void SuccessEditShiftEventHandler(object sender, EmployeeShiftModel employeeShiftModel)
        {
            _managerSchedulePageViewModel.ReloadListCommand.Execute(null);
        }

        void DeleteShiftSuccessEventHandler(object sender, int scheduleShiftId)
        {
            _managerSchedulePageViewModel.ReloadListCommand.Execute(null);
        }

        void PublishShiftSuccessEventHandler(object sender, EventArgs e)
        {
            _managerSchedulePageViewModel.ReloadListCommand.Execute(null);
        }

        void DayNoteModificationSuccessEventHandler(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Awaits the view model's config fetch directly instead of executing a command.
                await _managerSchedulePageViewModel.GetManagerScheduleConfig();
            });
        }

        void CustomListViewRecycleElement_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on any item that is not a ManagerScheduleItemViewModel are ignored.
            if (!(e.Item is ManagerScheduleItemViewModel managerScheduleItemViewModel))
            {
                return;
            }

            // Built on the tapping thread before the dispatch. It receives both the edit and the
            // delete callbacks, and each of them reloads the list.
            ManagerEditShiftPage managerEditShiftPage = new ManagerEditShiftPage(managerScheduleItemViewModel.EmployeeShiftModel, _managerSchedulePageViewModel.SelectedDateTime, _managerSchedulePageViewModel.Customer, _managerSchedulePageViewModel.HasSubcontractorSharing, SuccessEditShiftEventHandler, DeleteShiftSuccessEventHandler);

            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushAsync(managerEditShiftPage);
            });
        }
    }
}
