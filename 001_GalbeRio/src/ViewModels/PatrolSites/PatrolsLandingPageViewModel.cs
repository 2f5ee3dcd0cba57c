using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.Runsheet;
using GalbeRio.Views.GenericView.TabbedViewBase;

namespace GalbeRio.ViewModels.PatrolSites
{
    /// <summary>
    /// Decides the tabs of the patrols landing page: the runsheet list, or the runsheet in
    /// progress, and the patrol sites unless the company shows runsheets only.
    /// </summary>
    public class PatrolsLandingPageViewModel : TabbedViewBaseViewModel
    {
        #region Private Fields

        private const string PATROLS_TITLE = "Patrols";

        readonly ICompanyService _companyService;
        readonly IRunsheetService _runsheetService;
        readonly IEmployeeService _employeeService;

        #endregion

        #region Public Properties

        /// <summary>
        /// Raised when PatrolsLandingTabs is ready, so the page rebuilds its tabs.
        /// </summary>
        public EventHandler ReloadTabViews;

        public List<PatrolsLandingTab> PatrolsLandingTabs { get; set; } = new List<PatrolsLandingTab>();

        /// <summary>
        /// The runsheet session in progress, shown by the CurrentRunsheet tab.
        /// </summary>
        public RunsheetSession InProgressRunsheetSession { get; set; }

        #endregion

        #region Constructor

        public PatrolsLandingPageViewModel(ICompanyService companyService, IRunsheetService runsheetService, IEmployeeService employeeService)
            : base(PATROLS_TITLE, TabTypeEnum.StaffPatrols, DependencyService.Get<IDialogService>())
        {
            _companyService = companyService;
            _runsheetService = runsheetService;
            _employeeService = employeeService;

            // Queued on the main thread, so the page has subscribed to ReloadTabViews first.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await RequestPatrolsLandingTabs();
            });
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A failed request leaves the default: the runsheet list and the patrol sites.
        /// </summary>
        async Task RequestPatrolsLandingTabs()
        {
            var showRunsheetsOnly = false;

            try
            {
                IsBusy = true;

                var showRunsheetsOnlyConfig = await _companyService.GetCompanyConfig(Constants.CompanyConfiguration.SHOW_RUNSHEETS_ONLY);
                showRunsheetsOnly = showRunsheetsOnlyConfig?.ToBooleanValue() ?? false;

                InProgressRunsheetSession = await _runsheetService.GetActiveRunsheet();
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
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, nameof(PatrolsLandingPageViewModel) + "." + nameof(RequestPatrolsLandingTabs) }
                });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }

            PatrolsLandingTabs.Clear();
            PatrolsLandingTabs.Add(InProgressRunsheetSession == null ? PatrolsLandingTab.RunsheetList : PatrolsLandingTab.CurrentRunsheet);
            if (!showRunsheetsOnly)
            {
                PatrolsLandingTabs.Add(PatrolsLandingTab.PatrolSites);
            }

            ReloadTabViews?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
