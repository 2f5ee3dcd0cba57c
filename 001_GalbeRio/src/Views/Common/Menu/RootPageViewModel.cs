/*
 * Builds and holds the main menu for the signed-in user and drives the header buttons beside it.
 * The constructor wires the welfare-check and onboarding handlers, builds the entry list from the
 * role and the cached company settings, loads the profile photo, then queues LoadAsync on the main
 * thread. Menu taps and header commands never show pages themselves: ProvidePage returns a page
 * for the caller to show, and the rest raise navigation events for a subscriber to act on. Badge
 * counts, the highlight, the patrol status and the onboarding entry are all reached through
 * AllMenuItems, which walks the list and the grid together, so LoadMenuItems must run before any
 * of them. RefreshDueStatuses asks the server again for each status as its own fire-and-forget
 * call, and each call catches its own errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Services;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.Question;
using GalbeRio.Common.Models.WelfareCheck;
using GalbeRio.CustomNavigationService;
using GalbeRio.Helpers;
using GalbeRio.Interfaces;
using GalbeRio.UtilityClass;
using GalbeRio.ViewModels;
using GalbeRio.Views.Common.BroadcastMessages;
using GalbeRio.Views.Common.Chat;
using GalbeRio.Views.Common.ComplianceForm;
using GalbeRio.Views.Common.DailyOccurenceLog.View;
using GalbeRio.Views.Common.EmployeeOnboard;
using GalbeRio.Views.Common.FreshChat;
using GalbeRio.Views.Common.InitialRequest;
using GalbeRio.Views.Common.Login.View;
using GalbeRio.Views.Common.Menu.Selector;
using GalbeRio.Views.Common.MyProfile.View;
using GalbeRio.Views.Common.OfferedShifts;
using GalbeRio.Views.Common.PolicyDocument;
using GalbeRio.Views.Common.SignOnSheet;
using GalbeRio.Views.Common.SubmitEmployeeTimeSheet;
using GalbeRio.Views.Common.WelfareCheck;
using GalbeRio.Views.Employee.Availability;
using GalbeRio.Views.Employee.MyRoster;
using GalbeRio.Views.Employee.PatrolSites;
using GalbeRio.Views.Employee.SecurityLicenseRenewal;
using GalbeRio.Views.Employee.TeamSchedule;
using GalbeRio.Views.GenericView.TabbedViewBase;
using GalbeRio.Views.Manager;
using GalbeRio.Views.Manager.SecurityLicense;

namespace GalbeRio.Views.Common.Menu
{
    /// <summary>
    /// The main menu: the entries the signed-in role may open, their badge counts, and the
    /// header's profile photo, time clock, checkpoint, wage advancement and customer incident
    /// buttons. Pages are opened through the events RootPageMaster subscribes to.
    /// </summary>
    public class RootPageViewModel : BaseViewModel
    {
        #region Fields
        /// <summary>
        /// The constructor hands in every service, and the view model keeps them for its whole
        /// life; the menu creates none of them itself.
        /// </summary>
        private readonly IDialogService _dialogService;
        private readonly IEmployeeService _employeeService;
        private readonly ITimeClockService _timeClockService;
        private readonly IIncidentReportService _incidentReportService;
        private readonly IPolicyDocumentService _policyDocumentService;
        private readonly IWageAdvancementService _wageAdvancementService;
        private readonly ICompanyService _companyService;
        /// <summary>
        /// This manager is shared: the constructor subscribes to its event, and LeaveWelfareCheck
        /// must be called when this menu is dropped, or the old menu keeps raising
        /// NavigateToWelfareCheckPage.
        /// </summary>
        private readonly WelfareCheckManager _welfareCheckManager;
        private readonly IRunsheetService _runsheetService;
        private readonly IActionLogService _actionLogService;
        /// <summary>
        /// RefreshDueStatuses asks this object which of the five statuses are due to be fetched
        /// again.
        /// </summary>
        private readonly SliderBackgroundProcessUtility _sliderBackgroundProcessUtility = new SliderBackgroundProcessUtility();

        /// <summary>
        /// The roles that manage staff, as the manager pages count them: they get the management
        /// grid and their staff's licences.
        /// </summary>
        private static readonly RoleType[] ManagementRoles = { RoleType.SuperAdmin, RoleType.Admin, RoleType.Manager, RoleType.Director, RoleType.MasterManager, RoleType.SiteManager, RoleType.EmployeeManager };
        #endregion

        #region Navigation Events
        /// <summary>
        /// The parameterless events only say which screen to open, and the subscriber builds that
        /// screen; the typed events below carry the data it needs.
        /// </summary>
        public event EventHandler NavigateToScanNFCPage;
        public event EventHandler NavigateToScanQRCodePage;
        public event EventHandler NavigateToCustomerManageSites;
        public event EventHandler NavigateToClockErrorPage;
        /// <summary>
        /// Raised with the whole time-clock context when that context lists at least one scheduled
        /// shift.
        /// </summary>
        public event EventHandler<MobileTimeClockContext> NavigateToClockPage;
        /// <summary>
        /// Raised by the clock command and by CheckForceClockOutContext, each time with the shift
        /// that has to be clocked out.
        /// </summary>
        public event EventHandler<EmployeeScheduleShift> NavigateToForceClockOutPage;
        /// <summary>
        /// Carries the context's Questions exactly as they were received.
        /// </summary>
        public event EventHandler<List<Question>> NavigateToUnScheduledShiftPage;
        /// <summary>
        /// Carries the page a grid entry opens in the detail area.
        /// </summary>
        public event EventHandler<ContentPage> NavigateToAdminItemPage;
        /// <summary>
        /// Raised for the Compliance entry, which opens modally, so ProvidePage returns no page for
        /// it.
        /// </summary>
        public event EventHandler NavigateModalRenewalListPage;
        /// <summary>
        /// Raised from OnWelfareCheckReceived for as long as this menu stays subscribed to the
        /// welfare-check manager.
        /// </summary>
        public event EventHandler<WelfareCheckNotification> NavigateToWelfareCheckPage;
        #endregion

        #region Properties
        /// <summary>
        /// LoadMenuItems replaces the whole collection, and the setter's notice makes the list bind
        /// again; ShowOnBoardingMenuItem instead inserts and removes in place, and the
        /// ObservableCollection reports those changes itself.
        /// </summary>
        private ObservableCollection<MenuItem> _rootPageMenuItems = new ObservableCollection<MenuItem>();
        public ObservableCollection<MenuItem> RootPageMenuItems
        {
            get { return _rootPageMenuItems; }
            set
            {
                _rootPageMenuItems = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set while the session-expired alert is up, so only one of several messages shows it.
        /// </summary>
        public bool IsDeviceSessionExpiredTriggered { get; set; }

        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                OnPropertyChanged();
            }
        }

        private ImageSource _userPhoto;
        public ImageSource UserPhoto
        {
            get { return _userPhoto; }
            set
            {
                _userPhoto = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This flag and the other computed flags below read the cache on every get and raise no
        /// change notice, so a binding shows the value it last read. A missing config counts as
        /// off.
        /// </summary>
        public bool IsCameraIconVisible => !UserDefaultsManager.IsCustomerAccount && (CachedData.Instance.CompanyConfig?.StaffUploadProfilePhotoEnabled ?? false);

        /// <summary>
        /// This also gates RefreshClockStatus, so customer accounts and companies without the time
        /// clock make no clock request.
        /// </summary>
        public bool IsTimeClockEnabledAndNotCustomerAccount => !UserDefaultsManager.IsCustomerAccount && (CachedData.Instance.CompanyConfig?.MobileTimeclockEnabled ?? false);

        private bool _isClockingLoading;
        public bool IsClockingLoading
        {
            get { return _isClockingLoading; }
            set
            {
                _isClockingLoading = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Neutral text that shows until RefreshClockStatus learns the clock state.
        /// </summary>
        private string _clockInOutButtonText = Constants.TIMECLOCK_CLOCK_IN_OUT_BUTTON_TEXT;
        public string ClockInOutButtonText
        {
            get { return _clockInOutButtonText; }
            set
            {
                _clockInOutButtonText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// NFC is used when the company has it on, else QR.
        /// </summary>
        public bool IsMobileCheckpointEnabled => (CachedData.Instance.CompanyConfig?.MobileNFCEnabled ?? false) || (CachedData.Instance.CompanyConfig?.MobileQRCodeEnabled ?? false);

        /// <summary>
        /// One label serves both NFC and QR scanning; OnScanCheckpointCommand chooses between them.
        /// </summary>
        public string CheckpointButtonText => "SCAN CHECKPOINT";

        /// <summary>
        /// UpdateEmployeeAvailableFunds replaces this with the title followed by the available
        /// amount.
        /// </summary>
        private string _wageAdvancementButtonText = Constants.WageAdvancement.WAGE_ADVANCEMENT_TABBED_TITLE;
        public string WageAdvancementButtonText
        {
            get { return _wageAdvancementButtonText; }
            set
            {
                _wageAdvancementButtonText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// False until UpdateEmployeeAvailableFunds has confirmed the setting, a non-customer
        /// account and a fund figure; any failure sets it back to false.
        /// </summary>
        private bool _isWageAdvancementButtonVisible;
        public bool IsWageAdvancementButtonVisible
        {
            get { return _isWageAdvancementButtonVisible; }
            set
            {
                _isWageAdvancementButtonVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The reverse audience of the clock and camera flags: only customer accounts, and only
        /// when incident reports are on.
        /// </summary>
        public bool IsCustomerIncidentReportEnabled => UserDefaultsManager.IsCustomerAccount && (CachedData.Instance.CompanyConfig?.EnableIncidentReport ?? false);

        public string VersionDetail => $"Version {App.ApplicationVersion}";
        #endregion

        #region Commands
        /// <summary>
        /// A grid entry opens its page in the detail area.
        /// </summary>
        public ICommand OnAdminViewSelectedCommand => new Command<RootPageMenuItem>(async (menuItem) =>
        {
            // For entries that act by themselves, ProvidePage carries out the entry's action and
            // returns null, so no event follows for them.
            var page = await ProvidePage(menuItem);
            if (page != null)
            {
                NavigateToAdminItemPage?.Invoke(this, page);
            }
        });

        /// <summary>
        /// The photo is changed on the profile page, which this opens.
        /// </summary>
        public ICommand OnChangeProfilePhotoCommand => new Command(() =>
        {
            // Uses the same test as the icon's visibility, so the command does nothing for a
            // customer account or when photo upload is off.
            if (!IsCameraIconVisible)
            {
                return;
            }
            NavigateToAdminItemPage?.Invoke(this, new MyProfilePage());
        });

        /// <summary>
        /// With GPS off the error page opens; else a shift to force out comes first, then the
        /// scheduled shifts, then, where the company allows it and the user agrees, an
        /// unscheduled shift.
        /// </summary>
        public ICommand OnClockUserCommand => new Command(async () =>
        {
            // Each read of this property builds a new Command, so the IsClockingLoading field is
            // what blocks re-entry, not the command: a second tap while the first is still waiting
            // returns here.
            if (IsClockingLoading)
            {
                return;
            }

            IsClockingLoading = true;
            try
            {
                // GPS is checked before any server call; without GPS no schedule is fetched.
                if (!await new GeolocatorManager().IsGPSEnabledAsync())
                {
                    NavigateToClockErrorPage?.Invoke(this, EventArgs.Empty);
                    return;
                }

                // One call returns everything the branches below need: any shift to force out, the
                // scheduled shifts and the unscheduled-shift questions.
                var mobileTimeClockContext = await _timeClockService.GetEmployeeScheduleWithTimeClock(UserDefaultsManager.CurrentUserEmployeeId, UserDefaultsManager.CurrentUserCompanyId);
                // A null context is handled like a failed request.
                if (mobileTimeClockContext == null)
                {
                    await _dialogService.ShowFailedDisplayAlertView();
                    return;
                }

                // The order matters here: a pending force clock-out wins even when scheduled
                // shifts are also present.
                if (mobileTimeClockContext.ForceClockOutSchedule != null)
                {
                    NavigateToForceClockOutPage?.Invoke(this, mobileTimeClockContext.ForceClockOutSchedule);
                    return;
                }

                // For example, a context with two schedules and no force-out shift opens the clock
                // page with the whole context; an empty or null list falls through to the
                // unscheduled path.
                if (mobileTimeClockContext.EmployeeSchedules != null && mobileTimeClockContext.EmployeeSchedules.Any())
                {
                    NavigateToClockPage?.Invoke(this, mobileTimeClockContext);
                    return;
                }

                // When there is no schedule and unscheduled shifts are off, the user only sees the
                // no-shift alert.
                if (!(CachedData.Instance.CompanyConfig?.UnScheduleShiftEnabled ?? false))
                {
                    await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_FAILED_TITLE, Constants.ALERTVIEW_TIMECLOCK_NO_SHIFT_AT_MOMENT_TITLE, Constants.ALERTVIEW_OK);
                    return;
                }

                // The unscheduled shift page opens only when this Yes/No alert returns true.
                if (await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_TIMECLOCK_NO_SHIFT_AT_MOMENT_TITLE, Constants.ALERTVIEW_TIMECLOCK_NO_SHIFT_AT_MOMENT_MESSAGE, Constants.ALERTVIEW_YES, Constants.ALERTVIEW_NO))
                {
                    NavigateToUnScheduledShiftPage?.Invoke(this, mobileTimeClockContext.Questions);
                }
            }
            catch (GalbeRio.Common.Models.CommonRequest.NoInternetException)
            {
                // This specific catch must come before the general one, because C# rejects a catch
                // that follows a catch of its base type.
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (Exception)
            {
                await _dialogService.ShowFailedDisplayAlertView();
            }
            finally
            {
                // Runs on every path, the early returns too, so the button is released after each
                // attempt.
                IsClockingLoading = false;
            }
        });

        public ICommand OnScanCheckpointCommand => new Command(() =>
        {
            // NFC wins when both are on; in every other case the QR page opens, because only the
            // NFC flag is tested here.
            if (CachedData.Instance.CompanyConfig?.MobileNFCEnabled ?? false)
            {
                NavigateToScanNFCPage?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                NavigateToScanQRCodePage?.Invoke(this, EventArgs.Empty);
            }
        });

        /// <summary>
        /// A customer account picks one of its sites first.
        /// </summary>
        public ICommand AddIncidentReportCommand => new Command(() =>
        {
            NavigateToCustomerManageSites?.Invoke(this, EventArgs.Empty);
        });
        #endregion

        #region Constructor
        public RootPageViewModel(
            IDialogService dialogService,
            IEmployeeService employeeService,
            ITimeClockService timeClockService,
            IIncidentReportService incidentReportService,
            IPolicyDocumentService policyDocumentService,
            IWageAdvancementService wageAdvancementService,
            ICompanyService companyService,
            WelfareCheckManager welfareCheckManager,
            IRunsheetService runsheetService,
            IActionLogService actionLogService)
        {
            _dialogService = dialogService;
            _employeeService = employeeService;
            _timeClockService = timeClockService;
            _incidentReportService = incidentReportService;
            _policyDocumentService = policyDocumentService;
            _wageAdvancementService = wageAdvancementService;
            _companyService = companyService;
            _welfareCheckManager = welfareCheckManager;
            _runsheetService = runsheetService;
            _actionLogService = actionLogService;

            // Attached before the menu is built. LeaveWelfareCheck undoes this subscription; the
            // onboarding handler below is a lambda and is not removed there.
            _welfareCheckManager.WelfareCheckReceivedEventHandler += OnWelfareCheckReceived;
            // ShowOnBoardingMenuItem posts the list change to the main thread, so this handler may
            // be raised from any thread.
            InitialRequestManager.GetInstance().InitialOnBoardingHandler += (sender, isOnBoardingRequired) =>
            {
                ShowOnBoardingMenuItem(isOnBoardingRequired);
            };

            // Built synchronously before the constructor returns, so AllMenuItems has entries for
            // every later badge, highlight or onboarding update.
            LoadMenuItems();
            LoadUserPhoto();
            // Queued instead of awaited because a constructor cannot await; LoadAsync therefore
            // starts after the constructor has returned.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await LoadAsync();
            });
        }
        #endregion

        #region Welfare Check
        void OnWelfareCheckReceived(object sender, WelfareCheckNotification welfareCheckNotification)
        {
            // Passes the manager's notification on unchanged.
            NavigateToWelfareCheckPage?.Invoke(this, welfareCheckNotification);
        }

        /// <summary>
        /// A dropped menu leaves the shared welfare-check handler, so it no longer opens pages.
        /// </summary>
        public void LeaveWelfareCheck()
        {
            _welfareCheckManager.WelfareCheckReceivedEventHandler -= OnWelfareCheckReceived;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Opens the shift the server says has to be clocked out before anything else.
        /// </summary>
        public async void CheckForceClockOutContext()
        {
            // Skipped for customer accounts, as the clock flags are.
            if (UserDefaultsManager.IsCustomerAccount)
            {
                return;
            }

            try
            {
                // This method is async void and cannot be awaited, so exceptions are caught here
                // instead of reaching a caller; when no shift comes back, nothing opens.
                var employeeScheduleShift = await _timeClockService.GetForceClockOutContext(UserDefaultsManager.CurrentUserEmployeeId);
                if (employeeScheduleShift != null)
                {
                    NavigateToForceClockOutPage?.Invoke(this, employeeScheduleShift);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the badge of the entry, in the list or in the grid, on the main thread.
        /// </summary>
        public void UpdateBadgeCount(MenuItemEnum menuItemEnum, int count)
        {
            // Callers may be on any thread, so the badge change is posted to the main thread,
            // where bound rows are changed.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Every entry with that enum gets the count. For a manager with the occurrence log
                // on, DigitalOccurenceLog sits in both the grid and the list, so both badges
                // change. An enum with no entry changes nothing.
                foreach (var menuItem in AllMenuItems().Where(m => m.MenuItemEnum == menuItemEnum))
                {
                    menuItem.BadgeCount = count;
                }
            });
        }

        public void UpdateUnseenOfferedShiftsCount(int count)
        {
            // LoadAsync calls this with the count for the seven days it asks about.
            UpdateBadgeCount(MenuItemEnum.OfferedShifts, count);
        }

        /// <summary>
        /// Marks the entry whose page is open and clears the mark on every other one.
        /// </summary>
        public void HighLightMenuItem(MenuItem menuItem)
        {
            // Compares by reference, so only that exact instance is marked; passing null, or an
            // item that is not in the menu, clears every mark.
            foreach (var item in AllMenuItems())
            {
                item.IsSelected = item == menuItem;
            }
        }

        /// <summary>
        /// Sends the action log without waiting for it; a failure is not reported.
        /// </summary>
        public void AddActionLog(string actionType)
        {
            // Task.Run moves the call to the thread pool and the returned task is dropped, so the
            // caller returns at once.
            Task.Run(async () =>
            {
                try
                {
                    // The second argument is always empty when the call comes from this menu.
                    await _actionLogService.AddActionLogAsync(actionType, string.Empty);
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Shows the wage advancement button with the funds the employee may withdraw, when the
        /// company has wage advancement on.
        /// </summary>
        public async void UpdateEmployeeAvailableFunds()
        {
            try
            {
                // This setting is asked from the server each time, unlike the other flags, which
                // read the cached config.
                var companyConfig = await _companyService.GetCompanyConfig(Constants.CompanyConfiguration.WAGE_ADVANCEMENT_ENABLED);
                // The value arrives as text. Null, or anything other than true or false in any
                // case, parses to false, which hides the button.
                bool.TryParse(companyConfig?.Value, out bool isWageAdvancementEnabled);
                if (!isWageAdvancementEnabled || UserDefaultsManager.IsCustomerAccount)
                {
                    IsWageAdvancementButtonVisible = false;
                    return;
                }

                // A null fund means there is no figure, which also hides the button.
                var employeeAvailableFund = await _wageAdvancementService.GetEmployeeAvailableFund();
                if (employeeAvailableFund == null)
                {
                    IsWageAdvancementButtonVisible = false;
                    return;
                }

                // The C format uses the current culture's currency; for example, an AvailableFund
                // of 125.5 under en-US shows as the title followed by ($125.50).
                WageAdvancementButtonText = $"{Constants.WageAdvancement.WAGE_ADVANCEMENT_TABBED_TITLE} ({employeeAvailableFund.AvailableFund:C})";
                IsWageAdvancementButtonVisible = true;
            }
            catch (Exception)
            {
                IsWageAdvancementButtonVisible = false;
            }
        }

        /// <summary>
        /// Asks the server whether the employee is clocked in and names the clock button after it.
        /// </summary>
        public async void RefreshClockStatus()
        {
            // Customer accounts and companies without the mobile time clock keep the default text.
            if (!IsTimeClockEnabledAndNotCustomerAccount)
            {
                return;
            }

            try
            {
                var employeeClockIn = await _employeeService.IsEmployeeClockedIn();
                // A null answer counts as not clocked in, so the button offers clock-in.
                ClockInOutButtonText = employeeClockIn != null && employeeClockIn.IsClockedIn ? Constants.TIMECLOCK_CLOCK_OUT_BUTTON_TEXT : Constants.TIMECLOCK_CLOCK_IN_BUTTON_TEXT;
            }
            catch (Exception)
            {
                // After a failure the button shows the error text, so a check that failed can be
                // seen.
                ClockInOutButtonText = Constants.TIMECLOCK_CLOCK_IN_OUT_ERROR_BUTTON_TEXT;
            }
        }

        /// <summary>
        /// The page an entry opens, or null when the entry acts by itself (a modal page or the
        /// company switch). Entries with a target type are built from it.
        /// </summary>
        public async Task<ContentPage> ProvidePage(RootPageMenuItem menuItem)
        {
            // A target type takes precedence over the enum: entries built with one never reach the
            // switch below.
            if (menuItem.TargetType != null)
            {
                // The type needs a public parameterless constructor and must derive from
                // ContentPage, or CreateInstance or the cast throws.
                return (ContentPage)Activator.CreateInstance(menuItem.TargetType);
            }

            // The entries without a target type are those whose page needs arguments, depends on
            // the role or account, or is no page at all.
            switch (menuItem.MenuItemEnum)
            {
                case MenuItemEnum.StaffTimeSheet:
                    var timesheetTabs = new List<TabbedView>
                    {
                        new TabbedView { ContentView = new SubmitTimesheetPage(), Name = Constants.TIMESHEET_TABBED_TITLE, IsActive = true }
                    };
                    // A single tab, active, with the same title as the page.
                    return new TabbedViewBasePage(timesheetTabs, Constants.TIMESHEET_TABBED_TITLE, TabTypeEnum.TimeSheet);
                case MenuItemEnum.IncidentReport:
                    return new ComplianceSitePage();
                case MenuItemEnum.DocumentLibrary:
                    // Awaited because the tab counts are read from the cache asynchronously.
                    return new TabbedViewBasePage(await ProvidePolicyDocumentTabs(), Constants.POLICY_DOCUMENT_TABBED_TITLE, TabTypeEnum.PolicyDocument);
                case MenuItemEnum.Licenses:
                    // The management roles get their staff's licences; everyone else gets their own.
                    Enum.TryParse(UserDefaultsManager.CurrentUserRole, true, out RoleType licenceRole);
                    // TryParse ignores case, so a stored role of manager matches RoleType.Manager;
                    // a role that fails to parse leaves the enum's default value.
                    if (ManagementRoles.Contains(licenceRole))
                    {
                        return new SecurityLicenseListPage();
                    }
                    // The signed-in employee's own licences, looked up by the current employee id.
                    return new LicensesPage(UserDefaultsManager.CurrentUserEmployeeId);
                case MenuItemEnum.Schedule:
                    // Schedule and timesheet approval share the location picker; the page type
                    // tells them apart, and both list only managed locations.
                    return new LocationSelectPage(LocationPageType.Schedule, LocationsFilterType.Managed);
                case MenuItemEnum.ApproveTimeSheet:
                    return new LocationSelectPage(LocationPageType.TimeSheet, LocationsFilterType.Managed);
                case MenuItemEnum.LiveOps:
                    return new LiveOperationsPage();
                case MenuItemEnum.DigitalOccurenceLog:
                    return new ManagerDigitalOccurenceLogPage();
                case MenuItemEnum.IncidentRegister:
                    if (UserDefaultsManager.IsCustomerAccount)
                    {
                        // The site list reads its "Source" to know where a tapped site leads.
                        var customerSitesPage = new CustomerManagedSitesPage();
                        customerSitesPage.Parameters.Add("Source", MenuItemEnum.IncidentRegister.ToString());
                        return customerSitesPage;
                    }
                    // Staff get the tabbed register with a single site-report tab that carries a
                    // Filter toolbar button.
                    var incidentReportTabs = new List<TabbedView>
                    {
                        new TabbedView { ContentView = new ManagerIncidentReportList(ReportType.Site), Name = Constants.INCIDENT_REPORT_TYPE_SITE_REPORT, IsActive = true, PrimaryToolbarItem = new TabbedToolbarItem { ToolbarCustomButton = "Filter" } }
                    };
                    return new TabbedViewBasePage(incidentReportTabs, Constants.INCIDENT_REPORT_TABBED_TITLE, TabTypeEnum.IncidentReport);
                case MenuItemEnum.GuardCompliance:
                    // Raises the modal event and returns null, so the caller keeps its current
                    // detail page.
                    NavigateModalRenewalListPage?.Invoke(this, EventArgs.Empty);
                    return null;
                case MenuItemEnum.SwitchCompany:
                    // The switch happens inside SwitchCompany's modal page, so no detail page
                    // follows.
                    await SwitchCompany();
                    return null;
                // Any other entry without a target type opens nothing.
                default:
                    return null;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Customer accounts get their guard roster, incident register and profile. Everyone else
        /// gets the staff entries the company has switched on, and managers and admins also get
        /// the grid of management entries on top.
        /// </summary>
        private void LoadMenuItems()
        {
            // Read once; when the config is null, every entry that depends on a company setting is
            // left out.
            var companyConfig = CachedData.Instance.CompanyConfig;
            var menuItems = new ObservableCollection<MenuItem>();

            // A customer account gets no grid and none of the staff entries.
            if (UserDefaultsManager.IsCustomerAccount)
            {
                menuItems.Add(new RootPageMenuItem("Guard Roster", typeof(TeamSchedulePage), MenuItemEnum.GuardRoster));
                if (companyConfig?.EnableIncidentReport ?? false)
                {
                    menuItems.Add(new RootPageMenuItem("Incident Register", null, MenuItemEnum.IncidentRegister));
                }
                menuItems.Add(new RootPageMenuItem("My Profile", typeof(MyCustomerPortalProfilePage), MenuItemEnum.MyCustomerAccountProfile));
            }
            else
            {
                // Parsed the same way as in ProvidePage, so the grid and the Licences choice agree
                // on which roles manage staff.
                Enum.TryParse(UserDefaultsManager.CurrentUserRole, true, out RoleType roleType);
                if (ManagementRoles.Contains(roleType))
                {
                    // The grid is a single list row that holds its own entries; its NotAvailable
                    // enum matches none of the enum lookups.
                    menuItems.Add(new RootPageGridMenuItem
                    {
                        RootPageMenuType = RootPageMenuType.Grid,
                        MenuItemEnum = MenuItemEnum.NotAvailable,
                        Items = ProvideAdminMenuItems(companyConfig)
                    });
                    // A separator row with an empty title and a NotAvailable enum, placed between
                    // the grid and the staff entries.
                    menuItems.Add(new RootPageMenuItem(string.Empty, null, RootPageMenuType.Separator, MenuItemEnum.NotAvailable));
                }

                // The staff entries follow in a fixed order; each gated entry is left out when its
                // setting is off or the config is missing.
                menuItems.Add(new RootPageMenuItem("My Roster", typeof(MyRosterPage), MenuItemEnum.MyRoster));
                if (companyConfig?.OfferingOfShiftsEnabled ?? false)
                {
                    menuItems.Add(new RootPageMenuItem("Offered Shifts", typeof(OfferedShiftsPage), MenuItemEnum.OfferedShifts));
                }
                if (UserDefaultsManager.CanViewSchedule)
                {
                    menuItems.Add(new RootPageMenuItem("Team Schedule", typeof(TeamSchedulePage), MenuItemEnum.TeamSchedule));
                }
                if (companyConfig?.EmployeeAvailEnabled ?? false)
                {
                    menuItems.Add(new RootPageMenuItem("Submit Availability", typeof(AvailabilityPage), MenuItemEnum.SubmitAvailability));
                }
                if (companyConfig?.EnableSubmitEmployeeTimesheetEntry ?? false)
                {
                    menuItems.Add(new RootPageMenuItem(Constants.TIMESHEET_TABBED_TITLE, null, MenuItemEnum.StaffTimeSheet));
                }
                // Patrol Sites needs both the company setting and the employee's own permission.
                if ((companyConfig?.EnablePatrolFeature ?? false) && UserDefaultsManager.EmployeeConfiguration.AllowAccessPatrolSites)
                {
                    menuItems.Add(new RootPageMenuItem("Patrol Sites", typeof(PatrolsLandingPage), MenuItemEnum.PatrolSites));
                }
                if (companyConfig?.EnableIncidentReport ?? false)
                {
                    menuItems.Add(new RootPageMenuItem(Constants.INCIDENT_REPORT_TABBED_TITLE, null, MenuItemEnum.IncidentReport));
                }
                if (companyConfig?.DigitalOccurrenceLogEnabled ?? false)
                {
                    menuItems.Add(new RootPageMenuItem(Constants.DigitalOccurrenceLog.INCIDENT_REPORT_DIGITAL_OCCURENCE, typeof(EmployeeDigitalOccurenceLogPage), MenuItemEnum.DigitalOccurenceLog));
                }
                if (companyConfig?.EnableBroadcastMessage ?? false)
                {
                    menuItems.Add(new RootPageMenuItem("Team Message", typeof(BroadcastMessagesListPage), MenuItemEnum.TeamMessage));
                }
                if (companyConfig?.ChatEnabled ?? false)
                {
                    menuItems.Add(new RootPageMenuItem("Team Chat", typeof(ChatDialogsPage), MenuItemEnum.TeamChat));
                }
                if (companyConfig?.EnablePolicyDocuments ?? false)
                {
                    menuItems.Add(new RootPageMenuItem(Constants.POLICY_DOCUMENT_TABBED_TITLE, null, MenuItemEnum.DocumentLibrary));
                }
                if (companyConfig?.ElectronicSignOnRegisterEnabled ?? false)
                {
                    menuItems.Add(new RootPageMenuItem("Venue Sign On Sheets", typeof(SignOnSheetPage), MenuItemEnum.VenueSignOnSheets));
                }
                // This entry and the three after it are always shown to staff, whatever the
                // company settings are.
                menuItems.Add(new RootPageMenuItem("Licences", null, MenuItemEnum.Licenses));
                menuItems.Add(new RootPageMenuItem("Compliance", null, MenuItemEnum.GuardCompliance));
                menuItems.Add(new RootPageMenuItem("My Profile", typeof(MyProfilePage), MenuItemEnum.MyProfile));
                menuItems.Add(new RootPageMenuItem("Support Chat", typeof(FreshChatPage), MenuItemEnum.FreshChat));
            }

            // Added for customers and staff alike, but only when there is more than one account;
            // with two accounts, for example, the entry appears and SwitchCompany offers the one
            // not signed in.
            if (CachedData.Instance.EmployeeUserAccounts != null && CachedData.Instance.EmployeeUserAccounts.Count > 1)
            {
                menuItems.Add(new RootPageMenuItem("Switch Company", null, MenuItemEnum.SwitchCompany));
            }

            // Assigned once at the end, so the view receives the finished list in a single change.
            RootPageMenuItems = menuItems;
        }

        /// <summary>
        /// The management entries shown in the grid; they carry icons and no target type.
        /// </summary>
        private List<RootPageMenuItem> ProvideAdminMenuItems(CompanyConfigModel companyConfig)
        {
            // The first three entries are always in the grid; the incident register and the
            // occurrence log join when enabled, so the grid holds three to five entries.
            var adminMenuItems = new List<RootPageMenuItem>
            {
                new RootPageMenuItem("Schedule", MenuItemEnum.Schedule, "icon_schedule.png"),
                new RootPageMenuItem("Timesheets", MenuItemEnum.ApproveTimeSheet, "icon_timesheet.png"),
                new RootPageMenuItem("Live Ops", MenuItemEnum.LiveOps, "icon_live_operations.png")
            };
            if (companyConfig?.EnableIncidentReport ?? false)
            {
                adminMenuItems.Add(new RootPageMenuItem("Incident Register", MenuItemEnum.IncidentRegister, "icon_incident_register.png"));
            }
            if (companyConfig?.DigitalOccurrenceLogEnabled ?? false)
            {
                adminMenuItems.Add(new RootPageMenuItem(Constants.DigitalOccurrenceLog.INCIDENT_REPORT_DIGITAL_OCCURENCE, MenuItemEnum.DigitalOccurenceLog, "icon_occurence_log.png"));
            }
            return adminMenuItems;
        }

        /// <summary>
        /// The list entries and the entries inside the grid.
        /// </summary>
        private IEnumerable<RootPageMenuItem> AllMenuItems()
        {
            // Lazy: items are produced only as the caller enumerates, so a caller must finish or
            // stop enumerating before changing RootPageMenuItems. A grid row that is not itself a
            // RootPageMenuItem yields the entries it holds; rows of any other type are skipped.
            foreach (var menuItem in RootPageMenuItems)
            {
                if (menuItem is RootPageMenuItem rootPageMenuItem)
                {
                    yield return rootPageMenuItem;
                }
                else if (menuItem is RootPageGridMenuItem gridMenuItem && gridMenuItem.Items != null)
                {
                    foreach (var item in gridMenuItem.Items)
                    {
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// The onboarding entry sits above My Profile while onboarding is required.
        /// </summary>
        private void ShowOnBoardingMenuItem(bool isOnBoardingRequired)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // FirstOrDefault finishes its enumeration before the Insert or Remove below runs,
                // so the collection never changes during iteration.
                var onBoardingMenuItem = AllMenuItems().FirstOrDefault(m => m.MenuItemEnum == MenuItemEnum.OnBoarding);
                if (isOnBoardingRequired && onBoardingMenuItem == null)
                {
                    var myProfileMenuItem = AllMenuItems().FirstOrDefault(m => m.MenuItemEnum == MenuItemEnum.MyProfile);
                    // For example, with My Profile at index 9 the new entry goes to 9 and My
                    // Profile moves to 10; when there is no My Profile entry, as for a customer
                    // account, it goes to the end.
                    var index = myProfileMenuItem == null ? RootPageMenuItems.Count : RootPageMenuItems.IndexOf(myProfileMenuItem);
                    RootPageMenuItems.Insert(index, new RootPageMenuItem("Onboarding", typeof(OnBoardingPage), MenuItemEnum.OnBoarding));
                }
                else if (!isOnBoardingRequired && onBoardingMenuItem != null)
                {
                    // Removes the same instance found above; when the list already matches the
                    // flag nothing changes, so a repeated call with the same value does nothing.
                    RootPageMenuItems.Remove(onBoardingMenuItem);
                }
            });
        }

        private void LoadUserPhoto()
        {
            // Null when no employee is cached, and a null or empty name falls back to the default
            // image.
            var imageBaseName = CachedData.Instance.CurrentEmployee?.DefaultImageBaseName;
            UserPhoto = string.IsNullOrEmpty(imageBaseName)
                ? ProfilePhotoUtility.GetDefaultImageSource()
                : ImageSource.FromUri(new Uri(ProfilePhotoUtility.GetProfilePhoto(imageBaseName)));
        }

        /// <summary>
        /// Starts the initial requests and fills the offered shifts badge; the statuses come from
        /// RefreshDueStatuses when the menu shows. Each part fails on its own, leaving its default.
        /// </summary>
        private async Task LoadAsync()
        {
            // Customer accounts skip both the initial requests and the offered-shift count.
            if (UserDefaultsManager.IsCustomerAccount)
            {
                return;
            }

            InitialRequestManager.GetInstance().GetInitialRequest();

            try
            {
                // The search covers searchFromDate and the six days after it, seven days in all,
                // with the week start day taken from the cache.
                var searchFromDate = DateTime.Now.StartOfWeek(CachedData.Instance.GetWeekStartDay());
                var unseenOfferedShiftsCount = await _employeeService.GetEmployeeUnseedOfferedShiftsCount(searchFromDate, searchFromDate.AddDays(6));
                // If the request fails, the badge keeps its previous value.
                UpdateUnseenOfferedShiftsCount(unseenOfferedShiftsCount);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Asks the server again for each status the menu shows (clock button, patrol status,
        /// document badge, wage advancement, onboarding entry) whose interval has passed since it
        /// was last asked.
        /// </summary>
        public void RefreshDueStatuses()
        {
            // Customer accounts skip every status refresh.
            if (UserDefaultsManager.IsCustomerAccount)
            {
                return;
            }

            // Each refresh is async void and is not awaited, so all the due ones run together and
            // finish in any order, each catching its own errors.
            if (_sliderBackgroundProcessUtility.IsRequestNeeded(SliderBackgroundProcess.TimeClock))
            {
                RefreshClockStatus();
            }
            if (_sliderBackgroundProcessUtility.IsRequestNeeded(SliderBackgroundProcess.Patrols))
            {
                RefreshPatrolStatus();
            }
            if (_sliderBackgroundProcessUtility.IsRequestNeeded(SliderBackgroundProcess.PolicyDocument))
            {
                RefreshPolicyDocumentCount();
            }
            if (_sliderBackgroundProcessUtility.IsRequestNeeded(SliderBackgroundProcess.WageAdvancement))
            {
                UpdateEmployeeAvailableFunds();
            }
            if (_sliderBackgroundProcessUtility.IsRequestNeeded(SliderBackgroundProcess.OnBoarding))
            {
                RefreshOnBoarding();
            }
        }

        private async void RefreshPolicyDocumentCount()
        {
            try
            {
                // Counts the documents this employee and company have not yet acknowledged as of
                // now.
                var policyDocumentCount = await _policyDocumentService.GetUnacknowledgeDocumentCount(UserDefaultsManager.CurrentUserEmployeeId, UserDefaultsManager.CurrentUserCompanyId, DateTime.Now);
                // A null count leaves the cache, and so the badge, unchanged.
                if (policyDocumentCount != null)
                {
                    // The cache raises the badge event RootPageMaster listens to.
                    await CachedData.Instance.SetPolicyDocumentRequestCount(policyDocumentCount);
                }
            }
            catch (Exception)
            {
            }
        }

        private async void RefreshOnBoarding()
        {
            try
            {
                var onBoardingStatus = await _employeeService.CheckOnboardingStatus(UserDefaultsManager.CurrentUserCompanyId, UserDefaultsManager.CurrentUserEmployeeId);
                // A null status counts as not required, which removes the entry if it is shown.
                ShowOnBoardingMenuItem(onBoardingStatus?.IsOnBoardingRequired ?? false);
            }
            catch (Exception)
            {
            }
        }

        private async void RefreshPatrolStatus()
        {
            try
            {
                var activeRunsheet = await _runsheetService.GetActiveRunsheet();
                // Found by enum across the list and the grid; the entry is absent when patrols are
                // off or not allowed for this employee.
                var patrolSitesMenuItem = AllMenuItems().FirstOrDefault(m => m.MenuItemEnum == MenuItemEnum.PatrolSites);
                if (patrolSitesMenuItem != null)
                {
                    // Posted to the main thread, where bound rows are changed.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Only the in-progress status shows text; any other status, or no runsheet
                        // at all, clears it.
                        patrolSitesMenuItem.StatusText = activeRunsheet?.Status == Constants.RunsheetConstants.INPROGRESS_STATUS ? "In Progress" : string.Empty;
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Policy document tabs, the first one active, each showing its share of the cached count;
        /// the shift documents and the confirmed shifts' required documents are tabs too, under
        /// the names their views refresh and count by.
        /// </summary>
        private async Task<List<TabbedView>> ProvidePolicyDocumentTabs()
        {
            // The tab counts come from the initial request that CachedData holds.
            var employeeRequest = await CachedData.Instance.GetInitialRequestCount();
            // A missing PolicyDocumentCount is replaced by a new one, so the tabs still build with
            // that object's default counts.
            var policyDocumentCount = employeeRequest.PolicyDocumentCount ?? new GalbeRio.Common.Models.InitialRequest.PolicyDocumentCount();
            // The list order sets the tab order; only the first tab is active, and the shift
            // documents tab carries no count.
            return new List<TabbedView>
            {
                new TabbedView { ContentView = new PolicyDocumentListPage(Constants.POLICY_DOCUMENT_TYPE_COMPANY), Name = Constants.POLICY_DOCUMENT_TYPE_COMPANY, IsActive = true, RequiredCount = policyDocumentCount.CompanyDocumentCount },
                new TabbedView { ContentView = new PolicyDocumentListPage(Constants.POLICY_DOCUMENT_TYPE_CUSTOMER), Name = Constants.POLICY_DOCUMENT_TYPE_CUSTOMER, IsActive = false, RequiredCount = policyDocumentCount.CustomerDocumentCount },
                new TabbedView { ContentView = new PolicyDocumentListPage(Constants.POLICY_DOCUMENT_TYPE_SITE), Name = Constants.POLICY_DOCUMENT_TYPE_SITE, IsActive = false, RequiredCount = policyDocumentCount.SiteDocumentCount },
                new TabbedView { ContentView = new GalbeRio.Views.Common.PolicyDocument.View.ShiftDocumentListContentView(), Name = Constants.POLICY_DOCUMENT_TYPE_SHIFT_DOCS, IsActive = false },
                new TabbedView { ContentView = new GalbeRio.Views.Common.PolicyDocument.View.ConfirmedPublishedShiftDocumentsPage(), Name = Constants.POLICY_DOCUMENT_TYPE_CONFIRMED_SHIFT_DOCS, IsActive = false, RequiredCount = policyDocumentCount.ConfirmedShiftRequiredCount }
            };
        }

        /// <summary>
        /// Offers the user's other accounts and opens the switch for the one picked.
        /// </summary>
        private async Task SwitchCompany()
        {
            // The current account is left out by person id, so the sheet offers only the others.
            var userAccounts = CachedData.Instance.EmployeeUserAccounts?
                .Where(a => a.PersonId != UserDefaultsManager.CurrentUserPersonId)
                .ToList();
            // When there are no other accounts, no sheet is shown.
            if (userAccounts == null || !userAccounts.Any())
            {
                return;
            }

            // For example, CompanyName Alpha with Role Guard shows as Alpha (Guard); with
            // SubcontractorAbbrev SB it shows as Alpha - SB (Guard).
            var accountNames = userAccounts
                .Select(a => string.IsNullOrEmpty(a.SubcontractorAbbrev) ? $"{a.CompanyName} ({a.Role})" : $"{a.CompanyName} - {a.SubcontractorAbbrev} ({a.Role})")
                .ToList();
            var chosenName = await _dialogService.ShowDisplayAcionSheetView("Switch Company", Constants.ALERTVIEW_CANCEL, null, accountNames.ToArray());
            // The chosen text is mapped back by position; Cancel or a null answer gives -1 and
            // stops here. When two accounts share the same text, the first one is used.
            var index = accountNames.IndexOf(chosenName);
            if (index < 0)
            {
                return;
            }

            // userAccounts and accountNames share one order, so the index picks the matching
            // account, whose UserId goes to the modal switch page.
            await DependencyService.Get<INavigationService>().PushModalAsync(new SwitchCompanyPage(userAccounts[index].UserId));
        }
        #endregion
    }
}
