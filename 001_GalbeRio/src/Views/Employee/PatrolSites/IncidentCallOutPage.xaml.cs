/*
 * Modal page that collects a new incident call-out and passes it to ProceedEventHandler. The
 * optional docket number goes to IncidentCallOutViewModel. Proceed builds an IncidentCallout from
 * the view model's fields, raises the handler and pops the modal. Close pops without raising
 * anything.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.ViewModels.PatrolSites;
using GalbeRio.Common.Models.PatrolSites;

namespace GalbeRio.Views.Employee.PatrolSites
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncidentCallOutPage : ContentPage
    {
        public EventHandler CloseEventHandler;
        public EventHandler<IncidentCallout> ProceedEventHandler;
        private IncidentCallOutViewModel _viewModel;

        public IncidentCallOutPage(int? docketNumber)
        {
            InitializeComponent();

            BindingContext = _viewModel = new IncidentCallOutViewModel(docketNumber);

        }

        private void OnTappedDate(object sender, EventArgs e)
        {
            customDatePicker.Focus();
        }

        private void OnTappedTime(object sender, EventArgs e)
        {
            customTimePicker.Focus();

        }

        void ProceedClicked(System.Object sender, System.EventArgs e)
        {
            // Null work order and note become empty strings, and IncidentCalloutId is left null.
            // The date is taken from SelectedDate and the time from SelectedTime's hours, minutes
            // and seconds, so a SelectedTime of 9:05:00 yields 09:05:00 on the selected day.
            IncidentCallout proceedData = new IncidentCallout()
            {
                WorkOrderNumber = _viewModel.WorkOrderNumber == null ?  string.Empty : _viewModel.WorkOrderNumber,
                Note = _viewModel.Note == null ? string.Empty : _viewModel.Note,
                IncidentCalloutId = null,
                IncidentAdvisedDateTime = new DateTime(_viewModel.SelectedDate.Year, _viewModel.SelectedDate.Month, _viewModel.SelectedDate.Day, _viewModel.SelectedTime.Hours, _viewModel.SelectedTime.Minutes, _viewModel.SelectedTime.Seconds),
                DocketNumber = _viewModel.DocketNumber,

            };

            // The handler is invoked with a null sender before the pop is queued, so subscribers
            // see the data while this page is still on the modal stack.
            ProceedEventHandler?.Invoke(null, proceedData);
            Device.BeginInvokeOnMainThread(async () => await Navigation.PopModalAsync());
        }

        void CloseButtonHandleTapped(System.Object sender, System.EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () => await Navigation.PopModalAsync());
        }
    }
}
