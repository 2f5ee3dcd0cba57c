/*
 * Records a device an employee uses with the app: the device ID and name, app name, platform,
 * version, creation time and an optional last login time.
 */
using System;

namespace GalbeRio.Common.Models
{
    public class DeviceSession
    {
        public int Id { get; set; }
        public int EmployeeId { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string AppName { get; set; }
        public string Platform { get; set; }
        public string Version { get; set; }
        public DateTime? LastLoginDateTime { get; set; }
        public DateTime CreatedDateTime { get; set; }
    }
}
