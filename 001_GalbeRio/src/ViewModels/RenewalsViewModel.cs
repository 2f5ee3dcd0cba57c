/*
 * Loads an employee's renewal list from the compliance renewal service, getting its services from
 * the Xamarin.Forms DependencyService instead of through constructor parameters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.Renewal;

namespace GalbeRio.ViewModels
{
    /// <summary>
    /// An employee's renewals.
    /// </summary>
    public class RenewalsViewModel : BaseViewModel
    {
        readonly IDialogService _dialogService;
        readonly IComplianceRenewalService _complianceRenewalService;
        List<EmployeeRenewal> _employeeRenewals = new List<EmployeeRenewal>();

        public List<EmployeeRenewal> EmployeeRenewals
        {
            get { return _employeeRenewals; }
            set
            {
                _employeeRenewals = value;
                OnPropertyChanged(nameof(EmployeeRenewals));
                // HasNoRenewals is derived from the list, so it is raised with it.
                OnPropertyChanged(nameof(HasNoRenewals));
            }
        }

        /// <summary>
        /// Counts the current list; the initial empty list makes it true before any load.
        /// </summary>
        public bool HasNoRenewals => EmployeeRenewals.Count == 0;

        public RenewalsViewModel()
        {
            _dialogService = DependencyService.Get<IDialogService>();
            _complianceRenewalService = DependencyService.Get<IComplianceRenewalService>();
        }

        public async Task GetRenewalList(int employeeId)
        {
            try
            {
                IsBusy = true;
                var complianceRenewalContext = await _complianceRenewalService.GetComplianceRenewalList(employeeId);
                // A null context or a null list becomes an empty list, so HasNoRenewals turns true
                // and Count never reads a null list.
                EmployeeRenewals = complianceRenewalContext?.EmployeeRenewals ?? new List<EmployeeRenewal>();
            }
            catch (NoInternetException)
            {
                // On any failure EmployeeRenewals keeps its previous contents.
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception ex)
            {
                // The method key tags the crash report with this method.
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "RenewalsViewModel.GetRenewalList" } });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                // Cleared on success and on every failure path.
                IsBusy = false;
            }
        }
    }
}
