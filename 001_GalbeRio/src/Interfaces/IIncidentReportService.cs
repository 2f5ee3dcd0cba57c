namespace GalbeRio.Interfaces
{
    /// <summary>
    /// Incident report service.
    /// </summary>
    public interface IIncidentReportService
    {
        /// <summary>
        /// Save the specified incident report with notification id.
        /// </summary>
        /// <param name="notificationID">Notification of the incident save request.</param>
        void SaveIncidentReport(int notificationID);

        /// <summary>
        /// Updates the incident report with notification id.
        /// </summary>
        /// <param name="notificationID">Notification of the incident save request.</param>
        /// <param name="hasValue">If set to <c>true</c> the incident detail has value and turn on regular notification. Otherwise turn off the incident local notification.</param>
        void UpdateIncidentReport(int notificationID, bool hasValue);

        /// <summary>
        /// Updates the notification to failed.
        /// </summary>
        /// <param name="notificationID">Notification of the incident save request.</param>
        /// <param name="complianceTitle">Notification title.</param>
        void UpdateNotificationToFailed(int notificationID, string complianceTitle);
    }
}
