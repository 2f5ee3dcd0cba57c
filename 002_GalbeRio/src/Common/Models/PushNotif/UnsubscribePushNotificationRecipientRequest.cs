/*
 * Lists person ids to unsubscribe for a PnsHandle, with employee and company ids.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalbeRio.Client;

namespace GalbeRio.Common.Models.PushNotif
{
    public class UnsubscribePushNotificationRecipientRequest
    {
        public List<int> PersonIds { get; set; }

        public string PnsHandle { get; set; }

        public int EmployeeId { get; set; }

        public int CompanyId { get; set; }
    }
}
