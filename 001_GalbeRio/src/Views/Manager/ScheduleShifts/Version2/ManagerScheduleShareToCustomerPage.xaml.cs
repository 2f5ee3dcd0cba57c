/*
 * Shows grouped shifts for one customer and date, and the manager can select them for sharing. The
 * constructor creates the view model, wires its success callback and loads the data. When the view
 * model reports success, the page raises its public SuccessShareShiftEventHandler and closes
 * itself. Cancel only closes the modal, and tapping a row flips that row's selection.
 */
using System;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.CustomControls.Control;
using GalbeRio.CustomViews;
using GalbeRio.ViewModels.ManagerSchedule;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalbeRio.Views.Manager.ScheduleShifts.Version2
{
    public partial class ManagerScheduleShareToCustomerPage : BaseContentPage
    {
        /// <summary>
        /// Public field set by the page's opener. It is raised with null args before the modal
        /// closes, and only when sharing succeeds.
        /// </summary>
        public EventHandler SuccessShareShiftEventHandler;

        public ManagerScheduleShareToCustomerPage(int customerId, DateTime selectedDateTime)
        {
            InitializeComponent();

            var scheduleService = DependencyService.Get<IScheduleService>();
            var dialogService = DependencyService.Get<IDialogService>();

            var vm = new ManagerScheduleShareToCustomerPageViewModel(customerId, 0, selectedDateTime, scheduleService, dialogService);
            BindingContext = vm;

            // The callback is attached before the load command runs, so it is already in place
            // when any later success arrives.
            vm.SuccessEventHandler = SuccessEventHandler;
            vm.LoadContextCommand.Execute(null);
        }

        void SuccessEventHandler(object sender, EventArgs e)
        {
            // The work is marshalled to the main thread, because the callback may come from a
            // background task and navigation calls must run on the UI thread.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                SuccessShareShiftEventHandler?.Invoke(null, null);

                await Navigation.PopModalAsync();
            });
        }

        void CancelButton_Clicked(object sender, EventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopModalAsync();
            });
        }

        private void CustomListViewRecycleElement_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var clickedModel = e.Item as GroupedSubbySharingShifts;
            if (clickedModel == null)
            {
                return;
            }

            // Selection is kept on the item itself, not in the list's selected item, so a second
            // tap deselects it.
            clickedModel.IsSelected = !clickedModel.IsSelected;
        }
    }
}
