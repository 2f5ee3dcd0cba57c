/*
 * Fetches the company's active subcontractors on each GetSubcontractors call and exposes them as
 * one list for binding; failures are reported through the dialog service.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.Subcontractor
{
    /// <summary>
    /// The company's active subcontractors with their master security licences.
    /// </summary>
    public class SubcontractorListViewModel : BaseViewModel
    {
        readonly ICompanyService _companyService;
        readonly IDialogService _dialogService;
        /// <summary>
        /// Starts empty so the bound list has something to show before the first load.
        /// </summary>
        List<GalbeRio.Common.Models.Subcontractor> _subcontractors = new List<GalbeRio.Common.Models.Subcontractor>();

        public List<GalbeRio.Common.Models.Subcontractor> Subcontractors
        {
            get { return _subcontractors; }
            set
            {
                _subcontractors = value;
                OnPropertyChanged(nameof(Subcontractors));
            }
        }

        public SubcontractorListViewModel(ICompanyService companyService, IDialogService dialogService)
        {
            _companyService = companyService;
            _dialogService = dialogService;
        }

        public async Task GetSubcontractors()
        {
            try
            {
                IsBusy = true;
                // A null reply becomes an empty list; on any failure the previous list stays as it
                // was.
                Subcontractors = await _companyService.GetCompanyActiveSubcontractors() ?? new List<GalbeRio.Common.Models.Subcontractor>();
            }
            catch (NoInternetException)
            {
                // A missing connection gets its own alert and is not reported as an error.
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception ex)
            {
                // Other failures are sent to App Center Crashes, tagged with the method name,
                // before the generic failure alert is shown.
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "SubcontractorListViewModel.GetSubcontractors" } });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
