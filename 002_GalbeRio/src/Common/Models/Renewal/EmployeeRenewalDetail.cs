/*
 * Describes an employee's renewal item with its expiry, attachments and reminder days, and derives
 * whether it has expired and how its due date reads.
 */
using System;
using System.Collections.Generic;

namespace GalbeRio.Common.Models.Renewal
{
    public class EmployeeRenewalDetail
    {
        public int EmployeeRenewalId { get; set; }
        public string RenewalName { get; set; }
        public string ReferenceNumber { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public List<Attachment> Attachments { get; set; }
        public EmployeeModel Employee { get; set; }
        public bool IsCritical { get; set; }
        public int? ReminderDays { get; set; }

        public bool IsExpired
        {
            get
            {
                if(!ExpiryDate.HasValue) 
                    return false;
                
                var expiryDate = ExpiryDate.Value;
                // Shifts the stored expiry by the local offset from UTC, for example +10 hours.
                // The truncating cast then marks the item expired only after a full day has
                // passed: 0.5 days past gives 0, which is not expired.
                expiryDate=  expiryDate.AddHours(DateTime.Now.Subtract(DateTime.UtcNow).TotalHours);
                return  (int)expiryDate.Subtract(DateTime.Now).TotalDays < 0;
            }
        }

        public string DueDateStatus
        {
            get
            {
                if (!ExpiryDate.HasValue)
                    return string.Empty;

                // Compares against today's UTC date at midnight and rounds the day difference half
                // to even. An expiry 1.6 days ahead gives "2 days from now", and 0.4 days gives
                // "Today".
                var currentDate = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day);
                var expiryDate = Convert.ToInt32(ExpiryDate.Value.Subtract(currentDate).TotalDays);

                if (expiryDate > 0)
                    return $"{expiryDate} days from now";

                if (expiryDate < 0)
                    return "Past Due Date";

                return "Today";

            }
        }
    }
}
