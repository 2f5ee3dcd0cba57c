using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.PolicyDocument;
using GalbeRio.Helpers;

namespace GalbeRio.Views.Common.PolicyDocument.ViewModel
{
    public class ShiftDocumentViewModel : INotifyPropertyChanged
    {
        private bool _isFirstLoad = true;

        /// <summary>
        /// The list starts empty, so the Any() check in the finally block has a list to read before
        /// any load.
        /// </summary>
        List<EmployeeDocumentGroup> _employeeDocumentGroup = new List<EmployeeDocumentGroup>();

        /// <summary>
        /// service object
        /// </summary>
        private IPolicyDocumentService _policyDocumentService;

        private readonly IDialogService _dialogService;

        /// <summary>
        /// Busy status
        /// </summary>
        bool _isBusy;

        /// <summary>
        /// No documents status
        /// </summary>
        bool _hasNoDocuments;

        /// <summary>
        /// On change of view model events
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// On change of view model events
        /// </summary>
        /// <param name="propertyName">property name</param>
        public void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// List of employee document groups
        /// </summary>
        public List<EmployeeDocumentGroup> EmployeeDocumentGroups
        {
            get { return _employeeDocumentGroup; }
            set
            {
                _employeeDocumentGroup = value;
                OnPropertyChanged(nameof(EmployeeDocumentGroups));
            }
        }

        /// <summary>
        /// Busy status
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// No documents status
        /// </summary>
        public bool HasNoDocuments
        {
            get { return _hasNoDocuments; }
            set
            {
                _hasNoDocuments = value;
                OnPropertyChanged(nameof(HasNoDocuments));
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Initializes a new instance of the <see cref="T:GalbeRio.Views.Common.PolicyDocument.ViewModel.ShiftDocumentViewModel" /> class.
        /// </summary>
        /// <param name="policyDocumentService">Policy document service.</param>
        /// <param name="dialogService"></param>
        public ShiftDocumentViewModel(IPolicyDocumentService policyDocumentService, IDialogService dialogService)
        {
            _policyDocumentService = policyDocumentService;
            _dialogService = dialogService;
        }

        /// <summary>
        /// Updates the local list.
        /// calls it from my shift page/company/site/customer view model
        /// it is because the policy document status has been updated into accepted
        /// but the database of this object has not been updated yet so we are calling this method onappearing
        /// we are creating a new employee document group list and assigning it again to document list
        /// so it change into accepted. this will only occur if the user accepted the document but did
        /// proceed back
        /// </summary>
        /// <param name="item">Item.</param>
        internal void UpdateLocalList(EmployeePolicyDocument item)
        {
            // The setter raises PropertyChanged for bound views, so the swap is done on the UI
            // thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var temp = EmployeeDocumentGroups;
                // A new list object holding the same groups is assigned, so bound views receive a
                // different instance and read the items again.
                EmployeeDocumentGroups = new List<EmployeeDocumentGroup>(temp);
            });
        }

        /// <summary>
        /// Gets the shift documents.
        /// </summary>
        private async Task GetShiftDocuments()
        {
            try
            {
                IsBusy = true;
                List<EmployeePolicyDocument> shiftInfo = new List<EmployeePolicyDocument>();
                shiftInfo = await _policyDocumentService.GetShiftDocuments(CachedData.Instance.CurrentEmployee.EmployeeID, CachedData.Instance.CurrentEmployee.CompanyID);
                if (!shiftInfo.Any())
                {
                    EmployeeDocumentGroups = new List<EmployeeDocumentGroup>();
                    HasNoDocuments = true;
                    return;
                }

                // DocumentType is matched exactly and case-sensitively, and types other than these
                // three are dropped. A document with a null DocumentType throws here and is
                // reported by the general catch. For example, two "Site" and one "Company"
                // document give two groups.
                var siteDocuments = shiftInfo.Where(d => d.DocumentType.Equals("Site")).ToList();
                var companyDocuments = shiftInfo.Where(d => d.DocumentType.Equals("Company")).ToList();
                var customerDocument = shiftInfo.Where(d => d.DocumentType.Equals("Customer")).ToList();
                var temp = new List<EmployeeDocumentGroup>();

                // Groups are added in the order Site, Customer, Company, and a group is added only
                // if it has at least one document.
                if (siteDocuments.Any())
                {
                    temp.Add(new EmployeeDocumentGroup("Site Policy", siteDocuments));
                }

                if (customerDocument.Any())
                {
                    temp.Add(new EmployeeDocumentGroup("Customer Policy", customerDocument));
                }

                if (companyDocuments.Any())
                {
                    temp.Add(new EmployeeDocumentGroup("Company Policy", companyDocuments));
                }

                EmployeeDocumentGroups = temp;
            }
            catch (NoInternetException ex)
            {
                // Connectivity and validation failures only show an alert and are not sent to
                // crash analytics.
                await _dialogService.ShowFailedDisplayAlertView(GalbeRio.Common.Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE, false);
            }
            catch (ApiValidationException apiEx)
            {
                await _dialogService.ShowFailedDisplayAlertView(apiEx.Message, false);
            }
            catch (Exception ex)
            {
                // The employee ID is attached so the reported error can be matched to the employee
                // whose load failed.
                var properties = new Dictionary<string, string>
                {
                    { Constants.ANALYTIC_POLICY_DOCUMENT_TEMPLATE, "ShiftDocumentViewModel.GetShiftDocuments" },
                    { "Employee ID", CachedData.Instance.CurrentEmployee.EmployeeID.ToString() }
                };

                Crashes.TrackError(ex, properties);

                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                // This runs after the early return and after any exception, so the flag is always
                // recomputed from whatever list is bound at that moment, including one left from
                // an earlier load.
                HasNoDocuments = EmployeeDocumentGroups.Any() ? false : true;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Loads the policy document.
        /// </summary>
        /// <value>The load policy document.</value>
        public ICommand LoadPolicyDocument
        {
            get
            {
                return new Command(async () =>
                {
                    // The flag is cleared before awaiting, so a repeat call during or after the
                    // first load does nothing. Each getter access builds a new Command, but they
                    // all share this flag.
                    if (_isFirstLoad)
                    {
                        _isFirstLoad = false;
                        await GetShiftDocuments();
                    }
                }
                );
            }
        }

        /// <summary>
        /// Reloads the policy document.
        /// </summary>
        /// <value>The reload policy document.</value>
        public ICommand ReloadPolicyDocument
        {
            get
            {
                // Unlike LoadPolicyDocument, this has no guard, so every call fetches again.
                return new Command(async () =>
                {
                    await GetShiftDocuments();
                });
            }
        }
    }
}
