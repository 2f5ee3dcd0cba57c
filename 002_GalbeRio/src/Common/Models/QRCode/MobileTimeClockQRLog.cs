/*
 * Log of a QR time clock scan by an employee in a company: argument text, device and creation
 * times, and user coordinates with the time they were taken.
 */
using System;
namespace GalbeRio.Common.Models.QRCode
{
    public class MobileTimeClockQRLog
    {
        public int ID { get; set; }

        public int EmployeeID { get; set; }

        public int CompanyID { get; set; }

        public string Arguments { get; set; }

        public DateTime DeviceTime { get; set; }

        public DateTime DateCreated { get; set; }

        public string UserCoordinates { get; set; }
        
        public DateTime UserCoordinatesTimeStamp { get; set; }
    }
}
