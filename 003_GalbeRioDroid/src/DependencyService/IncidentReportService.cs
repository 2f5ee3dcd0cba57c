/*
 * Forwards each incident-report call unchanged to a static method on MainActivity. It passes along
 * the notification ID and any extra argument, such as the customer flag or compliance title.
 */
using GalbeRio.Interfaces;

namespace GalbeRio.Droid.DependencyService
{
	public class IncidentReportService : IIncidentReportService
	{
		public void SaveIncidentReport(int notificationID)
		{
			MainActivity.ProvideAddIncidentReportService(notificationID);
		}

		public void UpdateIncidentReport(int notificationID, bool isCustomer)
		{
			MainActivity.ProvideUpdateIncidentReport(notificationID, isCustomer);
		}

		public void UpdateNotificationToFailed(int notificationID, string complianceTitle)
		{
			MainActivity.UpdateNotificationToFailed(notificationID, complianceTitle);
		}
	}
}
