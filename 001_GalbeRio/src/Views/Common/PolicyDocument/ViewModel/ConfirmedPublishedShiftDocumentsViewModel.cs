/*
 * Loads the current employee's confirmed shift documents for today in pages and exposes them as an
 * infinite-scroll list, along with flags for showing the list or the empty view.
 * GetConfirmedShiftDocuments resets the paging state and installs a new collection. Its OnLoadMore
 * callback calls LoadConfirmedShiftDocuments, and its OnCanLoadMore callback compares the loaded
 * count with the server's total. LoadConfirmedShiftDocuments advances _currentPage and
 * _totalItemCount from each response, so the next page request and the can-load-more check depend
 * on the previous call. IsBusy and the visibility flags are set in both methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms.Extended;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.PolicyDocument;
using GalbeRio.ViewModels;
using GalbeRio.Views.Common.PolicyDocument.ViewModel;

namespace GalbeRio.Views.Common.PolicyDocument.ViewModel
{
    public class ConfirmedPublishedShiftDocumentsViewModel : BaseViewModel
    {
        #region Private Property

        IPolicyDocumentService _policyDocumentService;
        readonly IDialogService _dialogService;

        /// <summary>
        /// Zero-based page index sent with the next request; it becomes the server's returned page
        /// plus one after each successful load.
        /// </summary>
        int _currentPage = 0;
        /// <summary>
        /// Total reported by the server; while it stays 0, OnCanLoadMore is false, so only the
        /// explicit first load runs.
        /// </summary>
        int _totalItemCount;
        bool _isEmptyViewVisible;
        bool _isDocumentViewVisible;

        #endregion

        #region Layout Property Data

        InfiniteScrollCollection<EmployeePolicyDocument> _employeeDocumentGroup = new InfiniteScrollCollection<EmployeePolicyDocument>();
        public InfiniteScrollCollection<EmployeePolicyDocument> EmployeeDocumentGroups
        {
            get { return _employeeDocumentGroup; }
            set
            {
                _employeeDocumentGroup = value;
                OnPropertyChanged("EmployeeDocumentGroups");
            }
        }
        public bool IsEmptyViewVisible
        {
            get { return _isEmptyViewVisible; }
            set
            {
                _isEmptyViewVisible = value;
                OnPropertyChanged("IsEmptyViewVisible");
            }
        }
        public bool IsDocumentViewVisible
        {
            get { return _isDocumentViewVisible; }
            set
            {
                _isDocumentViewVisible = value;
                OnPropertyChanged("IsDocumentViewVisible");
            }
        }

        #endregion

        #region New Constructors

        public ConfirmedPublishedShiftDocumentsViewModel(IPolicyDocumentService policyDocumentService, IDialogService dialogService)
        {
            _policyDocumentService = policyDocumentService;
            _dialogService = dialogService;
            // Loading is queued on the main thread as soon as the view model is built, so the
            // view-state properties may change after construction returns.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => await GetConfirmedShiftDocuments());
        }

        #endregion

        #region New Functionalities

        /// <summary>
        /// Resets paging, hides both views and shows busy before replacing the collection, so no
        /// stale items or counters carry over into the new load. The collection's OnLoadMore
        /// catches its own errors and returns whatever list it has. This means the outer catch
        /// blocks only see failures raised outside that callback.
        /// </summary>
        public async Task GetConfirmedShiftDocuments()
        {
            try
            {
                _currentPage = 0;
                _totalItemCount = 0;
                IsDocumentViewVisible = false;
                IsEmptyViewVisible = false;
                IsBusy = true;

                EmployeeDocumentGroups = new InfiniteScrollCollection<EmployeePolicyDocument>
                {
                    OnLoadMore = async () =>
                    {
                        // Starts as an empty list, so any caught exception yields no new items
                        // rather than propagating.
                        var items = new List<EmployeePolicyDocument>();
                        try
                        {
                            items = await LoadConfirmedShiftDocuments();
                        }
                        catch (GalbeRio.Common.Models.CommonRequest.NoInternetException)
                        {
                            await _dialogService.ShowFailedDisplayAlertView(Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE, false);
                        }
                        catch (ApiValidationException ex)
                        {
                            await _dialogService.ShowFailedDisplayAlertView(ex.Message, false);
                        }
                        catch (Exception ex)
                        {

                            // Only unexpected errors are reported to App Center Crashes, tagged
                            // with this method name and the cached employee's ID; the network and
                            // validation errors only show an alert.
                            var props = new Dictionary<string, string>
                            {
                                { Constants.ANALYTICS_METHOD_KEY, "ConfirmedPublishedShiftDocumentsViewModel.GetConfirmedShiftDocuments" },
                                { Constants.ANALYTIC_POLICY_DOCUMENT_TEMPLATE, "Required" },
                                { "Employee ID", Helpers.CachedData.Instance.CurrentEmployee.EmployeeID.ToString() }
                            };
                            Crashes.TrackError(ex, props);
                            await _dialogService.ShowFailedDisplayAlertView(false);
                        }
                        finally
                        {
                            IsBusy = false;
                        }

                        return items;
                    },
                    OnCanLoadMore = () =>
                    {
                        // For example, with 20 items loaded and a total of 45, more pages are
                        // requested; at 45 of 45 loading stops.
                        return EmployeeDocumentGroups.Count < _totalItemCount;
                    }
                };

                // Fetches the first page explicitly; later pages are requested through OnLoadMore
                // as the list scrolls.
                await EmployeeDocumentGroups.LoadMoreAsync();
            }
            catch (GalbeRio.Common.Models.CommonRequest.NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(ex.Message, false);
            }
            catch (Exception ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
                // Visibility is decided here from the final item count, after every load path,
                // including failures, has finished.
                IsDocumentViewVisible = EmployeeDocumentGroups.Any();
                IsEmptyViewVisible = !EmployeeDocumentGroups.Any();
            }
        }

        /// <summary>
        /// Returns null, without advancing the page or total, when the response is missing or has
        /// no items.
        /// </summary>
        async Task<List<EmployeePolicyDocument>> LoadConfirmedShiftDocuments()
        {
            // The date is today's local date with the time stripped. The employee and company come
            // from the cached current employee, and the page is _currentPage.
            var results = await _policyDocumentService.GetConfirmedShiftDocuments(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day), Helpers.CachedData.Instance.CurrentEmployee.EmployeeID, Helpers.CachedData.Instance.CurrentEmployee.CompanyID, _currentPage);

            if (results == null || !results.Items.Any())
            {
                IsEmptyViewVisible = true;
                return null;
            }

            var documents = results.Items;

            // On the first page, busy is cleared as soon as results arrive rather than waiting for
            // the outer finally.
            if (_currentPage == 0)
            {
                IsBusy = false;
                IsEmptyViewVisible = !documents.Any();
            }

            // For example, a response for page 0 sets the next request to page 1, and its
            // TotalItemCount drives OnCanLoadMore.
            _currentPage = results.Page + 1;
            _totalItemCount = results.TotalItemCount;

            // Combines the already-loaded items with the new ones, so first-of-type marking is
            // computed across the whole list, not just this page.
            var listItems = new List<EmployeePolicyDocument>();
            listItems.AddRange(EmployeeDocumentGroups);
            listItems.AddRange(documents);


            // For each distinct DocumentType, the earliest item of that type in the combined list
            // gets IsFirstIndex set. For example, existing types A, A, B plus new B, C mark items
            // 0, 2 and 4. Flags are only set here, never cleared.
            foreach (var distinctOriginDocument in listItems.Select(td => td.DocumentType).Distinct().ToList())
            {
                var document = listItems.FirstOrDefault(td => td.DocumentType == distinctOriginDocument);
                if (document != null)
                {
                    document.IsFirstIndex = true;
                }

            }

            return documents;
        }

        #endregion New Functionalities
    }
}
