/*
 * Holds the values of the call-out form for binding. The advised date and time default to the
 * moment the view model is built, and the docket number is fixed at construction.
 */
using System;

namespace GalbeRio.ViewModels.PatrolSites
{
    /// <summary>
    /// The details of a new incident call-out: when it was advised, the work order, a note and the
    /// docket number, when the company numbers its call-outs.
    /// </summary>
    public class IncidentCallOutViewModel : BaseViewModel
    {
        DateTime _selectedDate = DateTime.Today;
        /// <summary>
        /// Seconds are dropped: at 14:37:52 the default becomes 14:37:00.
        /// </summary>
        TimeSpan _selectedTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 0);
        string _workOrderNumber;
        string _note;

        public IncidentCallOutViewModel(int? docketNumber)
        {
            DocketNumber = docketNumber;
        }

        public int? DocketNumber { get; }

        /// <summary>
        /// False when the company does not number call-outs. DocketNumber never changes after
        /// construction, so this value needs no change notification.
        /// </summary>
        public bool HasDocketNumber => DocketNumber.HasValue;

        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                _selectedDate = value;
                OnPropertyChanged(nameof(SelectedDate));
            }
        }

        public TimeSpan SelectedTime
        {
            get => _selectedTime;
            set
            {
                _selectedTime = value;
                OnPropertyChanged(nameof(SelectedTime));
            }
        }

        public string WorkOrderNumber
        {
            get => _workOrderNumber;
            set
            {
                _workOrderNumber = value;
                OnPropertyChanged(nameof(WorkOrderNumber));
            }
        }

        public string Note
        {
            get => _note;
            set
            {
                _note = value;
                OnPropertyChanged(nameof(Note));
            }
        }
    }
}
