/*
 * Carries the data for sending a broadcast: the sender's employee id, title and body, channel
 * flags, a confirmation flag and a list of staff ids.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models.BroadcastMessage
{
    public class BroadcastMessageRequest
    {
        public int EmployeeID { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public bool SMS { get; set; }
        public bool Email { get; set; }
        public bool Notification { get; set; }
        public bool RequireConfirmation { get; set; }
        public List<int> StaffList { get; set; }
    }
}
