/*
 * Pay period definition: a name, a length in days and whether the period is fixed.
 */
namespace GalbeRio.Common.Models
{
    public class PayPeriod
    {
        public int PayPeriodID { get; set; }
        public string Name { get; set; }
        public int NumberOfDays { get; set; }
        public bool IsFixed { get; set; }
    }
}
