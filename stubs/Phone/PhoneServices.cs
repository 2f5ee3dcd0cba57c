// Stand-ins for the services the Android head provides to the app: screen size and the device's
// identity, plain values from the phone's settings.
using System;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Interfaces;

namespace GalbeRio.Stubs.Phone
{
    /// <summary>The screen the app is laid out for (the Android head's DisplaySettings).</summary>
    public class PhoneDisplaySettings : IDisplaySettings
    {
        public int GetHeight() => 1920;

        public int GetWidth() => 1080;
    }

    /// <summary>The device's identity (the Android head's device controller).</summary>
    public class PhoneDeviceController : IDeviceController
    {
        public static string DeviceId { get; set; } = "phone-stand-in";

        public string NotificationHubPlatformName => "fcm";

        public bool IsAdHocBuild => false;

        public string GetDeviceId() => DeviceId;

        public string GetIdentifier() => DeviceId;

        public Version GetApplicationVersion(object context) => Version.Parse(Xamarin.Essentials.AppInfo.VersionString);

        public void RegisterForPushNotifications()
        {
        }
    }
}
