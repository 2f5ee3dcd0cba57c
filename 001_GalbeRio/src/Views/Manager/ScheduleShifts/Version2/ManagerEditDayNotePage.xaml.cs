/*
 * Unpacks one day note into ManagerEditDayNoteViewModel, together with the caller's update and
 * delete callbacks and a close routine that the view model calls once either action succeeds.
 */
using System;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.CustomViews;
using GalbeRio.ViewModels.ManagerSchedule;

namespace GalbeRio.Views.Manager.ScheduleShifts.Version2
{
    /// <summary>
    /// Changes or deletes one day note; closed once either is done.
    /// </summary>
    public partial class ManagerEditDayNotePage : BaseContentPage
    {
        public ManagerEditDayNotePage(ScheduleNoteModel scheduleNote, int customerId, DateTime selectedDateTime, EventHandler successUpdateDayNoteEventHandler, EventHandler successDeleteDayNoteEventHandler)
        {
            InitializeComponent();

            var dialogService = DependencyService.Get<IDialogService>();
            var scheduleService = DependencyService.Get<IScheduleService>();

            // scheduleNote is dereferenced here, so it must not be null, and only its id, text and
            // IncludeInSchedule flag reach the view model.
            BindingContext = new ManagerEditDayNoteViewModel(scheduleNote.Id, scheduleNote.Text, scheduleNote.IncludeInSchedule, customerId, selectedDateTime,
                                                             successUpdateDayNoteEventHandler, successDeleteDayNoteEventHandler, PopPageEventHandler, dialogService, scheduleService);
        }

        void PopPageEventHandler(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Closes with PopAsync rather than the PopModalAsync used by the add-note page,
                // and the main-thread hop lets the view model call it from any thread.
                await Navigation.PopAsync();
            });
        }
    }
}
