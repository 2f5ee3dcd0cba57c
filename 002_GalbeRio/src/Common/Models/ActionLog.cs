/*
 * Plain data record for one logged action, tying an employee and company to the device ID, app
 * version, platform, a device-side timestamp and argument text.
 */
using System;

namespace GalbeRio.Common.Models
{
    public class ActionLog
    {
        public int Id { get; set; }
        public int EmployeeId { get; set; }
        public int CompanyId { get; set; }
        public string ActionType { get; set; }
        public string DeviceId { get; set; }
        public string AppVersion { get; set; }
        public string Platform { get; set; }
        public DateTime DeviceDateTime { get; set; }
        public string Arguments { get; set; }
    }
}
