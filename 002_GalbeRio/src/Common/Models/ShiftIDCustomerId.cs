/*
 * Pairs one shift ID with one customer ID.
 */
namespace GalbeRio.Common.Models
{
    public class ShiftIDCustomerId
    {
        public int ShiftID { get; set; }
        public int CustomerID { get; set; }
    }
}
