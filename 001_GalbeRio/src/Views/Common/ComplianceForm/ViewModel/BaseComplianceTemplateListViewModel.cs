/*
 * Base for the template-list view models. It keeps the customer id and name, the report form
 * service and the dialog service given by the subclass constructor. It also holds bindable state
 * for an infinite-scroll collection of templates, a placeholder message and a load-more flag. Each
 * subclass implements LoadTemplates, fills ComplianceTemplates from the service and sets
 * _hasNextPage from each page it gets.
 */
using Xamarin.Forms.Extended;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.ComplianceForm.ViewModel
{
    /// <summary>
    /// Paged list of the report templates a customer's site may use. Subclasses decide which
    /// templates LoadTemplates asks the server for.
    /// </summary>
    public abstract class BaseComplianceTemplateListViewModel : BaseViewModel
    {
        #region Fields
        /// <summary>
        /// Text meant for display while templates load; it is read-only and the same for every
        /// instance.
        /// </summary>
        internal readonly string LOAD_LIST_MESSAGE = "Getting Templates...";

        internal readonly IIncidentReportFormService _incidentReportFormService;
        internal readonly IDialogService _dialogService;

        /// <summary>
        /// Set by each loaded page; false until the first page comes back.
        /// </summary>
        internal bool _hasNextPage;
        #endregion

        #region Properties
        public int CustomerId { get; }
        public string CustomerName { get; }

        /// <summary>
        /// Starts as an empty collection rather than null, so bindings and subclasses can use it
        /// before the first load.
        /// </summary>
        InfiniteScrollCollection<ComplianceTemplate> _complianceTemplates = new InfiniteScrollCollection<ComplianceTemplate>();
        public InfiniteScrollCollection<ComplianceTemplate> ComplianceTemplates
        {
            get { return _complianceTemplates; }
            // Only replacing the whole collection raises this notice; items added to the existing
            // collection rely on the collection's own change events.
            set
            {
                _complianceTemplates = value;
                OnPropertyChanged(nameof(ComplianceTemplates));
            }
        }

        string _placeHolderMessage;
        public string PlaceHolderMessage
        {
            get { return _placeHolderMessage; }
            set
            {
                _placeHolderMessage = value;
                OnPropertyChanged(nameof(PlaceHolderMessage));
            }
        }

        bool _isLoadMore;
        public bool IsLoadMore
        {
            get { return _isLoadMore; }
            set
            {
                _isLoadMore = value;
                OnPropertyChanged(nameof(IsLoadMore));
            }
        }
        #endregion

        #region Constructor
        protected BaseComplianceTemplateListViewModel(int customerId, string customerName, IDialogService dialogService, IIncidentReportFormService incidentReportFormService)
        {
            CustomerId = customerId;
            CustomerName = customerName;
            _dialogService = dialogService;
            _incidentReportFormService = incidentReportFormService;
        }
        #endregion

        #region Methods
        /// <summary>
        /// isGhTemplateOnly is only passed through; which templates it limits the request to is up
        /// to the subclass.
        /// </summary>
        protected abstract void LoadTemplates(bool isGhTemplateOnly);
        #endregion
    }
}
