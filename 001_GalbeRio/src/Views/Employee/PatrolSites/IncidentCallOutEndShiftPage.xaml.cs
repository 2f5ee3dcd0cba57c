/*
 * Modal page that edits the IncidentCallout held by a PatrolActivity and hands the result back
 * through ProceedEventHandler. The view model is given a PatrolActivity constructed from the one
 * passed in, plus the expected time on site. Proceed builds a fresh IncidentCallout from the view
 * model's call-out, raises the handler and then pops the modal. Close pops without raising
 * anything.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.ViewModels.PatrolSites;
using GalbeRio.Common.Models.PatrolSites;
using GalbeRio.Client.Models.PatrolSites;

namespace GalbeRio.Views.Employee.PatrolSites
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncidentCallOutEndShiftPage : ContentPage
    {
        private IncidentCallOutEndShiftViewModel _viewModel;

        /// <summary>
        /// Raised with a null sender and the rebuilt call-out; callers must assign it before the
        /// page is shown to receive the result.
        /// </summary>
        public EventHandler<IncidentCallout> ProceedEventHandler;

        public IncidentCallOutEndShiftPage(PatrolActivity patrolActivity, int expectedTimeOnSite)
        {
            InitializeComponent();

            // The view model receives a new PatrolActivity constructed from the argument, not the
            // argument itself.
            BindingContext = _viewModel = new IncidentCallOutEndShiftViewModel(new PatrolActivity(patrolActivity), expectedTimeOnSite);
        }

        private void OnTappedDate(object sender, EventArgs e)
        {
            // The tap handlers move focus to the pickers declared in XAML, so tapping the
            // displayed date or time brings up its picker.
            customDatePicker.Focus();
        }

        private void OnTappedTime(object sender, EventArgs e)
        {
            customTimePicker.Focus();

        }

        void ProceedClicked(System.Object sender, System.EventArgs e)
        {
            // Null work order and note become empty strings. The date part comes from
            // IncidentAdvisedDateTime and the time part from the AdvisedTime TimeSpan. For
            // example, an AdvisedTime of 14:30:05 gives that calendar day at 14:30:05, replacing
            // any time of day already stored, with milliseconds and whole days of the TimeSpan
            // dropped.
            IncidentCallout proceedData = new IncidentCallout()
            {
                WorkOrderNumber = _viewModel.PatrolActivity.IncidentCallout.WorkOrderNumber ?? string.Empty,
                Note = _viewModel.PatrolActivity.IncidentCallout.Note ?? string.Empty,
                IncidentCalloutId = _viewModel.PatrolActivity.IncidentCallout.IncidentCalloutId,
                IncidentAdvisedDateTime = new DateTime(_viewModel.PatrolActivity.IncidentCallout.IncidentAdvisedDateTime.Year, _viewModel.PatrolActivity.IncidentCallout.IncidentAdvisedDateTime.Month, _viewModel.PatrolActivity.IncidentCallout.IncidentAdvisedDateTime.Day, _viewModel.PatrolActivity.IncidentCallout.AdvisedTime.Hours, _viewModel.PatrolActivity.IncidentCallout.AdvisedTime.Minutes, _viewModel.PatrolActivity.IncidentCallout.AdvisedTime.Seconds),
                DocketNumber = _viewModel.PatrolActivity.IncidentCallout.DocketNumber,

            };

            ProceedEventHandler?.Invoke(null, proceedData);
            // The handler runs synchronously first; only then is the pop posted to the main
            // thread.
            Device.BeginInvokeOnMainThread(async () => await Navigation.PopModalAsync());
        }

        void CloseButtonHandleTapped(System.Object sender, System.EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () => await Navigation.PopModalAsync());
        }
    }
}
