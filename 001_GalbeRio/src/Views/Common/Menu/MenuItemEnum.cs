/*
 * Thirty-five menu entries with implicit values 0 to 34; MyRoster is 0 and the default.
 */
namespace GalbeRio.Views.Common.Menu
{
    /// <summary>
    /// Menu item enum.
    /// </summary>
    public enum MenuItemEnum
    {
        MyRoster,
        OfferedShifts,
        PatrolSites,
        TeamSchedule,
		SubmitAvailability,
		StaffTimeSheet,
        IncidentReport,
        TeamMessage,
		VenueSignOnSheets,
		MyProfile,
		Training,
        SwitchCompany,
		Schedule,
        /// <summary>
        /// ApproveTimeSheet (13) and ApproveTimeSheets (22) are separate members with different
        /// values.
        /// </summary>
        ApproveTimeSheet,
        StaffProfile,
        Reminders,
        Licenses,
        LiveOps,
		GuardRoster,
        SignOnRegister,
        IncidentRegister,
        IncidentCustomerAdd,
        ApproveTimeSheets,
        GuardCompliance,
        ProviderCompliance,
		AddNewUser,
        MyCustomerAccountProfile,
        Incident,
        WelfareCheck,
        FreshChat,
        OnBoarding,
        DocumentLibrary,
        /// <summary>
        /// NotAvailable is 32, not the last value; DigitalOccurenceLog and TeamChat follow it.
        /// </summary>
        NotAvailable,
        DigitalOccurenceLog,
        TeamChat
    }
}
