/*
 * Declares device facts: identifiers, the application version, push registration, the notification
 * hub platform name, and whether the build is ad hoc.
 */
using System;

namespace GalbeRio.Common.Interfaces
{
    public interface IDeviceController
    {
        string GetDeviceId();
        Version GetApplicationVersion(object context);
        void RegisterForPushNotifications();

        string NotificationHubPlatformName { get; }
        bool IsAdHocBuild { get; }
        string GetIdentifier();
    }
}
