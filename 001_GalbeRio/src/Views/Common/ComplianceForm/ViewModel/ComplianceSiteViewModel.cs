/*
 * Loads the locations assigned to the employee once and exposes them through Sites, sorted by
 * name, for binding. The constructor starts the load on a background task and does not wait, so
 * the object is returned before the list is filled. Sites raises a change notice when the list
 * arrives. IsBusy covers the request, and failures show a dialog instead of reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.ComplianceForm.ViewModel
{
    /// <summary>
    /// The sites (locations) the signed-in employee is assigned to, for picking where a report is
    /// made.
    /// </summary>
    public class ComplianceSiteViewModel : BaseViewModel
    {
        readonly ILocationsService _locationsService;
        readonly IDialogService _dialogService;

        List<AssignedLocationModel> _sites = new List<AssignedLocationModel>();
        public List<AssignedLocationModel> Sites
        {
            get { return _sites; }
            set
            {
                _sites = value;
                OnPropertyChanged(nameof(Sites));
            }
        }

        public ComplianceSiteViewModel()
        {
            _locationsService = DependencyService.Get<ILocationsService>();
            _dialogService = DependencyService.Get<IDialogService>();
            // The task is not awaited. Every exception is caught inside LoadSites, so none escapes
            // from here.
            Task.Run(async () => await LoadSites());
        }

        async Task LoadSites()
        {
            try
            {
                IsBusy = true;
                var sites = await _locationsService.GetLocationsForEmployee();
                // A null reply becomes an empty list, so bound views never get null. Names are
                // sorted in ascending order.
                Sites = sites?.OrderBy(s => s.Name).ToList() ?? new List<AssignedLocationModel>();
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                // Any other failure shows the generic failure alert. Sites keeps its earlier
                // value, which is empty before the first success.
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
