/*
 * Request bodies that send a time window on its own, for one location, or for one employee's
 * schedule view at a location, with IsAdmin sent along in that case.
 */
using System;

namespace GalbeRio.Common.Models
{
    public class PeriodRequestModel
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }

    public class RequestByLocationModel
    {
        public int LocationId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }

    public class ScheduleViewRequest
    {
        public int LocationId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int EmployeeId { get; set; }
        public bool IsAdmin { get; set; }
    }
}
