/*
 * Lists the signed-in employee's documents a page at a time and downloads a chosen one. The
 * constructor queues work on the main thread that first reads whether downloads are allowed and
 * then loads the first page; RefreshCommand reruns only the page load. GetMyDocumentsAsync swaps
 * in a fresh collection whose load-more callback asks for the page after the last loaded document,
 * filtered by SearchText, and records in _hasNextPage whether another page may exist. GetFile
 * picks the container from the document type and returns the stream, or null after a failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models.MyDocument;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.MyDocument;

namespace GalbeRio.ViewModels.MyDocuments
{
    /// <summary>
    /// The signed-in employee's documents, loaded a page at a time after the last loaded document
    /// and filtered by SearchText.
    /// </summary>
    public class MyDocumentListViewModel : BaseViewModel
    {
        /// <summary>
        /// Lower-case document type of payslips, which are fetched from their own container.
        /// </summary>
        public readonly string PAYSLIP_DOCUMENT_TYPE = "payslip";

        readonly IEmployeeDocumentService _employeeDocumentService;
        readonly IDialogService _dialogService;
        readonly ICompanyService _companyService;

        /// <summary>
        /// Written by every page load and read by OnCanLoadMore; true only after a load that
        /// returned exactly a full page.
        /// </summary>
        bool _hasNextPage;
        bool _isRefreshing;
        bool _isLoadMore;
        bool _hasShareEnabled;
        bool _hasNoDocuments;
        string _searchText;
        /// <summary>
        /// Starts empty so bindings have a collection before the first load; GetMyDocumentsAsync
        /// replaces it on each load or refresh.
        /// </summary>
        InfiniteScrollCollection<EmployeeDocument> _myDocuments = new InfiniteScrollCollection<EmployeeDocument>();

        #region Properties
        public InfiniteScrollCollection<EmployeeDocument> MyDocuments
        {
            get { return _myDocuments; }
            set
            {
                _myDocuments = value;
                OnPropertyChanged(nameof(MyDocuments));
            }
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public bool IsLoadMore
        {
            get { return _isLoadMore; }
            set
            {
                _isLoadMore = value;
                OnPropertyChanged(nameof(IsLoadMore));
            }
        }

        public bool HasNoDocuments
        {
            get { return _hasNoDocuments; }
            set
            {
                _hasNoDocuments = value;
                OnPropertyChanged(nameof(HasNoDocuments));
            }
        }

        /// <summary>
        /// Whether the company lets staff download their documents, which the preview offers as
        /// an export.
        /// </summary>
        public bool HasShareEnabled
        {
            get { return _hasShareEnabled; }
            set
            {
                _hasShareEnabled = value;
                OnPropertyChanged(nameof(HasShareEnabled));
            }
        }
        #endregion

        public MyDocumentListViewModel(IEmployeeDocumentService employeeDocumentService, IDialogService dialogService, ICompanyService companyService)
        {
            _employeeDocumentService = employeeDocumentService;
            _dialogService = dialogService;
            _companyService = companyService;

            // A constructor cannot await, so the work is queued to run after it returns. The share
            // setting is read before the documents, and IsBusy covers both steps.
            Device.BeginInvokeOnMainThread(async () =>
            {
                IsBusy = true;
                await GetShareEnabled();
                await GetMyDocumentsAsync();
                IsBusy = false;
            });
        }

        /// <summary>
        /// Uses IsRefreshing instead of IsBusy and rebuilds the list from the first page with the
        /// current SearchText.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () =>
        {
            IsRefreshing = true;
            await GetMyDocumentsAsync();
            IsRefreshing = false;
        });

        async Task GetShareEnabled()
        {
            try
            {
                var config = await _companyService.GetCompanyConfig(Constants.CompanyConfiguration.EMPLOYEE_DOCUMENT_DOWNLOAD_ENABLED);
                // A missing config reads as false, and so does any exception in the catch below,
                // so downloads are offered only when the config is present and converts to true.
                HasShareEnabled = config != null && config.ToBooleanValue();
            }
            catch (Exception)
            {
                HasShareEnabled = false;
            }
        }

        /// <summary>
        /// Starts again from the first page; each further page is asked for after the last loaded
        /// document, and only a full page allows another.
        /// </summary>
        public async Task GetMyDocumentsAsync()
        {
            // Replacing the collection drops earlier pages, so the first call below finds no last
            // document and asks for the first page.
            MyDocuments = new InfiniteScrollCollection<EmployeeDocument>
            {
                OnLoadMore = async () =>
                {
                    var documents = new List<EmployeeDocument>();
                    try
                    {
                        IsLoadMore = true;
                        // Paging is keyed on the last loaded document's id and upload time rather
                        // than on a page number; on an empty collection both are null, which asks
                        // for the first page.
                        var lastDocument = MyDocuments.LastOrDefault();
                        // A null reply counts as an empty page.
                        documents = await _employeeDocumentService.GetMyDocuments(SearchText, lastDocument?.EmployeeDocumentId, lastDocument?.UploadedDateTime, Constants.PAGINATION_PAGE_SIZE) ?? new List<EmployeeDocument>();
                        // With a page size of 20, a reply of 20 documents allows another load
                        // after document 20; a later reply of 7 ends the paging.
                        _hasNextPage = documents.Count == Constants.PAGINATION_PAGE_SIZE;
                    }
                    catch (NoInternetException)
                    {
                        // After any failure no further page is offered, and the empty list below
                        // is returned, so nothing is added.
                        _hasNextPage = false;
                        await _dialogService.ShowNoInternetExceptionAlertView();
                    }
                    catch (Exception ex)
                    {
                        _hasNextPage = false;
                        Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "MyDocumentListViewModel.GetMyDocumentsAsync" } });
                        await _dialogService.ShowFailedDisplayAlertView(false);
                    }
                    finally
                    {
                        IsLoadMore = false;
                    }
                    // Holds the fetched page, or the empty list when the call failed.
                    return documents;
                },
                OnCanLoadMore = () => _hasNextPage
            };

            // Only the first page is loaded here; further pages come through OnLoadMore as the
            // list asks for them.
            await MyDocuments.LoadMoreAsync();
            // Reflects the first page only, so a failed first load also shows the empty state.
            HasNoDocuments = !MyDocuments.Any();
        }

        /// <summary>
        /// Downloads one document; payslips come from the payslip container, all other types from
        /// the file attachments.
        /// </summary>
        public async Task<StreamDetail> GetFile(int employeeDocumentId, string documentType)
        {
            // The comparison ignores case, so "Payslip" also selects the payslip container; a null
            // type falls through to FileAttachment.
            var fileContainerType = documentType?.ToLower() == PAYSLIP_DOCUMENT_TYPE ? FileContainerType.Payslip : FileContainerType.FileAttachment;
            try
            {
                IsBusy = true;
                // On no-internet an alert is shown; other errors are tracked with no alert. Both
                // fall through to return null, so callers must handle null.
                return await _employeeDocumentService.GetFile(employeeDocumentId, fileContainerType);
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "MyDocumentListViewModel.GetFile" } });
            }
            finally
            {
                // Runs on the success return too, so the busy state is always cleared.
                IsBusy = false;
            }
            return null;
        }
    }
}
