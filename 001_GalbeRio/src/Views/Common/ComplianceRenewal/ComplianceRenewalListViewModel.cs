/*
 * Fetches one employee's renewal list from the compliance renewal service and turns it into at
 * most two groups, security licences first and then compliance renewals. Empty lists get no group.
 * After the groups are set, the required count and the renewal types go to the shared CachedData
 * instance, which holds values for other screens. An error stops the steps at that point and is
 * shown as a dialog. IsBusy covers the whole run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.ComplianceRenewal;
using GalbeRio.Common.Models.Renewal;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.ComplianceRenewal
{
    /// <summary>
    /// An employee's security licences and compliance renewals in one grouped list. Each load also
    /// caches the renewal types the edit page picks from and the count of required items the
    /// badges show.
    /// </summary>
    public class ComplianceRenewalListViewModel : BaseViewModel
    {
        readonly int _employeeId;
        readonly IComplianceRenewalService _complianceRenewalService;
        readonly IDialogService _dialogService;
        List<ComplianceRenewalGroup> _complianceRenewalGroups = new List<ComplianceRenewalGroup>();

        public List<ComplianceRenewalGroup> ComplianceRenewalGroups
        {
            get { return _complianceRenewalGroups; }
            set
            {
                _complianceRenewalGroups = value;
                // HasNoComplianceRenewals is derived from the groups, so it needs its own notice.
                OnPropertyChanged(nameof(ComplianceRenewalGroups));
                OnPropertyChanged(nameof(HasNoComplianceRenewals));
            }
        }

        /// <summary>
        /// True after a load that found nothing, and also before the first load, since the field
        /// starts as an empty list.
        /// </summary>
        public bool HasNoComplianceRenewals => !ComplianceRenewalGroups.Any();

        public bool IsEditable { get; }

        public ComplianceRenewalListViewModel(int employeeId, bool isEditable, IComplianceRenewalService complianceRenewalService, IDialogService dialogService)
        {
            _employeeId = employeeId;
            IsEditable = isEditable;
            _complianceRenewalService = complianceRenewalService;
            _dialogService = dialogService;
        }

        public async Task GetComplianceRenewals()
        {
            try
            {
                IsBusy = true;
                var complianceRenewalContext = await _complianceRenewalService.GetComplianceRenewalList(_employeeId);
                var groups = new List<ComplianceRenewalGroup>();
                // A null context, or a null or empty list, adds no group. If both lists are empty,
                // groups is empty and the empty state shows.
                if (complianceRenewalContext?.SecurityLicenses != null && complianceRenewalContext.SecurityLicenses.Any())
                {
                    // Both kinds are cast to BaseComplianceRenewal so that one group type can hold
                    // either.
                    groups.Add(new ComplianceRenewalGroup("Security Licences", complianceRenewalContext.SecurityLicenses.Cast<BaseComplianceRenewal>().ToList()));
                }
                if (complianceRenewalContext?.EmployeeRenewals != null && complianceRenewalContext.EmployeeRenewals.Any())
                {
                    groups.Add(new ComplianceRenewalGroup("Compliance", complianceRenewalContext.EmployeeRenewals.Cast<BaseComplianceRenewal>().ToList()));
                }
                ComplianceRenewalGroups = groups;

                if (complianceRenewalContext != null)
                {
                    // The count is cached only when the service returned a context.
                    await CachedData.Instance.SetComplianceRenewaRequestCount(complianceRenewalContext.RequiredComplianceCount);
                }
                // The renewal types come from a second call and are cached even when the list was
                // null. If this call fails, the groups already set stay on screen.
                await CachedData.Instance.SetComplianceRenewalTypes(await _complianceRenewalService.GetRenewalTypes(_employeeId));
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception ex)
            {
                // Unexpected errors are reported to crash analytics with this method's name before
                // the generic alert.
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "ComplianceRenewalListViewModel.GetComplianceRenewals" } });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
