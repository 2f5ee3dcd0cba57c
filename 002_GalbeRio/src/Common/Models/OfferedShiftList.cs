/*
 * Holds offered shifts with a flag saying whether any exist.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
    public class OfferedShiftList
    {
        public bool HasOfferedShift { get; set; }
        public List<EmployeeShiftModel> OfferedShifts { get; set; }
    }
}
