using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using static GalbeRio.Common.Constants;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.Runsheet;

namespace GalbeRio.ViewModels.Runsheets
{
    /// <summary>
    /// Contains all the necessary object and methods for <see cref="RunsheetsLandingPage"/>
    /// </summary>
    public class RunsheetsLandingPageViewModel : BaseViewModel
    {
        #region Private Fields

        readonly IRunsheetService _runsheetService;
        readonly IEmployeeService _employeeService;
        readonly IDialogService _dialogService;

        List<RunsheetSession> _runsheets;
        string _searchText;
        bool _isRefreshing;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the session runsheets.
        /// </summary>
        /// <value>The session runsheets.</value>
        public List<RunsheetSession> Runsheets
        {
            get => _runsheets;
            set
            {
                _runsheets = value;
                OnPropertyChanged(nameof(Runsheets));
            }
        }

        /// <summary>
        /// Gets or sets the current search text.
        /// </summary>
        /// <value>The search text.</value>
        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is refreshing.
        /// </summary>
        /// <value><c>true</c> if this instance is refreshing; otherwise, <c>false</c>.</value>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
                // IsEmptyViewVisible reads IsRefreshing, so it must be re-announced here or the
                // empty view would not hide or reappear as a refresh starts and ends.
                OnPropertyChanged(nameof(IsEmptyViewVisible));
            }
        }

        /// <summary>
        /// Events occurs when a runsheet session is started.
        /// </summary>
        public EventHandler<RunsheetSession> RedirectToRunsheetSessionDetailPage;

        /// <summary>
        /// Returns true if list of runsheet is null or empty. Otherwise, false.
        /// </summary>
        /// <value><c>true</c> if this instance is empty view visible; otherwise, <c>false</c>.</value>
        public bool IsEmptyViewVisible
        {
            get
            {
                // The empty view stays hidden while a load is in progress, so an unloaded or null
                // list is not shown as "no runsheets" mid-request.
                if (IsBusy || IsRefreshing)
                {
                    return false;
                }

                // A null list, from before the first load or after a failed one, counts as empty
                // just like a list with no items.
                return Runsheets is null || !Runsheets.Any();
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of <see cref="RunsheetsLandingPageViewModel"/>
        /// </summary>
        public RunsheetsLandingPageViewModel(
            IRunsheetService runsheetService,
            IEmployeeService employeeService,
            IDialogService dialogService)
        {
            _runsheetService = runsheetService;
            _employeeService = employeeService;
            _dialogService = dialogService;
        }

        #endregion

        #region ICommand Implementations

        /// <summary>
        /// Refreshes list
        /// </summary>
        public ICommand RefreshCommand => new Command(async (o) =>
        {
            IsRefreshing = true;
            await RequestRunsheets();
            IsRefreshing = false;
        });

        /// <summary>
        /// Starts runsheet session
        /// </summary>
        public ICommand StartRunsheetSessionCommand => new Command<int>(async (runsheetTemplateId) =>
        {
            IsBusy = true;

            // Without an active clock-in the session starts with no site; when clocked in, the
            // session is tied to the PositionID returned by the clock-in check.
            try
            {
                int? siteId = null;
                var clockInResponse = await _employeeService.IsEmployeeClockedIn();
                if (clockInResponse.IsClockedIn)
                    siteId = clockInResponse.PositionID;

                var runsheetSession = await RequestStartRunsheetSession(runsheetTemplateId, siteId);
                // A null session has already been reported to the user inside
                // RequestStartRunsheetSession, so the only work left here is to skip the redirect.
                if (!(runsheetSession is null))
                {
                    // The event is raised with a null sender; handlers get the session only from the
                    // event argument.
                    RedirectToRunsheetSessionDetailPage?.Invoke(null, runsheetSession);
                }
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(ex.GetFirstErrorMessage(), false);
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                // IsBusy is reset whether the awaits above succeed or throw.
                IsBusy = false;
            }
        });

        #endregion

        #region Public Methods
        
        /// <summary>
        /// Requests for landing page runsheets
        /// </summary>
        public async Task RequestRunsheets()
        {
            try
            {
                // On any failure Runsheets keeps its previous value, so the list on screen stays
                // as it was and only an alert is shown.
                Runsheets = await _runsheetService.GetRunsheets(SearchText);
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                // Only the first validation message reaches the user; any further errors are
                // dropped.
                await _dialogService.ShowFailedDisplayAlertView(ex.GetFirstErrorMessage(), false);
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
        }

        /// <summary>
        /// Starts a runsheet session
        /// </summary>
        /// <returns>The start runsheet session.</returns>
        /// <param name="runsheetTemplateId">Runsheet template identifier.</param>
        /// <param name="siteId">Site identifier.</param>
        public async Task<RunsheetSession> RequestStartRunsheetSession(int runsheetTemplateId, int? siteId)
        {
            try
            {
                var runsheetSession = await _runsheetService.StartRunsheetSession(
                    runsheetTemplateId, siteId);
                
                // A successful call that returns no session is still reported as a failure, but
                // the null is returned so the caller can skip the redirect.
                if (runsheetSession is null)
                {
                    await _dialogService.ShowFailedDisplayAlertView("Null runsheet", false);
                }

                return runsheetSession;
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(ex.GetFirstErrorMessage(), false);
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }

            // Reached only after one of the handlers above has already shown its alert, so callers
            // treat null as "already reported".
            return null;
        }

        #endregion
    }
}
