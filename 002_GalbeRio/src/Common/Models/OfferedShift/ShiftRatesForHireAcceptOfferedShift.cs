/*
 * Holds the pay rates and an optional pay group ID for an offered shift. The rate sequence starts
 * empty rather than null.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalbeRio.Common.Models.OfferedShift
{
    public class ShiftRatesForHireAcceptOfferedShift
    {
        public IEnumerable<ShiftPayRate> ShiftPayRates { get; set; } = Enumerable.Empty<ShiftPayRate>();
        public int? OfferedShiftPayGroupId { get; set; }
    }
}
