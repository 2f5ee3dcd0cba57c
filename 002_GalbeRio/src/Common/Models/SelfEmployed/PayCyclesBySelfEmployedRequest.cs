/*
 * Request for a self-employed employee's pay cycles under a pay calendar, with search and
 * direction options.
 */
using System;

namespace GalbeRio.Common.Models.SelfEmployed
{
    public class PayCyclesBySelfEmployedRequest
    {
        public int CompanyId { get; set; }
        public int PayCalendarId { get; set; }
        public DateTime SelfEmployedStartDate { get; set; }
        public DateTime CurrentDate { get; set; }
        public DateTime? ReferenceDateTime { get; set; }
        public int EmployeeId { get; set; }
        public string Direction { get; set; }
        public string SearchText { get; set; }
        /// <summary>
        /// Defaults to 10 when the caller does not set it.
        /// </summary>
        public int Limit { get; set; } = 10;
    }
}
