using System;

namespace GalbeRio.Common.Models
{
    /// <summary>
    /// A staff member a broadcast message can be sent to; entries with a CustomerID are customer
    /// accounts.
    /// </summary>
    public class BroadCastEmployeeModel
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int? CustomerID { get; set; }
    }
}
