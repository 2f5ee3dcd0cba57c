/*
 * One employee's security license: the number, sector, state and dates, plus status text, due-date
 * text and flags for critical, invalid, expired or hidden-from-dashboard licenses.
 */
using System;
using GalbeRio.Client.Helpers;

namespace GalbeRio.Common.Models
{
    public class EmployeeSecurityLicense
    {
        public EmployeeModel Employee { get; set; }
        public int? SecurityLicenseId { get; set; }
        public string LicenseNumber { get; set; }
        public string LicenseSector { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public bool IsHiddenInDashboard { get; set; }
        public bool InvalidLicense { get; set; }
        public string State { get; set; }
        public string CurrentStatus { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Unlike the nullable dates, this is a plain int, so it reads 0 when never set.
        /// </summary>
        public int ReminderDays { get; set; }
        public bool IsCritical { get; set; }
        public string Status { get; set; }
        public string DueDateInfo { get; set; }
        public bool IsDocumentExpired { get; set; }
    }
}
