/*
 * Builds a broadcast message request from the caller's title, body, recipient ids and delivery
 * flags, and stamps it with the sender id read from UserDefaultsManager.CurrentUserEmployeeId.
 */
using GalbeRio.Helpers;
using GalbeRio.Common.Models.BroadcastMessage;
using System.Collections.Generic;

namespace GalbeRio.Client.Adapters
{
    public static class BroadcastMessageAdapter
    {
        /// <summary>
        /// The sender is not a parameter, so the current user's employee id must be set before this
        /// is called. StaffList holds the same list reference as employeeIds.
        /// </summary>
        public static BroadcastMessageRequest MapToBroadcastMessageRequest(string title, string body, List<int> employeeIds, bool hasSms, bool hasEmail, bool hasNotification, bool requiresConfirmation)
        {
            BroadcastMessageRequest request = new BroadcastMessageRequest()
            {
                EmployeeID = UserDefaultsManager.CurrentUserEmployeeId,
                Title = title,
                Body = body,
                SMS = hasSms,
                Email = hasEmail,
                Notification = hasNotification,
                RequireConfirmation = requiresConfirmation,
                StaffList = employeeIds
            };

            return request;
        }
    }
}
