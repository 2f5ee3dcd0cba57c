using System;
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.ComplianceForm.ViewModel
{
    /// <summary>
    /// Filter panel shared by the manager's site, patrol site and occurrence log lists. The
    /// choices are held here until Apply turns them into a new IncidentReportFilter.
    /// </summary>
    public class ManagerIncidentReportStatusFilterViewModel : BaseViewModel
    {
        #region Fields
        ReportType _reportType = ReportType.Site;
        DateTime? _defaultStartDate;
        DateTime? _defaultEndDate;
        #endregion

        #region Properties
        GalbeRio.Common.Models.Location _customer;
        public GalbeRio.Common.Models.Location Customer
        {
            get { return _customer; }
            set
            {
                _customer = value;
                OnPropertyChanged(nameof(Customer));
            }
        }

        Position _site;
        public Position Site
        {
            get { return _site; }
            set
            {
                _site = value;
                OnPropertyChanged(nameof(Site));
            }
        }

        ComplianceTemplate _template;
        public ComplianceTemplate Template
        {
            get { return _template; }
            set
            {
                _template = value;
                OnPropertyChanged(nameof(Template));
            }
        }

        PatrolSite _patrolSite;
        public PatrolSite PatrolSite
        {
            get { return _patrolSite; }
            set
            {
                _patrolSite = value;
                OnPropertyChanged(nameof(PatrolSite));
            }
        }

        EmployeeModel _employee;
        public EmployeeModel Employee
        {
            get { return _employee; }
            set
            {
                _employee = value;
                OnPropertyChanged(nameof(Employee));
            }
        }

        DateTime? _selectedStartDate;
        public DateTime? SelectedStartDate
        {
            get { return _selectedStartDate; }
            set
            {
                _selectedStartDate = value;
                OnPropertyChanged(nameof(SelectedStartDate));
            }
        }

        DateTime? _selectedEndDate;
        public DateTime? SelectedEndDate
        {
            get { return _selectedEndDate; }
            set
            {
                _selectedEndDate = value;
                OnPropertyChanged(nameof(SelectedEndDate));
            }
        }

        bool _showApproved;
        public bool ShowApproved
        {
            get { return _showApproved; }
            set
            {
                _showApproved = value;
                OnPropertyChanged(nameof(ShowApproved));
            }
        }

        /// <summary>
        /// Site reports and occurrence logs filter by site; patrol reports filter by patrol site.
        /// </summary>
        public bool IsSiteOptionVisible => _reportType != ReportType.PatrolSite;
        public bool IsPatrolSiteOptionVisible => _reportType == ReportType.PatrolSite;

        /// <summary>
        /// Occurrence logs come from one template and have no approval, so those choices are
        /// hidden for them.
        /// </summary>
        public bool IsTemplateOptionVisible => _reportType != ReportType.DigitalOccurence;
        public bool IsShowApprovedVisible => _reportType != ReportType.DigitalOccurence;
        #endregion

        #region Methods
        /// <summary>
        /// Shows the filter the list is using now; a null filter shows no choices.
        /// </summary>
        public void LoadData(IncidentReportFilter reportFilter, ReportType reportType)
        {
            _reportType = reportType;
            OnPropertyChanged(nameof(IsSiteOptionVisible));
            OnPropertyChanged(nameof(IsPatrolSiteOptionVisible));
            OnPropertyChanged(nameof(IsTemplateOptionVisible));
            OnPropertyChanged(nameof(IsShowApprovedVisible));

            var filter = reportFilter ?? new IncidentReportFilter();
            _defaultStartDate = filter.DefaultStartDate;
            _defaultEndDate = filter.DefaultEndDate;

            Customer = filter.Customer;
            Site = filter.Site;
            Template = filter.Template;
            PatrolSite = filter.PatrolSite;
            Employee = filter.Employee;
            ShowApproved = filter.ShowApproved;
            SelectedStartDate = filter.StartDate ?? _defaultStartDate;
            SelectedEndDate = filter.EndDate ?? _defaultEndDate;
        }

        /// <summary>
        /// Clears every choice; the dates go back to the defaults the list gave, if any.
        /// </summary>
        public void RefreshData()
        {
            Customer = null;
            Site = null;
            Template = null;
            PatrolSite = null;
            Employee = null;
            ShowApproved = false;
            SelectedStartDate = _defaultStartDate;
            SelectedEndDate = _defaultEndDate;
        }

        public IncidentReportFilter GetAllSelectedStatus()
        {
            return new IncidentReportFilter
            {
                Customer = Customer,
                Site = Site,
                Template = Template,
                PatrolSite = PatrolSite,
                Employee = Employee,
                ShowApproved = ShowApproved,
                StartDate = SelectedStartDate,
                EndDate = SelectedEndDate,
                DefaultStartDate = _defaultStartDate,
                DefaultEndDate = _defaultEndDate
            };
        }

        /// <summary>
        /// The inline picker opens on today when no start date was chosen yet.
        /// </summary>
        public void SetDefaulStartDate()
        {
            if (SelectedStartDate == null)
                SelectedStartDate = DateTime.Today;
        }

        /// <summary>
        /// The inline picker opens on the start date when no end date was chosen yet.
        /// </summary>
        public void SetDefaultEndDate()
        {
            if (SelectedEndDate == null)
                SelectedEndDate = SelectedStartDate;
        }

        /// <summary>
        /// Moves the end date up to the start date when the start date passes it.
        /// </summary>
        public void UpdateEndDateBasedOnStartDate()
        {
            if (SelectedStartDate != null && SelectedEndDate != null && SelectedEndDate < SelectedStartDate)
                SelectedEndDate = SelectedStartDate;
        }
        #endregion
    }
}
