/*
 * Gives ManagerAddDayNoteViewModel the customer, the day, the caller's success callback and the
 * services, together with this page's own close routine so the view model can dismiss the modal
 * after saving.
 */
using System;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.CustomViews;
using GalbeRio.ViewModels.ManagerSchedule;

namespace GalbeRio.Views.Manager.ScheduleShifts.Version2
{
    /// <summary>
    /// Adds a note to the selected day; shown as a modal and closed once the note is saved.
    /// </summary>
    public partial class ManagerAddDayNotePage : BaseContentPage
    {
        public ManagerAddDayNotePage(int customerId, DateTime selectedDateTime, EventHandler successAddDayNoteEventHandler)
        {
            InitializeComponent();

            var dialogService = DependencyService.Get<IDialogService>();
            var scheduleService = DependencyService.Get<IScheduleService>();

            BindingContext = new ManagerAddDayNoteViewModel(customerId, selectedDateTime, successAddDayNoteEventHandler, PopModalEventHandler, dialogService, scheduleService);
        }

        void PopModalEventHandler(object sender, EventArgs e)
        {
            // The pop is marshalled onto the main thread, so the view model may call this from any
            // thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopModalAsync();
            });
        }

        void CancelToolbarItem_Clicked(object sender, EventArgs e)
        {
            // The handler ignores its arguments, so Cancel reuses it with nulls to close without
            // saving.
            PopModalEventHandler(null, null);
        }
    }
}
