/*
 * Pairs an assigned location with a list of positions.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models.TimeClock
{
    public class MobileTimeClockLocation
    {
        public AssignedLocationModel Location { get; set; }
        public List<PositionModel> Positions { get; set; }
    }
}
