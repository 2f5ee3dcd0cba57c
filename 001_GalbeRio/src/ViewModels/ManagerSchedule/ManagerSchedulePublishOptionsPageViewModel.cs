/*
 * Holds two counts of shifts that can be published for the week containing the selected date: one
 * for the customer and one for subcontractors. Each count has its own load command. SetVariables
 * must run before either command, because both read the customer id and date it stores; until then
 * they see 0 and the default DateTime. Each command asks the schedule service for the range from
 * GetStartDayOfTheWeek to GetEndDayOfTheWeek of that date. It writes the answer to a property
 * whose setter raises change notification.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    /// <summary>
    /// Counts of the week's shifts that can be shared to the customer and to subcontractors, shown
    /// beside the publish options.
    /// </summary>
    public class ManagerSchedulePublishOptionsPageViewModel : BaseViewModel
    {
        readonly IScheduleService _scheduleService;
        int _customerId;
        DateTime _selectedDateTime;

        int _publishToCustomerCount;
        public int PublishToCustomerCount
        {
            get { return _publishToCustomerCount; }
            set
            {
                _publishToCustomerCount = value;
                OnPropertyChanged(nameof(PublishToCustomerCount));
            }
        }

        int _publishToSubcontractorCount;
        public int PublishToSubcontractorCount
        {
            get { return _publishToSubcontractorCount; }
            set
            {
                _publishToSubcontractorCount = value;
                OnPropertyChanged(nameof(PublishToSubcontractorCount));
            }
        }

        public ManagerSchedulePublishOptionsPageViewModel(IScheduleService scheduleService)
        {
            _scheduleService = scheduleService;
        }

        /// <summary>
        /// Stores the inputs shared by both load commands, and must be called before them; calling
        /// it again only changes what the next command run uses.
        /// </summary>
        public void SetVariables(int customerId, DateTime selectedDateTime)
        {
            _customerId = customerId;
            _selectedDateTime = selectedDateTime;
        }

        /// <summary>
        /// A failed count shows as 0; the option itself stays usable.
        /// </summary>
        public ICommand LoadPublishToCustomerCountCommand => new Command(async () =>
        {
            try
            {
                // The week range is taken from the stored date each time the command runs; any
                // exception, a lost connection included, lands in the catch below without an
                // alert.
                PublishToCustomerCount = await _scheduleService.GetPublishToCustomerCount(_customerId, 0, _selectedDateTime.GetStartDayOfTheWeek(), _selectedDateTime.GetEndDayOfTheWeek());
            }
            catch (Exception)
            {
                PublishToCustomerCount = 0;
            }
        });

        public ICommand LoadPublishToSubcontractorCountCommand => new Command(async () =>
        {
            try
            {
                // Same customer, second argument and week range as the customer count; a failure
                // likewise leaves 0 and shows nothing.
                PublishToSubcontractorCount = await _scheduleService.GetPublishToSubcontractorCount(_customerId, 0, _selectedDateTime.GetStartDayOfTheWeek(), _selectedDateTime.GetEndDayOfTheWeek());
            }
            catch (Exception)
            {
                PublishToSubcontractorCount = 0;
            }
        });
    }
}
