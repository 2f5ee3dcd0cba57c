/*
 * Company pay calendar with a name, start date, pay period and payroll ID. It also has an optional
 * default flag and nullable deletion fields that record whether, when and by whom it was deleted.
 */
using System;

namespace GalbeRio.Common.Models
{
    public class PayCalendar
    {
        public int PayCalendarId { get; set; }
        public string Name { get; set; }
        public DateTime StartDate { get; set; }
        public int CompanyId { get; set; }
        public bool? IsDeleted { get; set; }
        public DateTime? DeletedDateTime { get; set; }
        public int? DeletedBy { get; set; }
        public PayPeriod PayPeriod { get; set; }
        public bool? IsDefault { get; set; }
        public int PayrollId { get; set; }
    }
}
