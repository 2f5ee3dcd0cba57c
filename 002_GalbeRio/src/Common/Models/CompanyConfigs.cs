using System;
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    /// <summary>
    /// Wrapper for the company settings list as returned by the server.
    /// </summary>
    public class CompanyConfigs
    {
        public IEnumerable<CompanyConfig> Data { get; set; }
    }

    /// <summary>
    /// One raw setting as a name and string pair; typed values are read from it by name.
    /// </summary>
    public class CompanyConfig
    {
        /// <summary>
        /// The setting name that will correspond on <see cref="GalbeRio.Common.Constants" /> field name
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// All value returned here is generic <see cref="string" />, will be converted based on <see cref="CompanyConfigModel" />
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Exact, case-sensitive match: "True", "1" or null all give false.
        /// </summary>
        public bool ToBooleanValue()
        {
            return Value == "true";
        }
    }

    /// <summary>
    /// For now, created all possible configurations na pwede ma add, no need to add all
    /// The purpose here is provides the corresponding data type for all company configuration
    /// Basically, the <see cref="CompanyConfig.Type" /> value/name must be present on <see cref="GalbeRio.Common.Constants" /> field names
    /// On <see cref="CompanyConfigModel" /> we created a field based on the <see cref="GalbeRio.Common.Constants" /> field names
    /// because for us to map the value of <see cref="CompanyConfig.Value"/> of all expected configuration based on <see cref="CompanyConfig.Type"/>
    /// </summary>
    public class CompanyConfigModel
    {
        public string CompanyName { get; set; }
        public int WeekStartDay { get; set; }
        public bool EmployeeAvailEnabled { get; set; }
        public bool EmployeeAvailLeaveEnabled { get; set; }
        /// <summary>
        /// Number of days before a date after which availability can no longer be changed, unless
        /// DisableCutOffDays is set.
        /// </summary>
        public int AvailCutoffDays { get; set; }
        public bool TimeclockEnabled { get; set; }
        public bool TimeclockSignatureEnabled { get; set; }
        public bool MobileTimeclockEnabled { get; set; }
        /// <summary>
        /// Largest distance from the location allowed for a mobile clock-in; units are not set
        /// here.
        /// </summary>
        public int MobileTimeclockMaxDistance { get; set; }
        public bool EmployeeTimesheetEnabled { get; set; }
        public string Timeformat { get; set; }
        /// <summary>
        /// Fixed at true regardless of Timeformat, so 12-hour display never follows from this flag.
        /// </summary>
        public bool Is24HrFormat => true; // this will always TRUE
        public bool BudgetingEnabled { get; set; }
        public bool NotesEnabled { get; set; }
        public bool ChatEnabled { get; set; }
        public bool LeaveEnabled { get; set; }
        public bool AvailabilityApprovalRequired { get; set; }
        public bool RequireShiftConfirmation { get; set; }
        public bool AllowShiftRejection { get; set; }
        public bool EnableTimeclockShiftBreaks { get; set; }
        public bool SchedBlackoutShift { get; set; }
        public bool ShowPositionNoteToStaff { get; set; }
        public bool OfferingOfShiftsEnabled { get; set; }
        /// <summary>
        /// How long an offered shift stays open; units are not set here.
        /// </summary>
        public int OfferedShiftsExpiration { get; set; }
        public bool EnableBroadcastMessage { get; set; }
        public bool DisableCutOffDays { get; set; }
        public bool DisplayNoteInShift { get; set; }
        public bool StaffTimeSheetValidationEnabled { get; set; }
        public bool EnableCustomId { get; set; }
        // this value comes from "customIds"
        public List<CompanyConfigMultiValue> CustomIds { get; set; }
        public bool ShowSubcontractorToStaff { get; set; }
        public bool EnableIncidentReport { get; set; }
        public bool StaffUploadProfilePhotoEnabled { get; set; }
        public bool UnScheduleShiftEnabled { get; set; }
        public bool MobilePhotoCaptureEnabled { get; set; }
        public bool TabletPhotoCaptureEnabled { get; set; }
        public bool ClockInQuestionsEnabled { get; set; }
        public bool ShowPayslipAdviceToStaff { get; set; }
        public bool MobileQRCodeEnabled { get; set; }
        public bool EmployeeLeaveAvailPrevWeeksEnabled { get; set; }
        public bool WelfareCheckEnabled { get; set; }
        public bool SkillMatchingEnabled { get; set; }
        public bool IncidentReportRequiredClockInEnabled { get; set; }
        public bool ShowSubcontractorLicenceOnMobile { get; set; }
        public bool ManagerClockInEnabled { get; set; }
        public bool EnableApprovedTimesheetStaffView { get; set; }
        public bool EnableSubmitEmployeeTimesheetEntry { get; set; }
        public bool EnablePolicyDocuments { get; set; }
        public bool EnableDisclaimerOnMobileTimeClock { get; set; }
        public bool MobileNFCEnabled { get; set; }
        public bool MobilePatrolClockInEnabled { get; set; }
        public bool EnablePatrolFeature { get; set; }
        public bool ElectronicSignOnRegisterEnabled { get; set; }
        public bool AllowSitePositions { get; set; }
        public bool DigitalOccurrenceLogEnabled { get; set; }
        public bool EnableCustomerSignOnClockOff { get; set; }
        public bool CriticalComplianceMatchingEnabled { get; set; }
        public bool ProvideAutoGeneratedInvoiceToSelfEmployedStaff { get; set; }
    }
}
