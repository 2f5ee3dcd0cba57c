/*
 * Splits a location's timesheet entries into unapproved and approved lists.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class LocationTimesheets
    {
        public List<TimesheetEntry> Unapproved { get; set; }
        public List<TimesheetEntry> Approved { get; set; }
    }
}
