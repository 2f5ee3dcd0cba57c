/*
 * Request that answers one or more shift-staff offers, by their IDs, for an employee, company and
 * published week with a single boolean Value.
 */
using System;
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class ResponseShiftOfferRequest
    {
        public int CompanyId { get; set; }
        public int EmployeeId { get; set; }
        public DateTime PublishedWeek { get; set; }
        public List<int> ScheduleShiftStaffOfferIds { get; set; }
        public bool Value { get; set; }
    }
}
