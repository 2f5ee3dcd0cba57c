/*
 * Request for a self-employed employee's invoice details between a period start and end, within
 * one company and pay calendar.
 */
using System;

namespace GalbeRio.Common.Models.SelfEmployed
{
    public class SelfEmployedInvoiceDetailsByPeriodRequest
    {
        public int EmployeeId { get; set; }
        public int CompanyId { get; set; }
        public int PayCalendarId { get; set; }
        public DateTime PeriodStart { get; set; }
        public DateTime PeriodEnd { get; set; }
    }
}
