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

namespace GalbeRio.Stubs.Phone
{
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using GalbeRio.Common.Models;
    using GalbeRio.Common.Models.MediaPicker;
    using GalbeRio.Common.Models.Permission;
    using GalbeRio.Interfaces;
    using Xamarin.Forms;

    /// <summary>Toasts: recorded, newest last.</summary>
    public class PhoneToast : IMessage
    {
        public static List<string> Shown { get; } = new List<string>();

        public void LongAlert(string message) => Show(message);

        public void ShortAlert(string message) => Show(message);

        static void Show(string message)
        {
            Console.WriteLine($"[phone] toast {message}");
            lock (Shown)
            {
                Shown.Add(message);
            }
        }
    }

    /// <summary>The gallery and the camera, which the Android head's ImageProviderService reaches
    /// through the media picker: both hand over the picture file this setting names, or nothing
    /// when none is set (the user cancelled).</summary>
    public static class PhoneImagePicker
    {
        public static string PictureFile
        {
            get => global::MediaPicker.MediaPicker.PictureFile;
            set => global::MediaPicker.MediaPicker.PictureFile = value;
        }
    }

    /// <summary>Saves documents to a folder and records each one opened.</summary>
    public class PhonePdfSaveAndOpen : IPDFSaveAndOpen
    {
        public static string Folder { get; set; } = Path.Combine(Path.GetTempPath(), "galberio-phone", "documents");

        public static List<string> Opened { get; } = new List<string>();

        public event EventHandler SavingDocumentEventHandler;

        public void Initialize()
        {
            Directory.CreateDirectory(Folder);
        }

        public void SavingCallback(string filePath, FileManagementStatus fileManagementStatus, string data)
        {
            SavingDocumentEventHandler?.Invoke(filePath, EventArgs.Empty);
        }

        public async Task SaveAndView(string fileName, MemoryStream stream, PDFOpenContext context, string filePath = "", bool isViewOnly = false)
        {
            Initialize();
            var path = Path.Combine(Folder, fileName);
            using (var file = File.Create(path))
            {
                stream.Position = 0;
                await stream.CopyToAsync(file);
            }
            SavingCallback(path, FileManagementStatus.DoneSaving, null);
            Open(path);
        }

        public void Open(string filePath)
        {
            lock (Opened)
            {
                Opened.Add(filePath);
            }
        }

        public void SaveData(Stream data)
        {
            Initialize();
            using (var file = File.Create(Path.Combine(Folder, "data")))
            {
                data.CopyTo(file);
            }
        }

        public int HasInstalledPreviewers(string urlString) => 1;
    }

    /// <summary>The push token the phone registers with.</summary>
    public class PhonePushToken : IPushNotifcationTokenService
    {
        public Task<DeviceRegistrationModel> GetPushNotificationDetails()
        {
            return Task.FromResult(new DeviceRegistrationModel { Platform = "fcm", PnsHandle = "phone-push-token", Handle = "phone-push-token" });
        }
    }

    /// <summary>Runtime permissions: what the phone answers for each.</summary>
    public class PhonePermissions : IPermission
    {
        public static PermissionStatus Status { get; set; } = PermissionStatus.Granted;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(Status);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var answers = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                answers[permission] = Status;
            }
            return Task.FromResult(answers);
        }

        public void OpenAppSettings()
        {
        }
    }

    /// <summary>Pop-up dialogs: the view shown now, if any.</summary>
    public class PhonePopUp : GalbeRio.Common.Interfaces.ICustomPopUpService
    {
        public static ContentView Shown { get; private set; }

        public void ShowDialogView(ContentView contentView) => Shown = contentView;

        public void DismissDialogView() => Shown = null;
    }

    /// <summary>The native date picker: answers with the date the phone's setting holds, else
    /// the initial date.</summary>
    public class PhoneWidgetPicker : IWidgetPickerService
    {
        public static DateTime? PickedDate { get; set; }

        public void ShowDatePicker(EventHandler<DateTime> dateHandler, DateTime? initialDateTime = null)
        {
            dateHandler?.Invoke(this, PickedDate ?? initialDateTime ?? DateTime.Today);
        }
    }

    /// <summary>The on-screen keyboard, which never shows here.</summary>
    public class PhoneKeyboard : IKeyboardNotificationProvider
    {
        public event EventHandler KeyboardStateReceived;

        public void Initialize()
        {
        }
    }

    /// <summary>Local notifications: recorded as (title, message).</summary>
    public class PhoneNotifications : ILocalPushNotificationService
    {
        public static List<string> Shown { get; } = new List<string>();

        public void CreateNotification(string title, string message, int notificationId)
        {
            lock (Shown)
            {
                Shown.Add($"{title}: {message}");
            }
        }
    }
}
