using GalbeRio.Common.Models.ComplianceForm;

namespace GalbeRio.Client.Helpers
{
    /// <summary>
    /// Holds the last clock-in state the server reported, for every reader in the app.
    /// </summary>
    public class TimeClockStatusManager
    {
        static readonly TimeClockStatusManager Instance = new TimeClockStatusManager();

        public static TimeClockStatusManager GetInstance()
        {
            return Instance;
        }

        public EmployeeClockIn EmployeeClockIn { get; set; }
    }
}
