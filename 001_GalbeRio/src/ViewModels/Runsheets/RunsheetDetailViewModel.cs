/*
 * Shows the runsheet session in progress, counts its completed visits and ends it. The
 * RunsheetSession setter raises VisitCountStatus, so each session assigned updates the count.
 * EndRunsheetCommand asks for confirmation, refuses while any visit is in progress, then
 * RequestEndRunsheetSession ends the session and raises the redirect and menu reload events.
 * RequestCurrentRunsheetSession reloads the active session, and a null answer redirects to the
 * runsheet list. Both requests handle failures alike: a no-internet alert, the first validation
 * message, or a crash report with a generic alert, and IsBusy is cleared in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.Runsheet;

namespace GalbeRio.ViewModels.Runsheets
{
    /// <summary>
    /// Contains all the necessary object and methods for <see cref="RunsheetsDetailPage"/>: the
    /// runsheet session in progress, its visits and ending it.
    /// </summary>
    public class RunsheetDetailViewModel : BaseViewModel
    {
        #region Private Fields

        readonly IRunsheetService _runsheetService;
        readonly IDialogService _dialogService;

        /// <summary>
        /// Backing field for RunsheetSession; assigned first in the constructor, before the
        /// services.
        /// </summary>
        RunsheetSession _runsheetSession;

        #endregion

        #region Public Properties

        /// <summary>
        /// Raised when no runsheet is in progress any more, so the runsheet list is shown instead.
        /// </summary>
        public EventHandler RedirectToRunsheetListPage;

        /// <summary>
        /// Raised when the runsheet changed, so the menu's runsheet detail reloads.
        /// </summary>
        public EventHandler ReloadRunsheetSliderDetailEventHandler;

        public RunsheetSession RunsheetSession
        {
            get => _runsheetSession;
            set
            {
                _runsheetSession = value;
                OnPropertyChanged(nameof(RunsheetSession));
                OnPropertyChanged(nameof(VisitCountStatus));
            }
        }

        /// <summary>
        /// Completed visits of all visits, e.g. "2 of 5".
        /// </summary>
        public string VisitCountStatus
        {
            get
            {
                // A null session or null visit list counts as no visits, giving zero completed of
                // zero.
                var visits = RunsheetSession?.RunsheetSessionVisits ?? new List<RunsheetSessionVisit>();
                // Visits of any other status count only toward the total, e.g. five visits with
                // two completed and one in progress give two of five.
                var completedCount = visits.Count(v => v.Status == Constants.RunsheetConstants.COMPLETED_STATUS);
                return string.Format(Constants.RunsheetConstants.RUNSHEET_VISIT_COUNT_STATUS, completedCount, visits.Count);
            }
        }

        #endregion

        #region Constructor

        public RunsheetDetailViewModel(RunsheetSession runsheetSession, IRunsheetService runsheetService, IDialogService dialogService)
        {
            RunsheetSession = runsheetSession;
            _runsheetService = runsheetService;
            _dialogService = dialogService;
        }

        #endregion

        #region ICommand Implementations

        /// <summary>
        /// Ends the runsheet after a confirmation; a visit still in progress has to end first.
        /// </summary>
        public ICommand EndRunsheetCommand => new Command(async () =>
        {
            if (!await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_GUARDHOUSE_TITLE, Constants.PATROL_END_CONFIRMATION_MESSAGE,
                                                           Constants.ALERTVIEW_YES, Constants.ALERTVIEW_NO, false))
            {
                return;
            }

            // The comparison with true is needed because the null-conditional Any yields a
            // nullable bool; a null visit list counts as having nothing in progress.
            if (RunsheetSession.RunsheetSessionVisits?.Any(v => v.Status == Constants.RunsheetConstants.INPROGRESS_STATUS) == true)
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.RunsheetConstants.ALERTVIEW_HAS_EXISTING_PATROL_MESSAGE, false);
                return;
            }

            // Reached only when the user confirmed and no visit is in progress.
            await RequestEndRunsheetSession();
        });

        #endregion

        #region Public Methods

        /// <summary>
        /// Reloads the session in progress; with none left, the runsheet list is shown.
        /// </summary>
        public async Task RequestCurrentRunsheetSession()
        {
            try
            {
                IsBusy = true;

                var runsheetSession = await _runsheetService.GetActiveRunsheet();
                if (runsheetSession == null)
                {
                    // Both events are raised with a null sender and null arguments.
                    RedirectToRunsheetListPage?.Invoke(null, null);
                    return;
                }

                // The setter also refreshes VisitCountStatus.
                RunsheetSession = runsheetSession;
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                // A validation failure shows only the first error message the API returned.
                await _dialogService.ShowFailedDisplayAlertView(ex.GetFirstErrorMessage(), false);
            }
            catch (Exception ex)
            {
                // The method key is built with nameof, so a rename keeps the crash tag in step.
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, nameof(RunsheetDetailViewModel) + "." + nameof(RequestCurrentRunsheetSession) }
                });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion

        #region Private Methods

        async Task RequestEndRunsheetSession()
        {
            try
            {
                IsBusy = true;

                // Ends the session by the Id of the session currently held.
                var runsheetSession = await _runsheetService.EndRunsheetSession(RunsheetSession.Id);
                // A null result counts as a failure: the session is kept and no event is raised.
                if (runsheetSession == null)
                {
                    await _dialogService.ShowFailedDisplayAlertView(false);
                    return;
                }

                // The list page is requested first, then the menu's runsheet detail is reloaded.
                RedirectToRunsheetListPage?.Invoke(null, null);
                ReloadRunsheetSliderDetailEventHandler?.Invoke(null, null);
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(ex.GetFirstErrorMessage(), false);
            }
            catch (Exception ex)
            {
                // Tagged with this method so crash reports tell ending apart from loading.
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, nameof(RunsheetDetailViewModel) + "." + nameof(RequestEndRunsheetSession) }
                });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                // Cleared on every path, including the early return on a null result.
                IsBusy = false;
            }
        }

        #endregion
    }
}
