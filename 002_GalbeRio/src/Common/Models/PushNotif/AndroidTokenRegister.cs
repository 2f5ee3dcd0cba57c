/*
 * Registers a device token and tags for an employee in a company.
 */
namespace GalbeRio.Common.Models.PushNotif
{
    public class AndroidTokenRegister
    {
        public string DeviceToken { get; set; }

        public string[] Tags { get; set; }

        public int EmployeeId { get; set; }

        public int CompanyId { get; set; }

    }
}
