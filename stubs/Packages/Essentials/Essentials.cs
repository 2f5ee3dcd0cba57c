// Stand-in for the Xamarin.Essentials device APIs that the app calls (the served package's
// netstandard build throws NotImplementedInReferenceAssemblyException for them). The device's
// state (network, position, picked file, app version) is held in settable properties that the
// phone stand-in fills from its settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public static class AppInfo
    {
        public static string VersionString { get; set; } = "1.0.0";
        public static string BuildString { get; set; } = "1";
        public static Version Version => Version.Parse(VersionString);
    }

    public enum DeviceType { Unknown, Physical, Virtual }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string _name;
        DevicePlatform(string name) { _name = name; }
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public bool Equals(DevicePlatform other) => _name == other._name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public override string ToString() => _name;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        public static string Model { get; set; } = "Phone stand-in";
        public static string Manufacturer { get; set; } = "Stand-in";
        public static string Name { get; set; } = "stand-in";
        public static string VersionString { get; set; } = "10";
        public static DevicePlatform Platform { get; set; } = DevicePlatform.Android;
        public static DeviceType DeviceType { get; set; } = DeviceType.Virtual;
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(1080, 1920, 2.625);
    }

    public static class MainThread
    {
        /// <summary>
        /// Xamarin.Essentials runs the action at once when it is called on the main thread; this
        /// stub always passes it on to Xamarin.Forms.Device.BeginInvokeOnMainThread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
        }
    }

    /// <summary>Every address the app asks the phone to open, in order.</summary>
    public static class Launcher
    {
        public static List<Uri> Opened { get; } = new List<Uri>();

        /// <summary>
        /// Opens nothing and completes at once; Xamarin.Essentials hands the address to the phone
        /// to open in a browser or app.
        /// </summary>
        public static Task OpenAsync(Uri uri)
        {
            Opened.Add(uri);
            return Task.CompletedTask;
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Accuracy { get; set; }
        public DateTimeOffset Timestamp { get; set; }
        public bool IsFromMockProvider { get; set; }
    }

    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout = default)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    /// <summary>The phone's position: null means no fix, as when the GPS is off.</summary>
    public static class Geolocation
    {
        public static Location Current { get; set; }

        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Current);

        /// <summary>
        /// The request's accuracy and timeout and the cancellation token are ignored, and Current
        /// comes back at once, unlike Xamarin.Essentials, which asks the device for a fresh fix.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(Current);
        }
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static class Permissions
    {
        public abstract class BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        /// <summary>What the phone answers for every permission.</summary>
        public static PermissionStatus Status { get; set; } = PermissionStatus.Granted;

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(Status);
        }

        /// <summary>
        /// Shows no prompt and leaves Status as it is; Xamarin.Essentials asks the user when the
        /// permission has not been decided yet.
        /// </summary>
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(Status);
        }
    }

    public class FileBase
    {
        public FileBase(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }
        public string FileName { get; set; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath)
        {
        }
    }

    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath) : base(fullPath)
        {
        }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    /// <summary>Every share sheet the app opens, in order.</summary>
    public static class Share
    {
        public static List<ShareFileRequest> Requests { get; } = new List<ShareFileRequest>();

        public static Task RequestAsync(ShareFileRequest request)
        {
            Requests.Add(request);
            return Task.CompletedTask;
        }
    }

    public class WebAuthenticatorOptions
    {
        public Uri Url { get; set; }
        public Uri CallbackUrl { get; set; }
        public bool PrefersEphemeralWebBrowserSession { get; set; }
    }

    public class WebAuthenticatorResult
    {
        public WebAuthenticatorResult(IDictionary<string, string> properties)
        {
            foreach (var property in properties)
            {
                Properties[property.Key] = property.Value;
            }
        }

        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        public string AccessToken => Properties.TryGetValue("access_token", out var value) ? value : null;
    }

    /// <summary>
    /// The browser sign-in: every request is kept, and the answer is the callback's properties the
    /// phone stand-in sets; null means the user closed the browser, which cancels the sign-in.
    /// </summary>
    public static class WebAuthenticator
    {
        public static List<WebAuthenticatorOptions> Requests { get; } = new List<WebAuthenticatorOptions>();

        public static IDictionary<string, string> CallbackProperties { get; set; }

        public static Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions options)
        {
            Requests.Add(options);
            if (CallbackProperties == null)
            {
                return Task.FromException<WebAuthenticatorResult>(new TaskCanceledException());
            }
            return Task.FromResult(new WebAuthenticatorResult(CallbackProperties));
        }
    }

    public class FilePickerFileType
    {
        public static FilePickerFileType Pdf { get; } = new FilePickerFileType();
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }
        public FilePickerFileType FileTypes { get; set; }
    }

    /// <summary>The file the user picks: a path the phone stand-in sets, or null for cancel.</summary>
    public static class FilePicker
    {
        public static string PickedFilePath { get; set; }

        /// <summary>
        /// The options are ignored, so any set path comes back whatever its type, while the
        /// Xamarin.Essentials picker shows only files of the requested types.
        /// </summary>
        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            return Task.FromResult(PickedFilePath == null ? null : new FileResult(PickedFilePath));
        }
    }
}
