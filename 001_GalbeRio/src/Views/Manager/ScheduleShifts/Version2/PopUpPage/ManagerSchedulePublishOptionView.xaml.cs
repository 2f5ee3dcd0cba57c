/*
 * A pop-up offering publish shift, share to customer and share to subcontractor, plus close. Each
 * of these only raises its matching event, so the host page performs the actual action. Its view
 * model is created once in the constructor with the schedule service. LoadContext must then be
 * called with a customer and date before the counts it binds are loaded.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Client.Interfaces;
using GalbeRio.ViewModels.ManagerSchedule;

namespace GalbeRio.Views.Manager.ScheduleShifts.Version2.PopUpPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManagerSchedulePublishOptionView : ContentView
    {
        public EventHandler PublishShiftTappedEventHandler;
        public EventHandler ShareToCustomerTappedEventHandler;
        public EventHandler ShareToSubcontractorTappedEventHandler;
        public EventHandler CloseEventHandler;

        /// <summary>
        /// This is kept as a field so that LoadContext reaches the same view model that is bound.
        /// </summary>
        private readonly ManagerSchedulePublishOptionsPageViewModel _managerSchedulePublishOptionsPageViewModel;

        public ManagerSchedulePublishOptionView()
        {
            InitializeComponent();

            var scheduleService = DependencyService.Get<IScheduleService>();

            BindingContext = _managerSchedulePublishOptionsPageViewModel = new ManagerSchedulePublishOptionsPageViewModel(scheduleService);
        }

        /// <summary>
        /// Order matters here: the customer and date are set on the view model before either count
        /// command executes. Calling this again reuses the same view model with new values.
        /// </summary>
        public void LoadContext(int customerId, DateTime selectedDateTime)
        {
            _managerSchedulePublishOptionsPageViewModel.SetVariables(customerId, selectedDateTime);
            _managerSchedulePublishOptionsPageViewModel.LoadPublishToCustomerCountCommand.Execute(null);
            _managerSchedulePublishOptionsPageViewModel.LoadPublishToSubcontractorCountCommand.Execute(null);
        }

        private void CloseButton_Clicked(object sender, EventArgs e)
        {
            CloseEventHandler?.Invoke(null, null);
        }

        private void PublishShift_Tapped(object sender, EventArgs e)
        {
            PublishShiftTappedEventHandler?.Invoke(null, null);
        }

        private void ShareToCustomer_Tapped(object sender, EventArgs e)
        {
            ShareToCustomerTappedEventHandler?.Invoke(null, null);
        }

        private void ShareToSubcontractor_Tapped(object sender, EventArgs e)
        {
            ShareToSubcontractorTappedEventHandler?.Invoke(null, null);
        }
    }
}
