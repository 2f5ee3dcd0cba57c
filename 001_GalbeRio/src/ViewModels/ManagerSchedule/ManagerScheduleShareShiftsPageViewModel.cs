/*
 * Base for the share-to-customer and share-to-subcontractor pages, with the customer, group and
 * date fixed at construction. LoadContextCommand fetches the week's shifts through the subclass's
 * LoadShifts, passes them to its Group and publishes the result as GroupedShifts. ShareCommand
 * flattens every selected group into one list and hands it to the subclass's Share. It then shows
 * a success, failure or exception dialog. Before each call RequestType is set to the subclass's
 * load or send value, alongside IsBusy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    /// <summary>
    /// The week's shifts that can be shared, in groups; the selected groups are shared in one
    /// request. The subclass says which list to load, how to group it and how to share it.
    /// </summary>
    public abstract class ManagerScheduleShareShiftsPageViewModel : BaseViewModel
    {
        protected readonly int _customerId;
        protected readonly int _customerGroupId;
        protected readonly DateTime _selectedDateTime;
        protected readonly IScheduleService _scheduleService;
        readonly IDialogService _dialogService;

        /// <summary>
        /// Raised with null sender and arguments once the shifts are shared.
        /// </summary>
        public EventHandler SuccessEventHandler;

        /// <summary>
        /// Set from LoadRequestType or SendRequestType when a command starts and not reset when it
        /// ends, so after a share it keeps the send value.
        /// </summary>
        ShiftSharingRequestType _requestType;
        public ShiftSharingRequestType RequestType
        {
            get { return _requestType; }
            set
            {
                _requestType = value;
                OnPropertyChanged(nameof(RequestType));
            }
        }

        /// <summary>
        /// Starts as an empty list, so ShareCommand run before any load finds nothing selected and
        /// shows the no-shifts alert.
        /// </summary>
        List<GroupedSubbySharingShifts> _groupedShifts = new List<GroupedSubbySharingShifts>();
        public List<GroupedSubbySharingShifts> GroupedShifts
        {
            get { return _groupedShifts; }
            set
            {
                _groupedShifts = value;
                OnPropertyChanged(nameof(GroupedShifts));
            }
        }

        protected ManagerScheduleShareShiftsPageViewModel(int customerId, int customerGroupId, DateTime selectedDateTime, IScheduleService scheduleService, IDialogService dialogService)
        {
            _customerId = customerId;
            _customerGroupId = customerGroupId;
            _selectedDateTime = selectedDateTime;
            _scheduleService = scheduleService;
            _dialogService = dialogService;
        }

        /// <summary>
        /// Unlike ShareCommand, this command does not check IsBusy before starting.
        /// </summary>
        public ICommand LoadContextCommand => new Command(async () =>
        {
            RequestType = LoadRequestType;
            IsBusy = true;
            try
            {
                // A null result from LoadShifts becomes an empty list, so Group never receives
                // null; on an exception GroupedShifts keeps whatever it held before.
                GroupedShifts = Group(await LoadShifts() ?? new List<SubbySharingShift>());
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        });

        public ICommand ShareCommand => new Command(async () =>
        {
            // Ignores a tap while a load or share is running; IsBusy is only raised after the
            // selection check below.
            if (IsBusy)
            {
                return;
            }

            // Selection is per group: each selected group adds all of its shifts, so groups of 2
            // and 3 shifts with only the second selected give a list of 3.
            var selectedShifts = GroupedShifts.Where(g => g.IsSelected).SelectMany(g => g).ToList();
            if (!selectedShifts.Any())
            {
                await _dialogService.ShowFailedDisplayAlertView("No shifts selected", false);
                return;
            }

            RequestType = SendRequestType;
            IsBusy = true;
            // Three outcomes: null means an exception occurred and its alert was already shown, so
            // the finally block adds nothing; true and false come from Share.
            bool? isSuccess = null;
            try
            {
                isSuccess = await Share(selectedShifts);
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
                // The success alert is awaited before SuccessEventHandler fires, so listeners run
                // only once that alert's task completes.
                if (isSuccess == true)
                {
                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_SUCCESS_TITLE, SuccessMessage, Constants.ALERTVIEW_OK, false);
                    SuccessEventHandler?.Invoke(null, null);
                }
                if (isSuccess == false)
                {
                    await _dialogService.ShowFailedDisplayAlertView("Sharing of shifts failed", false);
                }
            }
        });

        protected abstract ShiftSharingRequestType LoadRequestType { get; }

        protected abstract ShiftSharingRequestType SendRequestType { get; }

        protected abstract string SuccessMessage { get; }

        /// <summary>
        /// May return null; the load command treats null as no shifts.
        /// </summary>
        protected abstract Task<List<SubbySharingShift>> LoadShifts();

        /// <summary>
        /// Whatever list this returns becomes GroupedShifts, the units the user selects.
        /// </summary>
        protected abstract List<GroupedSubbySharingShifts> Group(List<SubbySharingShift> shifts);

        /// <summary>
        /// The returned bool decides between the success and failure alerts; exceptions thrown here
        /// are caught and alerted by ShareCommand.
        /// </summary>
        protected abstract Task<bool> Share(List<SubbySharingShift> selectedShifts);
    }
}
