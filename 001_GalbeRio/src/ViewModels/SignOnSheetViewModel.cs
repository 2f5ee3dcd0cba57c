/*
 * Loads a site's sign-on sheet entries for the current week and exports a PDF of the report date
 * range. The staff constructor sets the week, then on the main thread awaits ValidateClockedIn to
 * fill EmployeeClockIn before running LoadSignOnSheetCommand, which needs the clocked-in position.
 * The customer-portal constructor runs LoadCustomerPortalSignOnSheetCommand at once with the
 * picked site. Both paths end in LoadSignOnSheet, which reads SelectedStartDate and
 * SelectedEndDate, while GeneratePDFCommand uses the separate report dates. Each request sets
 * IsBusy while it runs and reports failures through dialog alerts instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Interfaces;

namespace GalbeRio.ViewModels
{
    /// <summary>
    /// The week's sign-on sheet of a site: who clocked in and out, with signatures and licences,
    /// and its PDF export. Staff see the site they are clocked in at; a customer portal user sees
    /// the site they picked.
    /// </summary>
    public class SignOnSheetViewModel : BaseViewModel
    {
        readonly IReportService _reportService;
        readonly IEmployeeService _employeeService;
        readonly IDialogService _dialogService;

        /// <summary>
        /// Set to the kind of request just before IsBusy goes true, in ValidateClockedIn and
        /// LoadSignOnSheet; the PDF export leaves it unchanged.
        /// </summary>
        SignOnSheetRequestType _requestType;
        public SignOnSheetRequestType RequestType
        {
            get { return _requestType; }
            set
            {
                _requestType = value;
                OnPropertyChanged(nameof(RequestType));
            }
        }

        /// <summary>
        /// The site picked in the customer portal; null for staff.
        /// </summary>
        public PositionModel CustomerPortalSite { get; }

        EmployeeClockIn _employeeClockIn;
        public EmployeeClockIn EmployeeClockIn
        {
            get { return _employeeClockIn; }
            set
            {
                _employeeClockIn = value;
                OnPropertyChanged(nameof(EmployeeClockIn));
                // SiteName falls back to EmployeeClockIn's position name, so it must be raised
                // whenever the clock-in state changes.
                OnPropertyChanged(nameof(SiteName));
            }
        }

        /// <summary>
        /// The customer-portal site name wins. For staff it is the clocked-in position name, null
        /// until ValidateClockedIn has returned.
        /// </summary>
        public string SiteName => CustomerPortalSite?.Name ?? EmployeeClockIn?.PositionName;

        DateTime _selectedDate;
        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                _selectedDate = value;
                OnPropertyChanged(nameof(SelectedDate));
            }
        }

        DateTime _selectedStartDate;
        public DateTime SelectedStartDate
        {
            get { return _selectedStartDate; }
            set
            {
                _selectedStartDate = value;
                OnPropertyChanged(nameof(SelectedStartDate));
            }
        }

        DateTime _selectedEndDate;
        public DateTime SelectedEndDate
        {
            get { return _selectedEndDate; }
            set
            {
                _selectedEndDate = value;
                OnPropertyChanged(nameof(SelectedEndDate));
            }
        }

        DateTime _reportSelectedStartDate;
        /// <summary>
        /// Start of the range the PDF covers.
        /// </summary>
        public DateTime ReportSelectedStartDate
        {
            get { return _reportSelectedStartDate; }
            set
            {
                _reportSelectedStartDate = value;
                OnPropertyChanged(nameof(ReportSelectedStartDate));
            }
        }

        DateTime _reportSelectedEndDate;
        /// <summary>
        /// End of the range the PDF covers.
        /// </summary>
        public DateTime ReportSelectedEndDate
        {
            get { return _reportSelectedEndDate; }
            set
            {
                _reportSelectedEndDate = value;
                OnPropertyChanged(nameof(ReportSelectedEndDate));
            }
        }

        /// <summary>
        /// Starts empty so the list binding has something to show before the first load finishes.
        /// </summary>
        List<TimeClockEntryReportExport> _signOnSheetEntries = new List<TimeClockEntryReportExport>();
        public List<TimeClockEntryReportExport> SignOnSheetEntries
        {
            get { return _signOnSheetEntries; }
            set
            {
                _signOnSheetEntries = value;
                OnPropertyChanged(nameof(SignOnSheetEntries));
            }
        }

        /// <summary>
        /// Staff sheet: the clocked-in state is checked first, then the current week is loaded.
        /// </summary>
        public SignOnSheetViewModel(IReportService reportService, IEmployeeService employeeService, IDialogService dialogService)
        {
            _reportService = reportService;
            _employeeService = employeeService;
            _dialogService = dialogService;
            // Runs before any load so the date range is set when the commands read it.
            SetCurrentWeek();

            // The work is queued on the main thread, so the constructor returns first. The await
            // makes the clock-in check finish before the load; without it the load would see
            // EmployeeClockIn null and clear the list.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await ValidateClockedIn();
                LoadSignOnSheetCommand.Execute(null);
            });
        }

        /// <summary>
        /// Customer portal sheet of the picked site; the current week is loaded.
        /// </summary>
        public SignOnSheetViewModel(PositionModel position, IReportService reportService, IEmployeeService employeeService, IDialogService dialogService)
        {
            CustomerPortalSite = position;
            _reportService = reportService;
            _employeeService = employeeService;
            _dialogService = dialogService;
            SetCurrentWeek();

            // Starts the load from the constructor. The async command runs up to its first await
            // and continues after the constructor has returned.
            LoadCustomerPortalSignOnSheetCommand.Execute(null);
        }

        void SetCurrentWeek()
        {
            SelectedDate = DateTime.Today;
            SelectedStartDate = SelectedDate.GetStartDayOfTheWeek();
            SelectedEndDate = SelectedDate.GetEndDayOfTheWeek();
            // The report range starts equal to the listed week but lives in its own properties, so
            // a PDF range can be changed without changing the list.
            ReportSelectedStartDate = SelectedStartDate;
            ReportSelectedEndDate = SelectedEndDate;
        }

        async Task ValidateClockedIn()
        {
            RequestType = SignOnSheetRequestType.SignOnSheetValidateClockedIn;
            IsBusy = true;
            try
            {
                // If this throws, EmployeeClockIn keeps its previous value, null on first use, and
                // the load that follows clears the list.
                EmployeeClockIn = await _employeeService.IsEmployeeClockedIn();
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Loads the sheet of the site the staff member is clocked in at; nothing loads while not
        /// clocked in.
        /// </summary>
        public ICommand LoadSignOnSheetCommand => new Command(async () =>
        {
            // PositionID is nullable. Any missing piece, or not being clocked in, clears the
            // entries instead of sending a request.
            if (EmployeeClockIn == null || !EmployeeClockIn.IsClockedIn || EmployeeClockIn.PositionID == null)
            {
                SignOnSheetEntries = new List<TimeClockEntryReportExport>();
                return;
            }

            await LoadSignOnSheet(EmployeeClockIn.PositionID.Value);
        });

        /// <summary>
        /// Each command is an expression-bodied property, so every read builds a new Command
        /// instance.
        /// </summary>
        public ICommand LoadCustomerPortalSignOnSheetCommand => new Command(async () =>
        {
            if (CustomerPortalSite == null)
            {
                // Only happens if the portal constructor was given a null position; the entries
                // then stay as the initial empty list.
                return;
            }

            await LoadSignOnSheet(CustomerPortalSite.Id);
        });

        async Task LoadSignOnSheet(int positionId)
        {
            RequestType = SignOnSheetRequestType.SignOnSheetLoadList;
            IsBusy = true;
            try
            {
                // A null reply becomes an empty list, and entries are ordered by TimeIn so the
                // earliest clock-in comes first. On failure the previous entries stay.
                var entries = await _reportService.GetTimeSheetReport(positionId, SelectedStartDate, SelectedEndDate) ?? new List<TimeClockEntryReportExport>();
                SignOnSheetEntries = entries.OrderBy(e => e.TimeIn).ToList();
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Downloads the PDF of the report range and hands it to the PDF service, which reports
        /// the saved file through its SavingDocumentEventHandler.
        /// </summary>
        public ICommand GeneratePDFCommand => new Command(async () =>
        {
            // Ignores the tap while a load or another export has IsBusy set, so two requests do
            // not overlap.
            if (IsBusy)
            {
                return;
            }

            var positionId = CustomerPortalSite?.Id ?? EmployeeClockIn?.PositionID;
            // For a portal site, the site's CustomerID is sent as the location; for staff, the
            // clocked-in LocationID is sent. When neither is known the value is null and is sent
            // as 0 below.
            var locationId = CustomerPortalSite != null ? CustomerPortalSite.CustomerID : EmployeeClockIn?.LocationID;
            // Only the position is required. A missing location does not stop the export.
            if (positionId == null)
            {
                await _dialogService.ShowFailedDisplayAlertView("Site not found", false);
                return;
            }

            IsBusy = true;
            try
            {
                using (var stream = await _reportService.GetTimeSheetReportPDF(locationId ?? 0, positionId.Value, ReportSelectedStartDate, ReportSelectedEndDate))
                using (var memoryStream = new MemoryStream())
                {
                    // The response is copied into memory so the PDF service gets a MemoryStream;
                    // the response stream is disposed when the using block ends.
                    await stream.CopyToAsync(memoryStream);
                    // Both report dates go into the name in yyyyMMdd form, so exports of different
                    // ranges get different file names.
                    var fileName = $"SignOnSheet_{ReportSelectedStartDate:yyyyMMdd}_{ReportSelectedEndDate:yyyyMMdd}.pdf";
                    await DependencyService.Get<IPDFSaveAndOpen>().SaveAndView(fileName, memoryStream, PDFOpenContext.InApp);
                }
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
            }
        });
    }
}
