using System;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    /// <summary>
    /// Shared state of the day note pages: the customer and day the notes belong to, the note
    /// being edited and the services the add, edit and list view models call.
    /// </summary>
    public class ManagerDayNoteViewModel : BaseViewModel
    {
        protected readonly IDialogService _dialogService;
        protected readonly IScheduleService _scheduleService;

        /// <summary>
        /// Raised to close the page once a change is saved; null for the list.
        /// </summary>
        protected EventHandler PopModalEventHandler;

        public int CustomerId { get; }

        public DateTime SelectedDateTime { get; }

        DayNoteRequestType _requestType;
        public DayNoteRequestType RequestType
        {
            get { return _requestType; }
            set
            {
                _requestType = value;
                OnPropertyChanged(nameof(RequestType));
            }
        }

        int _dayNoteId;
        public int DayNoteId
        {
            get { return _dayNoteId; }
            set
            {
                _dayNoteId = value;
                OnPropertyChanged(nameof(DayNoteId));
            }
        }

        string _dayNote = string.Empty;
        public string DayNote
        {
            get { return _dayNote; }
            set
            {
                // A cleared editor gives null; an empty string keeps the length checks working.
                _dayNote = value ?? string.Empty;
                OnPropertyChanged(nameof(DayNote));
            }
        }

        bool _includeInSchedule;
        public bool IncludeInSchedule
        {
            get { return _includeInSchedule; }
            set
            {
                _includeInSchedule = value;
                OnPropertyChanged(nameof(IncludeInSchedule));
            }
        }

        public ManagerDayNoteViewModel(int customerId, DateTime selectedDateTime, EventHandler popModalEventHandler, IDialogService dialogService, IScheduleService scheduleService)
        {
            CustomerId = customerId;
            SelectedDateTime = selectedDateTime;
            PopModalEventHandler = popModalEventHandler;
            _dialogService = dialogService;
            _scheduleService = scheduleService;
        }
    }
}
