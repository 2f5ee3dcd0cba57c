/*
 * Loads the documents the current employee must deal with before clocking in at a site, groups
 * them for a bound list and reports whether any still need action. The constructor stores the site
 * and services, shows a warning naming the company, then runs LoadPolicyDocument.
 * GetShiftDocuments fetches the documents, splits them by DocumentType and replaces
 * EmployeeDocumentGroups, whose setter raises PropertyChanged for the view. IsBusy is true for the
 * length of the fetch, and failures are shown as alerts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.PolicyDocument;
using GalbeRio.Helpers;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion1;

namespace GalbeRio.Views.Common.MobileTimeClockv2.ViewModel
{
    public class ShiftRequiredDocumentListViewModel : INotifyPropertyChanged
    {
        #region Properties

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        private IPolicyDocumentService _policyDocumentService;

        private readonly IDialogService _dialogService;
        private int _siteId;

        private bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// Starts empty, so HasAcknowledgeAllDocument returns true until a load fills it.
        /// </summary>
        private List<EmployeeDocumentGroup> _employeeDocumentGroup = new List<EmployeeDocumentGroup>(); // items that fetch from server
        public List<EmployeeDocumentGroup> EmployeeDocumentGroups
        {
            get { return _employeeDocumentGroup; }
            set { _employeeDocumentGroup = value; OnPropertyChanged("EmployeeDocumentGroups"); }
        }

        #endregion Properties

        public ShiftRequiredDocumentListViewModel(int siteId, IPolicyDocumentService policyDocumentService, IDialogService dialogService)
        {
            _policyDocumentService = policyDocumentService;

            _dialogService = dialogService;

            _siteId = siteId;

            _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_WARNING_TITLE, string.Format("{0} requires you to acknowledge the following document before clocking in.", CachedData.Instance.CompanyConfig.CompanyName), Constants.ALERTVIEW_OK, false);
            // The async fetch is not awaited, so the constructor can return before
            // EmployeeDocumentGroups is filled.
            LoadPolicyDocument.Execute(null);
        }

        #region Method

        public bool HasAcknowledgeAllDocument()
        {
            // A group is pending if any document is not done but needs acknowledgement or a
            // signature, is shared with no acknowledgement record, or is done and needs a
            // signature with no signature file name. The result is true only when no group is
            // pending. For example, one group holding a done document that needs a signature but
            // has no file name gives false.
            return EmployeeDocumentGroups.Where(edg => edg.Where(dc => (!dc.IsDoneStatus && (dc.RequiresAcknowledgementBeforeNextShift || dc.RequiresSignature)) || (dc.IsShared && dc.EmployeeAcknowledgedDocument == null) || (dc.IsDoneStatus && dc.EmployeeAcknowledgedDocument.SignatureAzureFileName == null && dc.RequiresSignature)).Count() > 0).Count() == 0;
        }


        #endregion

        #region web service call

        internal void UpdateLocalList(EmployeePolicyDocument item)
        {
            // The update is queued on the main thread because it raises a property change that the
            // view binds to.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var tempList = EmployeeDocumentGroups;
                // Assigns a new list holding the same groups, which raises the
                // EmployeeDocumentGroups change so the view reads the groups again.
                EmployeeDocumentGroups = new List<EmployeeDocumentGroup>(tempList);
            });

        }

        async Task GetShiftDocuments()
        {
            try
            {
                IsBusy = true;
                var employeeDocuments = new List<EmployeePolicyDocument>();
                employeeDocuments = await _policyDocumentService.GetRequiredDocumentBeforeShift(CachedData.Instance.CurrentEmployee.EmployeeID, DateTime.Now, _siteId, CachedData.Instance.CurrentEmployee.CompanyID);

                // An empty result leaves the previous groups in place. The finally block still
                // clears IsBusy.
                if (!employeeDocuments.Any())
                    return;

                // Matching on DocumentType is exact and case-sensitive, and documents of any other
                // type appear in no group.
                var siteDocuments = employeeDocuments.Where(d => d.DocumentType.Equals("Site")).ToList();
                var companyDocuments = employeeDocuments.Where(d => d.DocumentType.Equals("Company")).ToList();
                var customerDocuments = employeeDocuments.Where(d => d.DocumentType.Equals("Customer")).ToList();

                // Groups are added in the order site, customer, company, and a group with no
                // documents is left out.
                var employeeDocumentGroup = new List<EmployeeDocumentGroup>();
                if (siteDocuments.Any())
                {
                    employeeDocumentGroup.Add(new EmployeeDocumentGroup("Site Policy", siteDocuments));
                }
                if (customerDocuments.Any())
                {
                    employeeDocumentGroup.Add(new EmployeeDocumentGroup("Customer Policy", customerDocuments));
                }
                if (companyDocuments.Any())
                {
                    employeeDocumentGroup.Add(new EmployeeDocumentGroup("Company Policy", companyDocuments));
                }
                EmployeeDocumentGroups = employeeDocumentGroup;
            }
            catch (NoInternetException xNoInternetException)
            {
                await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE);
            }
            catch (ApiValidationException xApiValidationException)
            {
                await _dialogService.ShowFailedDisplayAlertView(xApiValidationException.Message);
            }
            catch (Exception ex)
            {
                // Tags the crash report with the method, site and employee so the failure can be
                // traced.
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                attributes.Add(Constants.ANALYTIC_POLICY_DOCUMENT_TEMPLATE, "ShiftRequiredDocumentListViewModel.GetShiftDocuments");
                attributes.Add("Site ID", _siteId.ToString());
                attributes.Add("Employee ID", CachedData.Instance.CurrentEmployee.EmployeeID.ToString());
                Crashes.TrackError(ex, attributes);
                await _dialogService.ShowFailedDisplayAlertView();
            }
            finally
            {
                // Runs on success, on the early return and after any caught error, so the busy
                // indicator never stays on.
                IsBusy = false;
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each read of this property builds a new Command that runs GetShiftDocuments.
        /// </summary>
        public ICommand LoadPolicyDocument => new Command(async () => { await GetShiftDocuments(); });


        #endregion

    }
}
