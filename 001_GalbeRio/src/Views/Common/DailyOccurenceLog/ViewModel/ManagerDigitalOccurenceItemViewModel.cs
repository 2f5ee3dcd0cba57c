/*
 * Presents one digital occurrence log as read-only row properties that read straight from the log.
 * Its one action flips the log's show-to-customer flag on the server. The local log changes only
 * after the service call returns without an exception. The notices for ShowToCustomer and
 * StatusImage are then raised here, because the log is edited in place and not replaced. IsBusy
 * from the base class guards against overlapping calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.DigitalOccurence;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.DailyOccurenceLog.ViewModel
{
    /// <summary>
    /// One occurrence log in a list: what the row shows, and the switch that lets the customer see
    /// the log.
    /// </summary>
    public class ManagerDigitalOccurenceItemViewModel : BaseViewModel
    {
        #region Fields
        private readonly IDigitalOccurenceService _digitalOccurenceService;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// The two image file names StatusImage chooses between for the row's checkbox.
        /// </summary>
        private const string CHECKED_IMAGE = "checked.png";
        private const string UNCHECKED_IMAGE = "unchecked.png";
        #endregion

        #region Properties
        private DigitalOccurenceLog _digitalOccurenceLog;
        public DigitalOccurenceLog DigitalOccurenceLog
        {
            get { return _digitalOccurenceLog; }
            set
            {
                _digitalOccurenceLog = value;
                OnPropertyChanged(nameof(DigitalOccurenceLog));
            }
        }

        /// <summary>
        /// These getters read DigitalOccurenceLog without a null check, so the log passed in must
        /// not be null.
        /// </summary>
        public DateTime? DateCreated => DigitalOccurenceLog.DateCreated;
        public DateTime? DateModified => DigitalOccurenceLog.ModifiedDate;

        /// <summary>
        /// A log counts as modified once it has a modified date other than its creation date.
        /// </summary>
        public bool IsModified => DigitalOccurenceLog.ModifiedDate.HasValue && DigitalOccurenceLog.ModifiedDate != DigitalOccurenceLog.DateCreated;

        public string PositionName => DigitalOccurenceLog.PositionName;
        public string GuardName => DigitalOccurenceLog.SubmittedByName;
        /// <summary>
        /// The name is hidden when the submitter name is null or empty.
        /// </summary>
        public bool IsGuardNameVisible => !string.IsNullOrEmpty(GuardName);
        public string Note => DigitalOccurenceLog.Note;
        public bool IsSubmittedByManager => DigitalOccurenceLog.IsSubmittedByManager;

        /// <summary>
        /// This reads from the log, so it changes only when the log itself is updated.
        /// </summary>
        public bool ShowToCustomer => DigitalOccurenceLog.ShowToCustomer;

        /// <summary>
        /// A ticked box while the customer can see the log.
        /// </summary>
        public string StatusImage => ShowToCustomer ? CHECKED_IMAGE : UNCHECKED_IMAGE;
        #endregion

        #region Constructor
        public ManagerDigitalOccurenceItemViewModel(DigitalOccurenceLog digitalOccurenceLog, IDigitalOccurenceService digitalOccurenceService, IDialogService dialogService)
        {
            DigitalOccurenceLog = digitalOccurenceLog;
            _digitalOccurenceService = digitalOccurenceService;
            _dialogService = dialogService;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Flips whether the customer sees the log. A second tap while the first is still running
        /// is ignored.
        /// </summary>
        public async Task UpdateShowToCustomerStatus()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // The new value is worked out once and used for both the request and the local
                // update. For example, a log the customer can see sends false and then stores
                // false.
                var showToCustomer = !ShowToCustomer;
                await _digitalOccurenceService.UpdateShowToCustomerStatus(new DigitalOccurenceShowToCustomer { Id = DigitalOccurenceLog.Id, ShowToCustomer = showToCustomer });
                // This is reached only if the request did not throw. On failure the log and the
                // checkbox image keep their old state.
                DigitalOccurenceLog.ShowToCustomer = showToCustomer;
                OnPropertyChanged(nameof(ShowToCustomer));
                OnPropertyChanged(nameof(StatusImage));
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException apiException)
            {
                var validationResult = apiException.GetValidationResult();
                // The server's validation message and code are shown to the user.
                await _dialogService.ShowFailedDisplayAlertView(validationResult.Message, validationResult.Code, false);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, $"{nameof(ManagerDigitalOccurenceItemViewModel)}.{nameof(UpdateShowToCustomerStatus)}" } });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                // The guard is released even after a failure, so the next tap is accepted.
                IsBusy = false;
            }
        }
        #endregion
    }
}
