/*
 * Shows one occurrence log's detail entries and serves its PDF and attachment actions. The
 * constructor stores the services, the selected log item and the role flag, then queues
 * GetLogDetails on the UI thread; that method builds an infinite-scroll collection whose loader
 * fetches entries from the log's creation time to the end of that day, using the last loaded
 * entry's time as the cursor. The PDF request and the commands act on the same held log item, and
 * attachment taps are passed to subscribers through ProceedToAttachmentViewer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.DigitalOccurence;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;
using GalbeRio.Common;

namespace GalbeRio.Views.Common.DailyOccurenceLog.ViewModel
{
    public class ManagerDigitalOccurenceDetailViewModel : BaseViewModel
    {
        private IDigitalOccurenceService _digitalOccurenceService;
        private IDialogService _dialogService;
        /// <summary>
        /// True only when the last page was full; read by OnCanLoadMore to decide whether scrolling
        /// asks for more.
        /// </summary>
        private bool _hasNextPage;
        /// <summary>
        /// Starts as an empty collection so bindings have a list before GetLogDetails replaces it.
        /// </summary>
        private InfiniteScrollCollection<DigitalOccurrenceSiteLogDetail> _digitalOccurenceDetails = new InfiniteScrollCollection<DigitalOccurrenceSiteLogDetail>();
        public EventHandler<DigitalOccurenceAttachmentDetail> ProceedToAttachmentViewer;
        public bool _isManager;
        private bool _isBusyGettingLogs;
        private ManagerDigitalOccurenceItemViewModel _digitalOccurence;

        public bool IsManager { get { return _isManager; } set { _isManager = value; OnPropertyChanged(nameof(IsManager)); } }
        public virtual bool IsBusyGettingLogs { get { return _isBusyGettingLogs; } set { _isBusyGettingLogs = value; OnPropertyChanged(nameof(IsBusyGettingLogs)); } }
        public ManagerDigitalOccurenceItemViewModel DigitalOccurenceLog { get { return _digitalOccurence; } set { _digitalOccurence = value; OnPropertyChanged(nameof(DigitalOccurenceLog)); } }
        public InfiniteScrollCollection<DigitalOccurrenceSiteLogDetail> DigitalOccurenceDetails { get { return _digitalOccurenceDetails; } set { _digitalOccurenceDetails = value; OnPropertyChanged(nameof(DigitalOccurenceDetails)); } }

        public ManagerDigitalOccurenceDetailViewModel(bool isManager, ManagerDigitalOccurenceItemViewModel digitalOccurenceLog, IDigitalOccurenceService incidentReportFormService, IDialogService dialogService)
        {
            _digitalOccurenceService = incidentReportFormService;
            _dialogService = dialogService;

            DigitalOccurenceLog = digitalOccurenceLog;

            IsManager = isManager;

            // Loading is queued on the UI thread without being awaited, so the constructor
            // returns before any entries arrive and the busy flag and collection are set on the
            // UI thread.
            Device.BeginInvokeOnMainThread(async () => await GetLogDetails());
        }

        private async Task GetLogDetails()
        {
            try
            {
                IsBusyGettingLogs = true;

                // The held log must be a ComplianceSubmitted with a DateCreated value; otherwise
                // the cast or .Value throws and the general catch shows the failure alert.
                // DateTime.MaxValue.TimeOfDay gives 23, 59, 59 and 999, so the range ends at
                // 23:59:59.999 on the creation day.
                var endDate = new DateTime(((ComplianceSubmitted)DigitalOccurenceLog.DigitalOccurenceLog).DateCreated.Value.Year, ((ComplianceSubmitted)DigitalOccurenceLog.DigitalOccurenceLog).DateCreated.Value.Month, ((ComplianceSubmitted)DigitalOccurenceLog.DigitalOccurenceLog).DateCreated.Value.Day, DateTime.MaxValue.TimeOfDay.Hours, DateTime.MaxValue.TimeOfDay.Minutes, DateTime.MaxValue.TimeOfDay.Seconds, DateTime.MaxValue.TimeOfDay.Milliseconds);

                // Replacing the collection through the property lets bindings pick up the new
                // list, and the loader reads the property, so its cursor comes from that same
                // list.
                DigitalOccurenceDetails = new InfiniteScrollCollection<DigitalOccurrenceSiteLogDetail>
                {
                    OnLoadMore = async () =>
                    {
                        var lastItem = DigitalOccurenceDetails.LastOrDefault();

                        // Every page request sends the same log id and date range, with the last
                        // loaded item's time as the cursor.
                        var list = await _digitalOccurenceService.GetDigitalOccurenceDetails(UserDefaultsManager.CurrentUserEmployeeId, UserDefaultsManager.CurrentUserCompanyId, DigitalOccurenceLog.DigitalOccurenceLog.Id, ((ComplianceSubmitted)DigitalOccurenceLog.DigitalOccurenceLog).DateCreated.Value, endDate, DigitalOccurenceLog.DigitalOccurenceLog.SiteId, lastItem?.DateCreated);

                        _hasNextPage = list.Count == Constants.PAGINATION_PAGE_SIZE;

                        return list;
                    },

                    OnCanLoadMore = () => _hasNextPage
                };

                // Only this first page is loaded inside the try; later pages requested by
                // scrolling run outside these handlers.
                await DigitalOccurenceDetails.LoadMoreAsync();
            }
            catch (NoInternetException ex)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException apiException)
            {
                var validationResult = apiException.GetValidationResult();

                await _dialogService.ShowFailedDisplayAlertView(apiException.Message, false);
            }
            catch (Exception ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                // Runs in finally so the busy indicator clears after success and after each
                // handled error.
                IsBusyGettingLogs = false;
            }
        }


        /// <summary>
        /// Returns the service's stream on success; on any exception it records the error with the
        /// log id and company id and returns null, so callers must check for null. IsBusy is
        /// cleared in finally either way.
        /// </summary>
        public async Task<Stream> GetDigitalOcurrenceLogPDF()
        {
            Stream stream = null;
            try
            {
                IsBusy = true;
                return await _digitalOccurenceService.GetDigitalOccurrencePDF(UserDefaultsManager.CurrentUserCompanyId, DigitalOccurenceLog.DigitalOccurenceLog.Id);
            }
            catch (Exception e)
            {
                var message = new Dictionary<string, string>
                {
                    {GalbeRio.Common.Constants.ANALYTICS_METHOD_KEY, "ManagerDigitalOccurenceDetailViewModel.GetDigitalOcurrenceLogPDF"},
                    {"Occurence Log PDF : ID", DigitalOccurenceLog.DigitalOccurenceLog.Id.ToString()},
                    {"Occurence Log PDF : CompanyId", UserDefaultsManager.CurrentUserCompanyId.ToString()}
                };

                Crashes.TrackError(e, message);
            }
            finally
            {
                IsBusy = false;
            }
            return stream;
        }

        /// <summary>
        /// Ignores the command parameter and updates the log item this view model holds.
        /// </summary>
        public ICommand UpdateShowToCustomerCommand => new Command(async (item) =>
        {
            await DigitalOccurenceLog.UpdateShowToCustomerStatus();
        });

        /// <summary>
        /// A parameter of another type becomes null through the as cast; the event is raised with a
        /// null sender and the attachment as its argument.
        /// </summary>
        public ICommand ShowAttachmentViewerCommand => new Command(async (item) =>
        {
            var attachment = item as DigitalOccurenceAttachmentDetail;

            ProceedToAttachmentViewer(null, attachment);
        });
    }
}
