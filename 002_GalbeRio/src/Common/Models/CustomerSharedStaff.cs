/*
 * Links one employee to one customer, with flags for blacklisting and for sharing.
 */
namespace GalbeRio.Common.Models
{
    public class CustomerSharedStaff
    {
        public int CustomerID { get; set; }
        public int EmployeeID { get; set; }
        public bool IsBlacklisted { get; set; }
        public bool IsShared { get; set; }
    }
}
