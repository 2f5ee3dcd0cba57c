/*
 * A modal page for choosing grouped shifts to share with subcontractors. The constructor builds
 * the view model from the dependency-service schedule and dialog services, wires its success
 * callback, and starts loading at once. Tapping a list row toggles that group's selection. On
 * success the page raises SuccessShareShiftEventHandler and then closes itself.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.CustomViews;
using GalbeRio.ViewModels.ManagerSchedule;

namespace GalbeRio.Views.Manager.ScheduleShifts.Version2
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManagerScheduleShareToSubcontractorPage : BaseContentPage
    {
        public EventHandler SuccessShareShiftEventHandler;

        public ManagerScheduleShareToSubcontractorPage(int customerId, DateTime selectedDateTime)
        {
            InitializeComponent();

            ManagerScheduleShareToSubcontractorPageViewModel viewModel;
            var scheduleService = DependencyService.Get<IScheduleService>();
            var dialogService = DependencyService.Get<IDialogService>();

            BindingContext = viewModel = new ManagerScheduleShareToSubcontractorPageViewModel(customerId, 0, selectedDateTime, scheduleService, dialogService);
            viewModel.SuccessEventHandler = new EventHandler(SuccessEventHandler);

            // Loading starts in the constructor, so data is requested before the page is even
            // pushed.
            viewModel.LoadContextCommand.Execute(null);
        }

        private void SuccessEventHandler(object sender, EventArgs e)
        {
            // This runs on the main thread, where navigation must happen, and listeners are
            // notified before the modal is popped.
            Device.BeginInvokeOnMainThread(async () =>
            {
                SuccessShareShiftEventHandler?.Invoke(null, null);

                await Navigation.PopModalAsync();
            });  
        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopModalAsync();
            });   
        }

        private void CustomListViewRecycleElement_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on null items or items of any other type are ignored.
            if (!(e.Item is GroupedSubbySharingShifts groupedShift))
                return;

            groupedShift.IsSelected = !groupedShift.IsSelected;
        }
    }
}
