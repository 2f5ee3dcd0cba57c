/*
 * Loads the day notes for one customer and date through the schedule service and exposes them as a
 * bindable list, reusing the base view model's customer, date, services and busy state.
 * GetDayNotesCommand marks the request type, sets IsBusy, replaces ScheduleNotes with the fetched
 * list, shows an alert on failure, and clears IsBusy in every case.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    public class ManagerDayNoteListViewModel : ManagerDayNoteViewModel
    {
        private List<ScheduleNoteModel> _scheduleNotes = new List<ScheduleNoteModel>();
        /// <summary>
        /// The setter replaces the whole list and raises a change notification; items changed
        /// inside the list raise none.
        /// </summary>
        public List<ScheduleNoteModel> ScheduleNotes
        {
            get => _scheduleNotes;
            set
            {
                _scheduleNotes = value;
                OnPropertyChanged(nameof(ScheduleNotes));
            }
        }

		/// <summary>
		/// Passes null as the base constructor's third argument and forwards the customer, date and
		/// both services.
		/// </summary>
		public ManagerDayNoteListViewModel(int customerId, DateTime selectedDateTime, IDialogService dialogService, IScheduleService scheduleService)
            : base(customerId, selectedDateTime, null, dialogService, scheduleService)
        {
        }
        //API Commands
        public ICommand GetDayNotesCommand => new Command(async item =>
        {
            RequestType = DayNoteRequestType.FetchDayNotes;
            IsBusy = true;
            try
            {        
                ScheduleNotes = await _scheduleService.GetDayNotes(CustomerId, SelectedDateTime);
            }
            catch (NoInternetException exception)
            {
                // A lost connection gets a specific message, and any other exception gets the
                // generic failure alert.
                await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE, false);
            }
            catch(Exception exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
                return;
            }
            finally
            {
                IsBusy = false;
            }
        });
    }
}
