/*
 * Keeps a paged, searchable list of an employee's policy documents of one type in an
 * infinite-scroll collection. GetDocumentPolicies drives every load: the search, reload and
 * first-load commands and UpdateLocalList all call it. It swaps in a fresh collection whose
 * load-more callback fetches the next page through LoadPolicyDocument. Paging state lives in
 * _currentPage, _totalItemCount and _loadGeneration, which each restart resets or advances so late
 * responses from an earlier run are dropped. Each page also caches the unacknowledged count and
 * reports it through UpdateTabCountEventHandler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.BaseUI;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.PolicyDocument;
using GalbeRio.Helpers;

namespace GalbeRio.Views.Common.PolicyDocument.ViewModel {
    public class PolicyDocumentListViewModel : INotifyPropertyChanged {
        IPolicyDocumentService _policyDocumentService;
        readonly IDialogService _dialogService;

        /// <summary>
        /// Lets LoadPolicyDocumentsCommand load only on its first execution.
        /// </summary>
        bool _isFirstLoad = true;
        /// <summary>
        /// Page number the next request asks for; 0 means the first page is still to come, which
        /// also decides IsBusy.
        /// </summary>
        int _currentPage = 0;
        int _totalItemCount = 0;
        /// <summary>
        /// Bumped on every restart; a request remembers the value it started with and discards its
        /// result if the value has changed.
        /// </summary>
        int _loadGeneration = 0;
        string _searchString;
        bool _isLoadMore;
        bool _isBusy;
        bool _hasNoDocuments;

        public EventHandler<EventDetail> UpdateTabCountEventHandler;
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName]string propertyName = null) {
            PropertyChanged?.Invoke(this, new
                PropertyChangedEventArgs(propertyName));
        }

        InfiniteScrollCollection<EmployeePolicyDocument> _employeePolicyDocuments = new InfiniteScrollCollection<EmployeePolicyDocument>();
        public string SearchString {
            get { return _searchString; }
            set {
                _searchString = value;
                OnPropertyChanged("SearchString");
            }
        }

        public InfiniteScrollCollection<EmployeePolicyDocument> EmployeePolicyDocuments {
            get { return _employeePolicyDocuments; }
            set {
                _employeePolicyDocuments = value;
                OnPropertyChanged("EmployeePolicyDocuments");
            }
        }

        public bool IsLoadMore {
            get { return _isLoadMore; }
            set {
                _isLoadMore = value;
                OnPropertyChanged("IsLoadMore");
            }
        }

        public bool IsBusy {
            get { return _isBusy; }
            set {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public bool HasNoDocuments {
            get { return _hasNoDocuments; }
            set {
                _hasNoDocuments = value;
                OnPropertyChanged("HasNoDocuments");
            }
        }

        string _policyDocumentType;
        public string PolicyDocumentType {
            get { return _policyDocumentType; }
            set {
                _policyDocumentType = value;
                OnPropertyChanged("PolicyDocumentType");
            }
        }


        /// <summary>
        /// The document type is sent with every request and used as the key for cached counts.
        /// </summary>
        public PolicyDocumentListViewModel(string policyDocumentType, IPolicyDocumentService policyDocumentService, IDialogService dialogService) {
            _policyDocumentService = policyDocumentService;
            _dialogService = dialogService;
            PolicyDocumentType = policyDocumentType;
        }


        internal void UpdateLocalList() {
            // Runs on the main thread because it replaces the bound collection.
            Device.BeginInvokeOnMainThread(async () => {
                GetDocumentPolicies();
            });
        }

        public void GetDocumentPolicies() {
            // The old collection is emptied first so anything still bound to it shows no stale
            // rows. Paging state is then reset before the new collection asks for page 0.
            EmployeePolicyDocuments.Clear();
            _loadGeneration++;
            _currentPage = 0;
            _totalItemCount = 0;
            EmployeePolicyDocuments = new InfiniteScrollCollection<EmployeePolicyDocument> {
                OnLoadMore = async () => {

                    // Only the first page shows the full busy state; later pages show just
                    // IsLoadMore.
                    IsBusy = _currentPage == 0;
                    IsLoadMore = true;
                    List<EmployeePolicyDocument> items = new List<EmployeePolicyDocument>();
                    // On any failure items stays an empty list, so nothing is appended, and the
                    // finally block clears both busy flags.
                    try {
                        items = await LoadPolicyDocument(_currentPage);
                    } catch (NoInternetException e) {
                        await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE, false);
                    } catch (ApiValidationException e) {
                        await _dialogService.ShowFailedDisplayAlertView(e.Message, false);
                    } catch (Exception e) {
                        // Unexpected errors are reported to App Center with the method name,
                        // document type and employee ID before a generic alert is shown.
                        Crashes.TrackError(e, new Dictionary<string, string> {
                            {Constants.ANALYTICS_METHOD_KEY, "PolicyDocumentListViewModel.GetDocumentPolicies"},
                            {Constants.ANALYTIC_POLICY_DOCUMENT_TEMPLATE, PolicyDocumentType },
                                 { "Employee ID", CachedData.Instance.CurrentEmployee.EmployeeID.ToString() }
                        });
                        await _dialogService.ShowFailedDisplayAlertView(false);
                    } finally {
                        IsBusy = false;
                        IsLoadMore = false;
                    }
                    return items;

                },
                OnCanLoadMore = () => {
                    // All items are loaded; disable loading (and spinner)
                    return EmployeePolicyDocuments.Count < _totalItemCount;
                }
            };
            // Starts the first page load without awaiting it.
            EmployeePolicyDocuments.LoadMoreAsync();
        }
        public async Task<List<EmployeePolicyDocument>> LoadPolicyDocument(int currentPage) {
            int loadGeneration = _loadGeneration;
            PolicyDocumentsAndCount paginatedDocumentwithCount =
                await _policyDocumentService.GetPaginatedPolicyDocumentsWithCount(DateTime.Now,
                PolicyDocumentType,
                SearchString,
                CachedData.Instance.CurrentEmployee.EmployeeID,
                CachedData.Instance.CurrentEmployee.CompanyID,
                currentPage);
            // A response that belongs to paging started before the latest restart is ignored.
            if (loadGeneration != _loadGeneration) {
                return new List<EmployeePolicyDocument>();
            }
            // A missing or empty page sets HasNoDocuments and returns null. The paging counters
            // are left untouched, so OnCanLoadMore keeps comparing against the previous total.
            if (paginatedDocumentwithCount == null || !paginatedDocumentwithCount.PaginatedList.Items.Any()) {
                HasNoDocuments = true;
                return null;
            }

            List<EmployeePolicyDocument> newDocuments = paginatedDocumentwithCount.PaginatedList.Items;
            // Reaching this point on page 0 means the page had items, so this clears a
            // HasNoDocuments left over from an earlier empty search.
            if (_currentPage == 0) {
                IsBusy = false;
                HasNoDocuments = !newDocuments.Any();
            }

            // The next page comes from the server's page number rather than a local counter: a
            // response for page 2 makes the next request ask for page 3.
            _currentPage = paginatedDocumentwithCount.PaginatedList.Page + 1;
            // For example, with 25 total items, 20 rows after the first page keep OnCanLoadMore
            // true; after the second page Count reaches 25 and loading stops.
            _totalItemCount = paginatedDocumentwithCount.PaginatedList.TotalItemCount;

            // Existing rows come first, so for each DocumentOrigin the item marked IsFirstIndex is
            // the earliest in display order. An origin already shown keeps its marker, and new
            // items of that origin are not flagged.
            List<EmployeePolicyDocument> allPolicyDocument = new List<EmployeePolicyDocument>();
            allPolicyDocument.AddRange(EmployeePolicyDocuments);
            allPolicyDocument.AddRange(newDocuments);
            // Company documents are not grouped by origin.
            if (!PolicyDocumentType.Equals("Company")) {
                List<string> distinctOriginDocuments = allPolicyDocument.Select(td => td.DocumentOrigin).Distinct().ToList();
                foreach (var distinctOriginDocument in distinctOriginDocuments) {
                    EmployeePolicyDocument firstIndexDocument = allPolicyDocument.Where(td => td.DocumentOrigin == distinctOriginDocument).FirstOrDefault();
                    if (firstIndexDocument != null)
                        firstIndexDocument.IsFirstIndex = true;
                }
            }


            // The unacknowledged count is cached per document type, then announced with "Shift
            // Docs" as the tab and the type as the count key.
            await CachedData.Instance.SetPolicyDocumentRequestCount(PolicyDocumentType, paginatedDocumentwithCount.UnacknowledgedCount);
            UpdateTabCountEventHandler?.Invoke(null, new EventDetail { DocumentCount = paginatedDocumentwithCount.UnacknowledgedCount, TabToRefresh = "Shift Docs", TabCountToUpdate = PolicyDocumentType });
            // Only the new page is returned, for the infinite-scroll collection to append after
            // the existing rows.
            return newDocuments;
        }
        #region Commands

        /// <summary>
        /// Each getter builds a new Command; search restarts paging from page 0 using the current
        /// SearchString.
        /// </summary>
        public ICommand SearchCommand {
            get {
                return new Command(async () => {
                    GetDocumentPolicies();
                });
            }
        }

        public ICommand LoadPolicyDocumentsCommand {
            get {
                return new Command(() => {
                    if (_isFirstLoad) {
                        _isFirstLoad = false;
                        GetDocumentPolicies();
                    }
                });
            }
        }

        /// <summary>
        /// Reload restarts paging from scratch and discards rows already loaded.
        /// </summary>
        public ICommand ReloadPolicyDocuments {
            get {
                return new Command(async () => {
                    GetDocumentPolicies();
                });
            }
        }


        #endregion
    }
}
