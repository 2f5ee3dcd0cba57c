/*
 * Keeps cached state for the signed-in employee in one shared instance, backed by Akavache's
 * LocalMachine blob cache. The Set... loader methods read stored objects from the cache into
 * fields, and some also copy flags into UserDefaultsManager. The config getters depend on
 * SetCompanyConfig having loaded companyConfigModel first. Locations are fetched from
 * LocationsService through the cache with a one-hour expiry, then sorted and reduced to one entry
 * per name. One request-count record is read, changed and written back by several methods, and
 * each raises CacheBadgeCountEventHandler with the new record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms;
using GalbeRio.Client;
using GalbeRio.Client.Chat.Models;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.Account;
using GalbeRio.Common.Models.ComplianceRenewal;
using GalbeRio.Common.Models.InitialRequest;

namespace GalbeRio.Helpers
{
    public class CachedData
    {
        /// <summary>
        /// Each key names one blob cache entry; Reset passes most of them to Invalidate, so a new
        /// key needs adding there if it should be cleared with the others.
        /// </summary>
        const string IncidentReportTypeKey = "compliance";
        const string PublishedKey = "published";
        const string TimesheetStaffKey = "staff";
        const string TimesheetEntryKey = "entry";
        const string MyLocationsKey = "MyLocations";
        const string ComplianceRenewalTypesKey = "ComplianceRenewalTypesKey";
        const string InitialRequestCountKey = "ComplianceRenewalRequestCountKey";
        const string ManagerListKey = "ManagerList";
        const string LeaveTypesKey = "LeaveTypes";
        const string TimesheetEntryTypeKey = "TimesheetEntryType";
        const string EmployeeClaimKey = "EmployeeClaim";
        const string CompanyConfigKey = "CompanyConfig";


        //Cached Data Models
        private CompanyConfigModel companyConfigModel;
        private EmployeeClaim _employeeClaim;
        /// <summary>
        /// Starts null, unlike the leave, location and manager lists below, which start empty;
        /// TimesheetEntryTypes therefore returns null until SetTimesheetEntryTypes finds a stored
        /// list.
        /// </summary>
        private List<TimesheetEntryType> _timesheetEntryTypes = null;
        private static CachedData instance;
        public CompanyConfigModel CompanyConfig
        {
            get
            {
                return companyConfigModel;
            }
        }

        public EmployeeClaim EmployeeClaim
        {
            get
            {
                return _employeeClaim;
            }
        }

        /// <summary>
        /// Reads companyConfigModel directly, so this and the other config accessors throw a
        /// NullReferenceException until SetCompanyConfig has loaded a stored config.
        /// </summary>
        public bool IsStaffTimesheetEnabled
        {
            get
            {
                return companyConfigModel.EmployeeTimesheetEnabled;
            }
        }

        public bool CompanyNotesEnabled
        {
            get
            {
                return companyConfigModel.NotesEnabled;
            }
        }

        public Plugin.Geolocator.Abstractions.Position MobilePositionGPS { get; set; }
        public List<QBSelectedUser> ChatUsers { get; set; }



        public CachedIncidentReport CachedIncidentReport;
        /// <summary>
        /// Raised with a null sender and the updated EmployeeRequest each time a count-setting
        /// method writes the request-count record.
        /// </summary>
        public EventHandler<Object> CacheBadgeCountEventHandler;

        public List<TimesheetEntryType> TimesheetEntryTypes
        {
            get
            {
                return _timesheetEntryTypes;
            }
        }

        List<TimesheetEntryType> _leaveTypes = new List<TimesheetEntryType>();
        public List<TimesheetEntryType> LeaveTypes
        {
            get
            {
                return _leaveTypes;
            }
        }

        List<AssignedLocationModel> _companyLocations = new List<AssignedLocationModel>();
        public List<AssignedLocationModel> CompanyLocations
        {
            get
            {
                return _companyLocations;
            }
        }


        List<EmployeeDto> _managerList = new List<EmployeeDto>();
        public List<EmployeeDto> ManagerList
        {
            get
            {
                return _managerList;
            }
        }

        /// <summary>
        /// Logged in Employee UserAccount. Used for checking approval status , email and phone
        /// </summary>
        public ZenUserAccount CurrentEmployeeUserAccount { get; set; }

        public List<ZenUserAccount> EmployeeUserAccounts { get; set; }
        string EmployeeUserAccountsKey = "EmployeeUserAccountsKey";
        /// <summary>
        /// Nothing here catches errors, so a missing key reaches the caller as the cache's
        /// KeyNotFoundException. On success the in-memory EmployeeUserAccounts is replaced with the
        /// stored list.
        /// </summary>
        public async Task<List<ZenUserAccount>> GetEmployeeUserAccounts()
        {
            var zenUserAccounts = new List<ZenUserAccount>();
            zenUserAccounts = await BlobCache.LocalMachine.GetObject<List<ZenUserAccount>>(EmployeeUserAccountsKey).FirstOrDefaultAsync();
            EmployeeUserAccounts = zenUserAccounts;
            return EmployeeUserAccounts;
        }
        /// <summary>
        /// CurrentEmployee must be set first; if it is null the lookup throws and the catch returns
        /// false. When no account matches the current PersonID, nothing is stored and
        /// CurrentEmployeeUserAccount keeps its previous value.
        /// </summary>
        public async Task<bool> SetEmployeeUserAccounts(List<ZenUserAccount> zenUserAccounts)
        {
            try
            {
                var currentEmployeeUserAccount = zenUserAccounts.Where(z => z.PersonId == CurrentEmployee.PersonID)
                                  .FirstOrDefault();

                if (currentEmployeeUserAccount == null)
                    return false;

                CurrentEmployeeUserAccount = currentEmployeeUserAccount;

                // The list is stored only after the current employee's account is found, so a
                // failed match never overwrites the cached accounts.
                await BlobCache.LocalMachine.InsertObject(EmployeeUserAccountsKey, zenUserAccounts);
                EmployeeUserAccounts = zenUserAccounts;

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Starts with an empty timesheet entry, incident report and dictionary, so callers such as
        /// SetCachedActualBreakMinutes have an object to write into before anything is loaded.
        /// </summary>
        public CachedData()
        {
            CachedTimesheetEntry = new TimesheetEntry();
            this.CachedIncidentReport = new CachedIncidentReport();
            Timesheets = new Dictionary<string, TimesheetEntry>();
        }
        public EmployeeModel CurrentEmployee { get; set; }
        public List<EmployeeModel> ActiveEmployees { get; set; }
        public List<PositionModel> CurrentLocationPositions { get; set; }

        /// <summary>
        /// Created on first access and then shared by every caller for the life of the process.
        /// </summary>
        public static CachedData Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CachedData();
                }
                return instance;
            }
        }

        public int GetCompanyLockoutPeriod()
        {
            return companyConfigModel.AvailCutoffDays;
        }

        public TimesheetEntry CachedTimesheetEntry;
        public void SetCachedTimesheetEntry(TimesheetEntry timesheetEntry)
        {
            CachedTimesheetEntry = timesheetEntry;
        }

        public TimesheetEntry GetCachedTimesheetEntry()
        {
            return CachedTimesheetEntry;
        }

        /// <summary>
        /// Writes into whatever entry is currently cached, so it changes an entry earlier passed to
        /// SetCachedTimesheetEntry rather than a copy.
        /// </summary>
        public void SetCachedActualBreakMinutes(int cachedActualBreakMinutes)
        {
            GetCachedTimesheetEntry().BreakMinutes = cachedActualBreakMinutes;
        }

        /// <summary>
        /// Clears the in-memory employee fields and invalidates most cache keys. Loaded config,
        /// claims and type lists stay in their fields until the matching Set... method runs again.
        /// </summary>
        public void Reset()
        {
            ActiveEmployees = null;
            CurrentLocationPositions = null;
            CurrentEmployee = null;

            var invalidationQueue = new List<string>
            {
                PublishedKey,
                TimesheetStaffKey,
                TimesheetEntryKey,
                MyLocationsKey,
                ComplianceRenewalTypesKey,
                InitialRequestCountKey,
                ManagerListKey,
                LeaveTypesKey,
                TimesheetEntryTypeKey,
                EmployeeClaimKey,
                CompanyConfigKey
            };

            BlobCache.LocalMachine.Invalidate(invalidationQueue);
        }


        /// <summary>
        /// Stores the three entries with a one-hour absolute expiry. The third entry is the
        /// in-memory CachedTimesheetEntry, not a parameter.
        /// </summary>
        public void SetTimesheets(TimesheetEntry published, TimesheetEntry staff)
        {
            BlobCache.LocalMachine.InsertObject(PublishedKey, published, DateTimeOffset.Now.AddHours(1));
            BlobCache.LocalMachine.InsertObject(TimesheetStaffKey, staff, DateTimeOffset.Now.AddHours(1));
            BlobCache.LocalMachine.InsertObject(TimesheetEntryKey, CachedTimesheetEntry, DateTimeOffset.Now.AddHours(1));
        }

        public Dictionary<string, TimesheetEntry> Timesheets;
        /// <summary>
        /// The three reads finish before any Add, so a missing or expired key throws
        /// KeyNotFoundException and leaves Timesheets as a new empty dictionary. Results are keyed
        /// by the same constants used in SetTimesheets.
        /// </summary>
        public async Task<Dictionary<string, TimesheetEntry>> GetTimesheets()
        {
            Timesheets = new Dictionary<string, TimesheetEntry>();
            var timesheet1 = await BlobCache.LocalMachine.GetObject<TimesheetEntry>(PublishedKey);
            var timesheet2 = await BlobCache.LocalMachine.GetObject<TimesheetEntry>(TimesheetStaffKey);
            var timesheet3 = await BlobCache.LocalMachine.GetObject<TimesheetEntry>(TimesheetEntryKey);
            Timesheets.Add(PublishedKey, timesheet1);
            Timesheets.Add(TimesheetStaffKey, timesheet2);
            Timesheets.Add(TimesheetEntryKey, timesheet3);
            return Timesheets;
        }

        public bool IsAvailabilityEnabled()
        {
            return companyConfigModel.EmployeeAvailEnabled;
        }

        public bool IsAvailabilityLeaveEnabled()
        {
            return companyConfigModel.EmployeeAvailLeaveEnabled;
        }

        /// <summary>
        /// Maps the stored number to a day, with 0 for Sunday through 6 for Saturday. For example,
        /// 1 gives Monday, and any value outside 0 to 6 falls back to Sunday.
        /// </summary>
        public DayOfWeek GetWeekStartDay()
        {
            switch (UserDefaultsManager.CompanyStartOfWeek)
            {
                case 0:
                    return DayOfWeek.Sunday;
                case 1:
                    return DayOfWeek.Monday;
                case 2:
                    return DayOfWeek.Tuesday;
                case 3:
                    return DayOfWeek.Wednesday;
                case 4:
                    return DayOfWeek.Thursday;
                case 5:
                    return DayOfWeek.Friday;
                case 6:
                    return DayOfWeek.Saturday;
                default:
                    return DayOfWeek.Sunday;
            }
        }

        public bool IsTimeclockEnabled()
        {
            return companyConfigModel.TimeclockEnabled;
        }

        public bool isMobileTimeClockEnabled()
        {
            return companyConfigModel.MobileTimeclockEnabled;
        }

        public double MobileTimeclockMaxDistance()
        {
            return companyConfigModel.MobileTimeclockMaxDistance;
        }

        /// <summary>
        /// If the key is missing or the read fails, the catch swallows the error and
        /// companyConfigModel keeps its previous value. On success the listed flags are copied into
        /// UserDefaultsManager so other code can read them without this instance.
        /// </summary>
        public async Task SetCompanyConfig()
        {
            try
            {
                companyConfigModel = await BlobCache.LocalMachine.GetObject<CompanyConfigModel>(CompanyConfigKey);
                if (companyConfigModel != null)
                {
                    UserDefaultsManager.CompanyStartOfWeek = companyConfigModel.WeekStartDay;
                    UserDefaultsManager.IsCompanyChatEnabled = companyConfigModel.ChatEnabled;
                    UserDefaultsManager.IsLeaveEnabled = companyConfigModel.LeaveEnabled;
                    UserDefaultsManager.IsAvailabilityApprovalRequired = companyConfigModel.AvailabilityApprovalRequired;
                    UserDefaultsManager.IsShiftConfirmationEnabled = companyConfigModel.RequireShiftConfirmation;
                    UserDefaultsManager.IsShiftRejectionAllowed = companyConfigModel.AllowShiftRejection;
                }
            }
            catch
            {
            }
        }

        public async Task SetEmployeeClaims()
        {
            try
            {
                // The claim is stored in _employeeClaim before the check below. The three
                // permission flags are copied only when a company config has already been loaded.
                _employeeClaim = await BlobCache.LocalMachine.GetObject<EmployeeClaim>(EmployeeClaimKey);
                if (companyConfigModel != null)
                {
                    UserDefaultsManager.EmployeeConfiguration.AllowAccessPatrolSites = _employeeClaim.AllowAccessPatrolSites;
                    UserDefaultsManager.CanViewTimeSheet = _employeeClaim.CanViewTimeSheets;
                    UserDefaultsManager.EmployeeConfiguration.CanClockInOrOutStaff = _employeeClaim.CanClockInOrOutStaff;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// This and the next two loaders replace their list only when a non-null list is read. Any
        /// failure, including a missing key, keeps the list already held.
        /// </summary>
        public async Task SetTimesheetEntryTypes()
        {
            try
            {
                var timesheetEntryTypes = await BlobCache.LocalMachine.GetObject<List<TimesheetEntryType>>(TimesheetEntryTypeKey);

                if (timesheetEntryTypes != null)
                {
                    _timesheetEntryTypes = timesheetEntryTypes;
                }
            }
            catch
            {
            }
        }

        public async Task SetLeaveTypes()
        {
            try
            {
                var leaveTypes = await BlobCache.LocalMachine.GetObject<List<TimesheetEntryType>>(LeaveTypesKey);
                if (leaveTypes != null)
                {
                    _leaveTypes = leaveTypes;
                }
            }
            catch
            {
            }
        }

        public async Task SetManagerList()
        {
            try
            {
                var managerList = await BlobCache.LocalMachine.GetObject<List<EmployeeDto>>(ManagerListKey);
                if (managerList != null)
                {
                    _managerList = managerList;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the stored locations synchronously, then reduces them to one location per name.
        /// For example, two entries named "Depot" become the first one. AllAssigned and All are
        /// treated alike, and UnAssigned first keeps only locations where the current user is not
        /// assigned. Filter values not listed return the stored list unchanged.
        /// </summary>
        public List<AssignedLocationModel> GetLocalLocations(LocationsFilterType locationFilterType)
        {
            List<AssignedLocationModel> listAssignedLocations = new List<AssignedLocationModel>();

            listAssignedLocations = GetBlobCacheLocalLocations();

            // GetBlobCacheLocalLocations turns a read failure into an empty list, so this only
            // triggers when the cache holds a null value.
            if (listAssignedLocations == null) return listAssignedLocations;

            switch (locationFilterType)
            {
                case LocationsFilterType.AllAssigned:
                case LocationsFilterType.All:
                    listAssignedLocations = listAssignedLocations
                                            .GroupBy(l => l.Name)
                                            .Select(grp => grp.First()).ToList();
                    break;
                case LocationsFilterType.UnAssigned:
                    listAssignedLocations = listAssignedLocations
                                            .Where(l => l.IsCurrentUserAssigned == false)
                .GroupBy(l => l.Name)
                                           .Select(grp => grp.First()).ToList();
                    break;
            }

            return listAssignedLocations;
        }

        private List<AssignedLocationModel> GetBlobCacheLocalLocations()
        {
            List<AssignedLocationModel> listAssignedLocations = new List<AssignedLocationModel>();
            try
            {
                // Blocks the caller until the cache read completes. A missing key throws and is
                // handled by the catch below.
                listAssignedLocations = BlobCache.LocalMachine.GetObject<List<AssignedLocationModel>>(MyLocationsKey)
                                            .FirstOrDefaultAsync().Wait();
            }
            catch
            {
                listAssignedLocations = new List<AssignedLocationModel>();
                return listAssignedLocations;
            }
            return listAssignedLocations;
        }

        /// <summary>
        /// GetOrFetchObject returns the cached list if it is present and unexpired; otherwise it
        /// calls LocationsService and caches the result for one hour. Any exception is swallowed,
        /// and whatever the list held at that point is returned, so an early failure gives an empty
        /// list.
        /// </summary>
        public async Task<List<AssignedLocationModel>> GetLocations(LocationsFilterType locationFilterType)
        {
            List<AssignedLocationModel> listAssignedLocations = new List<AssignedLocationModel>();

            try
            {
                var locationsClient = DependencyService.Get<LocationsService>();
                listAssignedLocations = await BlobCache.LocalMachine.GetOrFetchObject(MyLocationsKey,
                                                                        async () => await locationsClient.GetAllLocations(),
                                                                        DateTimeOffset.Now.AddHours(1));

                if (listAssignedLocations != null)
                {
                    // Sorting by name before grouping means the grouping below keeps the first
                    // location of each name in this sorted order.
                    listAssignedLocations = listAssignedLocations.OrderBy(l => l.Name).ToList();
                }

                // Writes the sorted list back with a fresh one-hour expiry, so the copy read later
                // by GetLocalLocations is the sorted one.
                await BlobCache.LocalMachine.InsertObject(MyLocationsKey, listAssignedLocations, DateTimeOffset.Now.AddHours(1));

                // When the user has exactly one location, its positions are loaded straight away
                // through IBackgroundTasks.
                if (listAssignedLocations != null && listAssignedLocations.Count == 1)
                {
                    await DependencyService.Get<IBackgroundTasks>().RetrievePositionsByLocationId(listAssignedLocations[0].LocationId);
                }

                switch (locationFilterType)
                {
                    case LocationsFilterType.AllAssigned:
                    case LocationsFilterType.All:
                        listAssignedLocations = listAssignedLocations.GroupBy(l => l.Name)
                                    .Select(grp => grp.First()).ToList();
                        break;
                    case LocationsFilterType.UnAssigned:
                        listAssignedLocations = listAssignedLocations
                                                .Where(l => l.IsCurrentUserAssigned == false)
                                                .GroupBy(l => l.Name)
                                                .Select(grp => grp.First()).ToList();
                        break;
                }
            }
            catch (Exception ex)
            {
            }

            return listAssignedLocations;
        }

        /// <summary>
        /// A missing key is caught and the empty list is returned. DefaultIfEmpty and
        /// FirstOrDefaultAsync turn a cache read that yields no value into null, and a stored null
        /// is also returned as null.
        /// </summary>
        public async Task<List<ComplianceRenewalType>> GetComplianceRenewalTypes()
        {
            var complianceRenewalTypes = new List<ComplianceRenewalType>();
            try
            {
                complianceRenewalTypes = await BlobCache.LocalMachine.GetObject<List<ComplianceRenewalType>>(ComplianceRenewalTypesKey)
                                        .DefaultIfEmpty().FirstOrDefaultAsync();
            }
            catch (KeyNotFoundException)
            {
            }

            return complianceRenewalTypes;
        }

        /// <summary>
        /// Stored without expiry, so the types stay until Reset invalidates the key or they are
        /// written again.
        /// </summary>
        public async Task SetComplianceRenewalTypes(List<ComplianceRenewalType> complianceRenewalTypes)
        {
            await BlobCache.LocalMachine.InsertObject(ComplianceRenewalTypesKey, complianceRenewalTypes);
        }

        /// <summary>
        /// Never returns null. A missing key or a stored null both give a new EmployeeRequest, and
        /// the count setters below rely on this to build on an existing record. Errors other than
        /// KeyNotFoundException still reach the caller.
        /// </summary>
        public async Task<EmployeeRequest> GetInitialRequestCount()
        {
            var employeeRequest = new EmployeeRequest();
            try
            {
                var objEmployeeRequest = await BlobCache.LocalMachine.GetObject<EmployeeRequest>(InitialRequestCountKey)
                                        .DefaultIfEmpty().FirstOrDefaultAsync();

                employeeRequest = objEmployeeRequest ?? new EmployeeRequest();
            }
            catch (KeyNotFoundException)
            {
            }

            return employeeRequest;
        }

        /// <summary>
        /// The match is exact and case-sensitive on "Customer", "Company", "Site" or "Required";
        /// any other type gives 0.
        /// </summary>
        public async Task<int> GetInitialRequestCountByType(string type)
        {
            try
            {
                var objEmployeeRequest = await GetInitialRequestCount();

                switch (type)
                {
                    case "Customer":
                        return objEmployeeRequest.PolicyDocumentCount.CustomerDocumentCount;
                    case "Company":
                        return objEmployeeRequest.PolicyDocumentCount.CompanyDocumentCount;
                    case "Site":
                        return objEmployeeRequest.PolicyDocumentCount.SiteDocumentCount;
                    case "Required":
                        return objEmployeeRequest.PolicyDocumentCount.ConfirmedShiftRequiredCount;
                    default:
                        return 0;
                }
            }
            catch (KeyNotFoundException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Replaces the whole stored record, then notifies badge listeners with it.
        /// </summary>
        public async Task SetInitialRequestCount(EmployeeRequest employeeRequest)
        {
            await BlobCache.LocalMachine.InsertObject(InitialRequestCountKey, employeeRequest);

            CacheBadgeCountEventHandler?.Invoke(null, employeeRequest);
        }

        /// <summary>
        /// Reads the record, changes one count and writes the whole record back. For example,
        /// ("Site", 4) sets SiteDocumentCount to 4 and leaves the other counts as stored. An
        /// unknown type changes no count, but the record is still rewritten and the event still
        /// fires.
        /// </summary>
        public async Task SetPolicyDocumentRequestCount(string policyDocumentType, int count)
        {
            var objEmployeeRequest = await GetInitialRequestCount();
            // The stored record has no document counts when the initial request came back empty.
            objEmployeeRequest.PolicyDocumentCount = objEmployeeRequest.PolicyDocumentCount ?? new PolicyDocumentCount();

            switch (policyDocumentType)
            {
                case "Customer":
                    objEmployeeRequest.PolicyDocumentCount.CustomerDocumentCount = count;
                    break;
                case "Company":
                    objEmployeeRequest.PolicyDocumentCount.CompanyDocumentCount = count;
                    break;
                case "Site":
                    objEmployeeRequest.PolicyDocumentCount.SiteDocumentCount = count;
                    break;
                case "Required":
                    objEmployeeRequest.PolicyDocumentCount.ConfirmedShiftRequiredCount = count;
                    break;
                default:
                    break;
            }

            await BlobCache.LocalMachine.InsertObject(InitialRequestCountKey, objEmployeeRequest);

            CacheBadgeCountEventHandler?.Invoke(null, objEmployeeRequest);
        }

        /// <summary>
        /// Only RequiredComplianceCount changes; the document counts in the stored record are kept.
        /// </summary>
        public async Task SetComplianceRenewaRequestCount(int complianceRenewalCount)
        {
            var employeeRequest = await GetInitialRequestCount();
            employeeRequest.RequiredComplianceCount = complianceRenewalCount;
            await BlobCache.LocalMachine.InsertObject(InitialRequestCountKey, employeeRequest);

            CacheBadgeCountEventHandler?.Invoke(null, employeeRequest);
        }

        /// <summary>
        /// Lowers the matching count by one but never below zero. For example, a SiteDocumentCount
        /// of 3 becomes 2, and 0 stays 0. An unmatched type leaves every count as it was before the
        /// record is written back.
        /// </summary>
        public async Task SetPolicyDocumentRequestCountMinusOne(string documentType)
        {
            var employeeRequest = await GetInitialRequestCount();

            if (documentType.Equals("Company"))
                employeeRequest.PolicyDocumentCount.CompanyDocumentCount =
                    employeeRequest.PolicyDocumentCount.CompanyDocumentCount != 0 ?
                    employeeRequest.PolicyDocumentCount.CompanyDocumentCount - 1 : 0;
            else if (documentType.Equals("Site"))
                employeeRequest.PolicyDocumentCount.SiteDocumentCount =
                    employeeRequest.PolicyDocumentCount.SiteDocumentCount != 0 ?
                    employeeRequest.PolicyDocumentCount.SiteDocumentCount - 1 : 0;
            else if (documentType.Equals("Customer"))
                employeeRequest.PolicyDocumentCount.CustomerDocumentCount =
                    employeeRequest.PolicyDocumentCount.CustomerDocumentCount != 0 ?
                    employeeRequest.PolicyDocumentCount.CustomerDocumentCount - 1 : 0;
            else if (documentType.Equals("Required"))
                employeeRequest.PolicyDocumentCount.ConfirmedShiftRequiredCount =
                    employeeRequest.PolicyDocumentCount.ConfirmedShiftRequiredCount != 0 ?
                    employeeRequest.PolicyDocumentCount.ConfirmedShiftRequiredCount - 1 : 0;

            await BlobCache.LocalMachine.InsertObject(InitialRequestCountKey, employeeRequest);

            CacheBadgeCountEventHandler?.Invoke(null, employeeRequest);
        }

        /// <summary>
        /// Replaces the whole PolicyDocumentCount object and keeps the rest of the stored record,
        /// such as RequiredComplianceCount.
        /// </summary>
        public async Task SetPolicyDocumentRequestCount(PolicyDocumentCount policyDocumentUnacknowledgeCount)
        {
            var employeeRequest = await GetInitialRequestCount();
            employeeRequest.PolicyDocumentCount = policyDocumentUnacknowledgeCount;

            await BlobCache.LocalMachine.InsertObject(InitialRequestCountKey, employeeRequest);

            CacheBadgeCountEventHandler?.Invoke(null, employeeRequest);
        }
    }
}
