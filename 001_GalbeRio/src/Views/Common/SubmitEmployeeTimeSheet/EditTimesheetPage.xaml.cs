/*
 * Runs the form for editing one employee timesheet. The constructor builds an
 * EditTimesheetViewModel from the given shift and timesheet models and from services resolved
 * through DependencyService, and makes it the binding context. The page then handles three
 * view-model events: it passes reload requests on through its own ReloadTimesheetPage event, pops
 * itself off the navigation stack, and adds a Save toolbar item whose click runs
 * SaveTimesheetCommand. Tap handlers either focus a time picker or push a selection list, and a
 * tapped list item is written back to the view model before the list is popped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.CustomControls.Control;
using GalbeRio.Common.Models;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.CustomViews;
using GalbeRio.Views.Common.SubmitEmployeeTimeSheet.ViewModel;

namespace GalbeRio.Views.Common.SubmitEmployeeTimeSheet
{
    public partial class EditTimesheetPage : BaseContentPage { 
		
		/// <summary>
		/// Raised with a null sender and null arguments, so subscribers can't rely on either.
		/// </summary>
		public EventHandler ReloadTimesheetPage;
        private EditTimesheetViewModel _viewModel;

        public EditTimesheetPage(EmployeeShiftModel employeeShiftModel,
                                    EmployeeTimesheetModel employeeTimesheetModel) {

            InitializeComponent();

            this.BindingContext = _viewModel = new EditTimesheetViewModel(employeeTimesheetModel,
                                                                          employeeShiftModel,
                                                                          DependencyService.Get<IDialogService>(),
                                                                          DependencyService.Get<ILocationsService>(),
                                                                          DependencyService.Get<ICompanyService>(),
                                                                          DependencyService.Get<ITimesheetService>());


           
            // Passes the view model's request on with null sender and args instead of the original
            // ones.
            _viewModel.ReloadTimesheetPage += (s1, args) => { ReloadTimesheetPage?.Invoke(null, null); };

			_viewModel.PopEditPage += (s1, args) =>{ 
				Device.BeginInvokeOnMainThread(async ()=>{
                	await Navigation.PopAsync();
				});
			};

			 // Each time this event is raised, another Save item is added to the toolbar.
			 _viewModel.ShowSaveToolbarButton += (s1, args) => { ProvideToolbarSaveButton();  };
        }

		private void ProvideToolbarSaveButton()
        {
            
            // The toolbar change is queued on the main thread, where UI collections are changed.
            Device.BeginInvokeOnMainThread(async () => {
                var infoToolbarItem = new BindableToolbarItem()
                {
                    Text = "Save",
                    Order = ToolbarItemOrder.Primary,
                    Priority = 0
                };
                infoToolbarItem.Clicked += InfoToolbarItem_Clicked;
                ToolbarItems.Add(infoToolbarItem);
			});

        }

		/// <summary>
		/// The command gets a null parameter, so it works from view-model state alone.
		/// </summary>
		void InfoToolbarItem_Clicked(object sender, EventArgs e) {
			_viewModel.SaveTimesheetCommand.Execute(null);
        }
		
		private void StartTimeTapped(object sender, EventArgs e) {
			startTimePicker.Focus();
		}
		
		private void EndTimeTapped(object sender, EventArgs e) {
			endTimePicker.Focus();
		}
		
		private void BreakMinutesTapped(object sender, EventArgs e) {
			// Cast enumerates BreakMinutes, and an element that isn't a BaseSelectionModel throws
			// InvalidCastException.
			List<BaseSelectionModel> baseSelectionModels = _viewModel.BreakMinutes.Cast<BaseSelectionModel>().ToList();
            SelectionListViewPage selectionListPage = new SelectionListViewPage(baseSelectionModels, "Select");

            // The handler is attached before the list page is pushed, so the first tap is handled.
            selectionListPage.MyListView.ItemTapped += async (s, itemTapped) =>
            {
                GalbeRio.Common.Models.StaffTimeSheet.BreakMinute breakMinute = itemTapped.Item as GalbeRio.Common.Models.StaffTimeSheet.BreakMinute;
                // Only the Minute value is stored, not the selected object.
                _viewModel.SelectedBreakMinutes = breakMinute.Minute;
                await this.Navigation.PopAsync();   
            };

            Device.BeginInvokeOnMainThread(async () =>
            {
                await this.Navigation.PushAsync(selectionListPage);
            });
		}
		
		private void TypeTapped(object sender, EventArgs e) {
			List<BaseSelectionModel> baseSelectionModels = _viewModel.TimesheetEntryTypes.Cast<BaseSelectionModel>().ToList();
            SelectionListViewPage selectionListPage = new SelectionListViewPage(baseSelectionModels, "Select");

            selectionListPage.MyListView.ItemTapped += async (s, itemTapped) =>
            {
                TimesheetEntryType timesheetEntryType = itemTapped.Item as TimesheetEntryType;
                // Unlike the break-minute handler, this stores the whole selected object.
                _viewModel.SelectedTimesheetEntryType = timesheetEntryType ;               
                await this.Navigation.PopAsync();      
            };

            Device.BeginInvokeOnMainThread(async () =>
            {
                await this.Navigation.PushAsync(selectionListPage);
            });
		}
    }
}
