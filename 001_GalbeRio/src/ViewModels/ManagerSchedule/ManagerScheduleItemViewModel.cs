/*
 * Holds one shift row and fills in its extra details in the background after the list shows it.
 * LoadSupplementaryDetails runs three lookups in turn on a worker thread: shared-shift state, then
 * conflicts and licence state for a staffed shift, then the rejection for a subcontracted shift.
 * Each lookup writes into the EmployeeShiftModel instance the row was given and raises its own
 * property changes. The first two also post that model through MessagingCenter on the main thread
 * so an open edit page sees the same update. RequestType records which lookup is currently
 * running.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    /// <summary>
    /// One shift row of the manager schedule. Its conflicts, sharing state and subcontractor
    /// rejection are loaded after the row is shown, and the shift's edit page is told through
    /// MessagingCenter when they arrive.
    /// </summary>
    public class ManagerScheduleItemViewModel : BaseViewModel
    {
        readonly IScheduleService _scheduleService;

        public EmployeeShiftModel EmployeeShiftModel { get; }

        CellRequestType _requestType;
        public CellRequestType RequestType
        {
            get { return _requestType; }
            set
            {
                _requestType = value;
                OnPropertyChanged(nameof(RequestType));
            }
        }

        public List<ScheduleConflict> ScheduleConflicts => EmployeeShiftModel.ScheduleConflicts;

        /// <summary>
        /// False both when the list is null and when it is empty.
        /// </summary>
        public bool HasScheduleConflicts => EmployeeShiftModel.ScheduleConflicts != null && EmployeeShiftModel.ScheduleConflicts.Count > 0;

        public bool IsSharedShiftCopy => EmployeeShiftModel.IsSharedShiftCopy;

        string _rejectionReason = string.Empty;
        /// <summary>
        /// Who last rejected a subcontractor shift and why; empty when it was not rejected.
        /// </summary>
        public string RejectionReason
        {
            get { return _rejectionReason; }
            set
            {
                _rejectionReason = value;
                OnPropertyChanged(nameof(RejectionReason));
                OnPropertyChanged(nameof(HasRejectionReason));
            }
        }

        public bool HasRejectionReason => !string.IsNullOrEmpty(RejectionReason);

        public ManagerScheduleItemViewModel(EmployeeShiftModel employeeShiftModel, IScheduleService scheduleService)
        {
            EmployeeShiftModel = employeeShiftModel;
            _scheduleService = scheduleService;
        }

        /// <summary>
        /// Fire and forget: each detail is requested on its own and a failed one is skipped, so the
        /// row keeps what the shift list gave it.
        /// </summary>
        public void LoadSupplementaryDetails()
        {
            // Task.Run starts the chain without being awaited, so the caller goes on at once. The
            // three calls run one after another, and since each catches its own errors a failure
            // in one does not stop the next.
            Task.Run(async () =>
            {
                await LoadSharedShiftContext();
                await LoadShiftContext();
                await LoadSubcontractorShiftDetail();
            });
        }

        async Task LoadSharedShiftContext()
        {
            try
            {
                // Set before the request. The rejection lookup leaves it unchanged, so once all
                // three finish it reads ShiftContext for a staffed shift.
                RequestType = CellRequestType.SharedShiftContext;
                var sharedShiftContext = await _scheduleService.GetSharedShiftSupplementaryDetails(EmployeeShiftModel.Id);
                if (sharedShiftContext == null)
                {
                    // No answer leaves the row's values as the shift list gave them.
                    return;
                }

                // The model is updated in place, so any page holding the same instance sees the
                // new values.
                EmployeeShiftModel.IsSharedShiftCopy = sharedShiftContext.IsSharedShiftCopy;
                EmployeeShiftModel.IsSharedShift = sharedShiftContext.IsSharedShift;
                EmployeeShiftModel.ShiftOriginCompanyId = sharedShiftContext.ShiftOriginCompanyId;
                // Raised from the worker thread, unlike the message below.
                OnPropertyChanged(nameof(IsSharedShiftCopy));
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The model itself is the sender, so subscribers can match it against the
                    // shift they show.
                    MessagingCenter.Send(EmployeeShiftModel, Constants.MessagingCenterKey.UpdateShiftSharingCopyState.ToString());
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Conflicts are only looked up for shifts with an employee.
        /// </summary>
        async Task LoadShiftContext()
        {
            // EmployeeID is nullable and its value is needed for the request, so a shift with no
            // employee skips this lookup.
            if (EmployeeShiftModel.EmployeeID == null)
            {
                return;
            }

            try
            {
                RequestType = CellRequestType.ShiftContext;
                var shiftContext = await _scheduleService.GetScheduleShiftSupplementaryDetails(EmployeeShiftModel.Id, EmployeeShiftModel.EmployeeID.Value, UserDefaultsManager.CurrentUserCompanyId);
                if (shiftContext == null)
                {
                    return;
                }

                // A null conflict list becomes empty; HasInvalidLicenses is set without a change
                // event of its own.
                EmployeeShiftModel.ScheduleConflicts = shiftContext.ScheduleConflicts ?? new List<ScheduleConflict>();
                EmployeeShiftModel.HasInvalidLicenses = shiftContext.HasInvalidLicence;
                OnPropertyChanged(nameof(ScheduleConflicts));
                OnPropertyChanged(nameof(HasScheduleConflicts));
                Device.BeginInvokeOnMainThread(() =>
                {
                    MessagingCenter.Send(EmployeeShiftModel, Constants.MessagingCenterKey.UpdateScheduleConflicts.ToString());
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rejections are only looked up for shifts given to a subcontractor.
        /// </summary>
        async Task LoadSubcontractorShiftDetail()
        {
            if (EmployeeShiftModel.Subcontractor == null)
            {
                return;
            }

            try
            {
                var detail = await _scheduleService.GetSubContractorSupplementaryDetails(EmployeeShiftModel.Id, EmployeeShiftModel.Subcontractor.SubcontractorID, UserDefaultsManager.CurrentUserCompanyId);
                if (detail != null && detail.HasShiftRejection)
                {
                    // The template takes the subcontractor's abbreviation and the reason. A detail
                    // without a rejection leaves RejectionReason empty and HasRejectionReason
                    // false.
                    RejectionReason = string.Format(Constants.Schedule.REJECTION_REASON, detail.RejectedBySubconAbbreviation, detail.RejectionReason);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
