/*
 * Overtime figures for one Id: shift cost, overtime hours and service rate cost.
 */
namespace GalbeRio.Common.Models
{
    public class OvertimeDetail
    {
        public int Id { get; set; }
        public decimal ShiftCost { get; set; }
        public decimal OvertimeHours { get; set; }
        public decimal ServiceRateCost { get; set; }
    }
}
