/*
 * Groups a location's availability entries with its shifts, and wraps a single location id for
 * requests.
 */
using System.Collections.Generic;

namespace  GalbeRio.Common.Models
{
    public class AvailabilitiesAndShiftsModel
    {
        public int LocationId { get; set; }
        public List<CalendarEventModel> Availabilities { get; set; }
        public List<EmployeeShiftModel> Shifts { get; set; }
    }

    public class LocationIdRequestModel
    {
        public int LocationId { get; set; }
    }
}
