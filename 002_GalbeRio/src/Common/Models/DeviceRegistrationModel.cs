/*
 * A property bag for a device registration: authorization, handle and platform strings, tags,
 * person ids, device and app details, and the employee and company it belongs to.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
	public class DeviceRegistrationModel
	{
		public string Authorization { get; set; }
		public string Handle { get; set; }
		public string NotificationHubType { get; set; }
		public string Platform { get; set; }
		public string PnsHandle { get; set; }
		public string[] Tags { get; set; }
		public List<int> PersonIds { get; set; }
		public string DeviceId { get; set; }
		public string AppVersion { get; set; }
		public int EmployeeId { get; set; }
		public int CompanyId { get; set; }
	}
}
