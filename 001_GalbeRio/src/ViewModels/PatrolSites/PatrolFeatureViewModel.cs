/*
 * Drives one patrol site page. The constructor stores the site and the runsheet ids, makes sure
 * the location listener runs, and loads the site details, instructions and the patrol already
 * running here. Starting and ending a patrol follow the same path: a GPS fix from GetPosition, a
 * range check against the site, a service call, the success animation, then
 * PatrolActivityChangedHandler. Screens such as call-out details, scanning and contacts are left
 * to the page through the navigation events. RequestType selects the loading message, and every
 * failure passes through ShowRequestFailure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models;
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.PatrolSites;
using GalbeRio.Helpers;
using GalbeRio.UtilityClass;

namespace GalbeRio.ViewModels.PatrolSites
{
    /// <summary>
    /// One patrol site: its details and instructions, and the patrol on it. A patrol starts on
    /// site, or off site when the guard confirms being in, and may start as an incident call-out;
    /// checkpoints are scanned while it runs.
    /// </summary>
    public class PatrolFeatureViewModel : BaseViewModel
    {
        #region Private Fields

        readonly IPatrolSiteService _patrolSiteService;
        readonly IPatrolActivityService _patrolActivityService;
        readonly ICompanyService _companyService;
        readonly IDialogService _dialogService;
        /// <summary>
        /// Sent when a patrol starts; when it ends, the running activity's own runsheet ids take
        /// precedence over these.
        /// </summary>
        readonly int? _runsheetSessionId;
        readonly int? _runsheetSessionVisitId;

        PatrolSite _patrolSite;
        PatrolSiteInstruction _patrolSiteInstruction;
        PatrolActivity _currentPatrolActivity;
        PatrolFeatureRequestType _requestType;
        bool _isSuccessAnimating;
        /// <summary>
        /// Counts every GPS retry made by this view model, whether starting or ending, and is sent
        /// in UserCoordinates as GPSRefreshCount.
        /// </summary>
        int _gPSRefreshCounter;

        #endregion

        #region Events

        /// <summary>
        /// Raised with the docket number of a new call-out, or null, to ask for its details.
        /// </summary>
        public EventHandler<int?> NavigateToIncidentCallOutPage;

        /// <summary>
        /// Raised with the call-out patrol being ended, to check its details.
        /// </summary>
        public EventHandler<PatrolActivity> NavigateToIncidentCallOutEndShiftPage;

        /// <summary>
        /// Raised with the chosen scan option, Constants.SCAN_NFC or Constants.SCAN_QR.
        /// </summary>
        public EventHandler<string> NavigateToScanCheckpointPage;

        public EventHandler NavigateToContactPage;

        /// <summary>
        /// Raised after a patrol has started or ended.
        /// </summary>
        public EventHandler PatrolActivityChangedHandler;

        #endregion

        #region Public Properties

        public PatrolSite PatrolSite
        {
            get => _patrolSite;
            set
            {
                _patrolSite = value;
                OnPropertyChanged(nameof(PatrolSite));
            }
        }

        public PatrolSiteInstruction PatrolSiteInstruction
        {
            get => _patrolSiteInstruction;
            set
            {
                _patrolSiteInstruction = value;
                OnPropertyChanged(nameof(PatrolSiteInstruction));
            }
        }

        /// <summary>
        /// The "in" activity of the patrol running on this site; null when none runs.
        /// </summary>
        public PatrolActivity CurrentPatrolActivity
        {
            get => _currentPatrolActivity;
            set
            {
                _currentPatrolActivity = value;
                OnPropertyChanged(nameof(CurrentPatrolActivity));
                // Both derived flags depend on CurrentPatrolActivity, so they are announced with
                // it.
                OnPropertyChanged(nameof(IsPatrolStarted));
                OnPropertyChanged(nameof(IsPatrolNotStarted));
            }
        }

        public bool IsPatrolStarted => CurrentPatrolActivity != null;

        public bool IsPatrolNotStarted => CurrentPatrolActivity == null;

        public PatrolFeatureRequestType RequestType
        {
            get => _requestType;
            set
            {
                _requestType = value;
                OnPropertyChanged(nameof(RequestType));
                // LoadingMessage is computed from RequestType, so it must be re-announced whenever
                // RequestType changes.
                OnPropertyChanged(nameof(LoadingMessage));
            }
        }

        public string LoadingMessage
        {
            get
            {
                // GettingDetails and SuccessAnimation fall to the default and show no message.
                switch (RequestType)
                {
                    case PatrolFeatureRequestType.StartPatrolActivity:
                        return Constants.LOADING_START_PATROL_ACTIVITY_MESSAGE;
                    case PatrolFeatureRequestType.EndPatrolActivity:
                        return Constants.LOADING_END_PATROL_ACTIVITY_MESSAGE;
                    default:
                        return string.Empty;
                }
            }
        }

        public bool IsSuccessAnimating
        {
            get => _isSuccessAnimating;
            set
            {
                _isSuccessAnimating = value;
                OnPropertyChanged(nameof(IsSuccessAnimating));
            }
        }

        #endregion

        #region Constructor

        public PatrolFeatureViewModel(PatrolSite patrolSite,
                                      int? runsheetSessionId,
                                      int? runsheetSessionVisitId,
                                      IPatrolSiteService patrolSiteService,
                                      IPatrolActivityService patrolActivityService,
                                      ICompanyService companyService,
                                      IDialogService dialogService)
        {
            PatrolSite = patrolSite;
            _runsheetSessionId = runsheetSessionId;
            _runsheetSessionVisitId = runsheetSessionVisitId;
            _patrolSiteService = patrolSiteService;
            _patrolActivityService = patrolActivityService;
            _companyService = companyService;
            _dialogService = dialogService;

            // Starting a patrol and scanning its checkpoints read the cached GPS reading, which
            // only a running location listener keeps; it is started here if nothing has started it.
            if (!Plugin.Geolocator.CrossGeolocator.Current.IsListening)
            {
                DependencyService.Get<IBackgroundTasks>().StartLocationListening();
            }

            // Execute does not await, so the constructor returns before the details arrive.
            LoadDetailsCommand.Execute(null);
        }

        #endregion

        #region ICommand Implementations

        public ICommand LoadDetailsCommand => new Command(async () =>
        {
            await RequestPatrolSiteDetails();
        });

        /// <summary>
        /// Starts a patrol; a given call-out goes with it.
        /// </summary>
        public ICommand StartPatrolCommand => new Command<IncidentCallout>(async (incidentCallout) =>
        {
            await StartPatrol(incidentCallout);
        });

        /// <summary>
        /// Asks for the call-out details first, numbering the call-out when the company does.
        /// </summary>
        public ICommand StartIncidentCallOutCommand => new Command(async () =>
        {
            int? docketNumber = null;

            try
            {
                IsBusy = true;

                var docketNumberEnabled = await _companyService.GetCompanyConfig(Constants.CompanyConfiguration.CALL_OUT_DOCKET_NUMBER_ENABLED);
                // A missing config or a false value leaves docketNumber null, and the details page
                // then hides the number.
                if (docketNumberEnabled?.ToBooleanValue() ?? false)
                {
                    // The next number follows the last one issued: a last docket of 41 gives 42.
                    docketNumber = await _patrolActivityService.GetLastDocketNumber() + 1;
                }
            }
            catch (Exception ex)
            {
                // The return skips navigation; the finally block still clears IsBusy.
                await ShowRequestFailure(ex, nameof(StartIncidentCallOutCommand));
                return;
            }
            finally
            {
                IsBusy = false;
            }

            NavigateToIncidentCallOutPage?.Invoke(this, docketNumber);
        });

        /// <summary>
        /// A call-out patrol has its details checked before it ends; any other ends straight away.
        /// </summary>
        public ICommand EndPatrolCommand => new Command(async () =>
        {
            // Only a call-out that has an id goes through the end-shift page; any other patrol
            // ends at once.
            if (CurrentPatrolActivity?.IncidentCallout?.IncidentCalloutId != null)
            {
                NavigateToIncidentCallOutEndShiftPage?.Invoke(this, CurrentPatrolActivity);
                return;
            }

            // EndPatrol falls back to the running activity's call-out when none is given.
            await EndPatrol(null);
        });

        public ICommand EndIncidentCallOutCommand => new Command<IncidentCallout>(async (incidentCallout) =>
        {
            await EndPatrol(incidentCallout);
        });

        public ICommand ScanCheckpointCommand => new Command(async () =>
        {
            var scanOption = await _dialogService.ShowDisplayAcionSheetView(Constants.NFC_QRCODE_SELECT, Constants.ALERTVIEW_CANCEL, null,
                                                                            Constants.SCAN_NFC, Constants.SCAN_QR);

            // A cancelled or dismissed sheet returns neither option, so nothing happens.
            if (scanOption == Constants.SCAN_NFC || scanOption == Constants.SCAN_QR)
            {
                NavigateToScanCheckpointPage?.Invoke(this, scanOption);
            }
        });

        public ICommand ContactsCommand => new Command(() =>
        {
            NavigateToContactPage?.Invoke(this, EventArgs.Empty);
        });

        public ICommand OpenInMapsCommand => new Command(async () =>
        {
            // With no address, both coordinates are passed as null.
            await MapUtility.OpenInMaps(PatrolSite.Name, PatrolSite.Address?.Latitude, PatrolSite.Address?.Longitude, _dialogService);
        });

        #endregion

        #region Private Methods

        async Task RequestPatrolSiteDetails()
        {
            try
            {
                RequestType = PatrolFeatureRequestType.GettingDetails;
                IsBusy = true;

                // When the service returns null, the site passed to the constructor is kept.
                PatrolSite = await _patrolSiteService.GetPatrolSiteDetails(PatrolSite.Id, UserDefaultsManager.CurrentUserCompanyId) ?? PatrolSite;
                PatrolSiteInstruction = await _patrolSiteService.GetPatrolSiteInstruction(PatrolSite.Id);

                var lastPatrolActivity = await _patrolActivityService.GetEmployeeLastInInRangeActivity();
                // The activity counts as the running patrol only if it is an "in" (the case of the
                // stored value is ignored) and belongs to this site. An "in" on another site
                // leaves this page with no patrol started.
                CurrentPatrolActivity = lastPatrolActivity?.Activity?.ToLower() == Constants.PATROL_SITE_IN && lastPatrolActivity.PatrolSiteId == PatrolSite.Id
                    ? lastPatrolActivity
                    : null;
            }
            catch (Exception ex)
            {
                await ShowRequestFailure(ex, nameof(RequestPatrolSiteDetails));
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task StartPatrol(IncidentCallout incidentCallout)
        {
            try
            {
                // Set before the GPS step so the start message is ready; IsBusy is raised only
                // after any GPS dialogs have been answered.
                RequestType = PatrolFeatureRequestType.StartPatrolActivity;

                var position = await GetPosition();
                if (position == null)
                {
                    // No usable fix; the patrol is not started and no state changes.
                    return;
                }

                IsBusy = true;

                // Captured before the range check, so the coordinates carry the retry count
                // reached while getting this fix.
                var userCoordinates = ProvideUserCoordinates(position);
                var rangeResult = PatrolActivityUtility.IsDistanceWithinTheRange(PatrolSite, position);
                PatrolOffSiteType? offSiteType = null;

                // Off site, the failed attempt is logged and the guard may still confirm being in.
                if (!rangeResult.IsWithinRange)
                {
                    // The failed attempt is recorded before the guard is asked, so it is logged
                    // even if the guard cancels.
                    await _patrolActivityService.LogFailedPatrolActivityAttempt(PatrolActivityType.In, PatrolSite.Id, DateTime.Now, userCoordinates,
                                                                                PatrolSite.Address?.Latitude, PatrolSite.Address?.Longitude,
                                                                                PatrolSite.Address?.MobileTimeClockMaximumDistance, rangeResult.ResultDistance);

                    // The busy state is lowered while the dialog waits for an answer and raised
                    // again only if the guard confirms.
                    IsBusy = false;
                    var isImIn = await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_NOT_ON_SITE_PATROL_ACTIVITY_MESSAGE,
                                                                           "I'm In", Constants.ALERTVIEW_CANCEL, false);
                    if (!isImIn)
                    {
                        return;
                    }

                    IsBusy = true;
                    // Computed only for a confirmed off-site start; an in-range start sends a null
                    // type.
                    offSiteType = PatrolActivityUtility.GetImInOffSiteType(position, rangeResult.ResultDistance, PatrolSite.Address?.MobileTimeClockMaximumDistance);
                }

                var patrolActivity = await _patrolActivityService.StartPatrolActivity(PatrolSite.Id, DateTime.Now, userCoordinates, rangeResult.IsWithinRange, offSiteType,
                                                                                      PatrolSite.Address?.Latitude, PatrolSite.Address?.Longitude,
                                                                                      PatrolSite.Address?.MobileTimeClockMaximumDistance, rangeResult.ResultDistance,
                                                                                      incidentCallout, _runsheetSessionId, _runsheetSessionVisitId);
                // A null reply counts as failure: the alert is shown and CurrentPatrolActivity is
                // left unchanged.
                if (patrolActivity == null)
                {
                    await _dialogService.ShowFailedDisplayAlertView(false);
                    return;
                }

                // The activity is shown on this page, so it carries the site it was started on.
                patrolActivity.PatrolSite = patrolActivity.PatrolSite ?? PatrolSite;
                // Keeps the call-out that was passed in when the reply carries none.
                patrolActivity.IncidentCallout = patrolActivity.IncidentCallout ?? incidentCallout;
                CurrentPatrolActivity = patrolActivity;

                // The handler fires only after the animation's delay has finished.
                await ShowSuccessAnimation();
                PatrolActivityChangedHandler?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                await ShowRequestFailure(ex, nameof(StartPatrol));
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task EndPatrol(IncidentCallout incidentCallout)
        {
            try
            {
                RequestType = PatrolFeatureRequestType.EndPatrolActivity;

                var position = await GetPosition();
                if (position == null)
                {
                    return;
                }

                IsBusy = true;

                var userCoordinates = ProvideUserCoordinates(position);
                var rangeResult = PatrolActivityUtility.IsDistanceWithinTheRange(PatrolSite, position);
                // Unlike starting, ending off site asks no confirmation; the off-site type is
                // simply computed and sent.
                var offSiteType = rangeResult.IsWithinRange ? (PatrolOffSiteType?)null : PatrolActivityUtility.GetFinishedOnSiteOffSiteType(position);

                // Each value falls back in turn: the call-out passed in, else the running
                // patrol's; the running patrol's runsheet ids, else this view model's.
                var patrolActivity = await _patrolActivityService.EndPatrolActivity(PatrolSite.Id, DateTime.Now, userCoordinates, rangeResult.IsWithinRange, offSiteType,
                                                                                    PatrolSite.Address?.Latitude, PatrolSite.Address?.Longitude,
                                                                                    PatrolSite.Address?.MobileTimeClockMaximumDistance, rangeResult.ResultDistance,
                                                                                    incidentCallout ?? CurrentPatrolActivity?.IncidentCallout,
                                                                                    CurrentPatrolActivity?.RunsheetSessionId ?? _runsheetSessionId,
                                                                                    CurrentPatrolActivity?.RunsheetSessionVisitId ?? _runsheetSessionVisitId);
                if (patrolActivity == null)
                {
                    await _dialogService.ShowFailedDisplayAlertView(false);
                    return;
                }

                // Clearing it flips IsPatrolStarted to false through the property's notifications.
                CurrentPatrolActivity = null;

                await ShowSuccessAnimation();
                PatrolActivityChangedHandler?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                await ShowRequestFailure(ex, nameof(EndPatrol));
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task ShowSuccessAnimation()
        {
            // SuccessAnimation empties the loading message, and IsBusy is dropped before the
            // animation shows.
            RequestType = PatrolFeatureRequestType.SuccessAnimation;
            IsBusy = false;
            IsSuccessAnimating = true;
            // The animation stays up for the configured duration before the flag is cleared.
            await Task.Delay(Constants.DEFAULT_SUCCESS_ANIMATION_DURATION);
            IsSuccessAnimating = false;
        }

        /// <summary>
        /// A fresh GPS fix, asked again up to the retry limit while it is too weak; null when
        /// there is none or the guard chooses not to use a weak one.
        /// </summary>
        async Task<Position> GetPosition()
        {
            // The retries made so far are passed in with each request.
            var gpsStatus = await GPSRefetchUtility.GetGPSStatus(_gPSRefreshCounter);

            if (gpsStatus.GPSStatus == GPSStatusEnum.NoGPSRecord)
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.MISSING_DEVICE_COORDINATES, false);
                return null;
            }

            if (gpsStatus.GPSStatus == GPSStatusEnum.Failed)
            {
                // Raised before the alert, so the first retry message shows 1. Each Failed status
                // recurses, and the recursion stops on any other status.
                _gPSRefreshCounter++;
                await _dialogService.ShowDisplayAlertView(Constants.GPS_HIGH_ERROR_ACCURACY_TITLE, string.Format(Constants.GPS_HIGH_ERROR_ACCURACY_PATROL, _gPSRefreshCounter), Constants.ALERTVIEW_RETRY, false);
                return await GetPosition();
            }

            // A weak or stale fix is used only if the guard agrees; declining returns null, as if
            // there were no fix.
            if (gpsStatus.GPSStatus == GPSStatusEnum.SuccessWithHighAccuracyError || gpsStatus.GPSStatus == GPSStatusEnum.SuccessWithTimeStampExpired)
            {
                var shouldProceed = await _dialogService.ShowDisplayAlertView(Constants.GPS_HIGH_ERROR_ACCURACY_TITLE, Constants.GPS_UNABLE_TO_FETCH_LOW_ERROR_ACCURACY_PATROL, Constants.ALERTVIEW_YES, Constants.ALERTVIEW_NO, false);
                if (!shouldProceed)
                {
                    return null;
                }
            }

            // Reached on a good fix, or on a weak one the guard accepted.
            return gpsStatus.Position;
        }

        UserCoordinates ProvideUserCoordinates(Position position)
        {
            // Carries the fix's accuracy and timestamp along with the retry count at the time of
            // the call.
            return new UserCoordinates
            {
                Latitude = position.Latitude,
                Longitude = position.Longitude,
                ErrorAccuracy = position.Accuracy,
                TimeStamp = position.Timestamp,
                GPSRefreshCount = _gPSRefreshCounter
            };
        }

        async Task ShowRequestFailure(Exception exception, string methodName)
        {
            // A no-internet error shows its own alert, and a validation error shows the server's
            // first message. Only other exceptions are tracked, tagged for example
            // "PatrolFeatureViewModel.StartPatrol", before the generic alert.
            switch (exception)
            {
                case NoInternetException _:
                    await _dialogService.ShowNoInternetExceptionAlertView();
                    break;
                case ApiValidationException apiValidationException:
                    await _dialogService.ShowFailedDisplayAlertView(apiValidationException.GetFirstErrorMessage(), false);
                    break;
                default:
                    Crashes.TrackError(exception, new Dictionary<string, string>
                    {
                        { Constants.ANALYTICS_METHOD_KEY, nameof(PatrolFeatureViewModel) + "." + methodName }
                    });
                    await _dialogService.ShowFailedDisplayAlertView(false);
                    break;
            }
        }

        #endregion
    }
}
