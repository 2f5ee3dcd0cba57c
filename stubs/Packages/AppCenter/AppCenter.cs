// Stand-in for Microsoft.AppCenter, Microsoft.AppCenter.Analytics and Microsoft.AppCenter.Crashes
// (not served here): the calls the app makes, recorded to the console instead of the cloud.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string UserId { get; private set; }

        /// <summary>
        /// The app secret is ignored and no service is started here; the real AppCenter.Start
        /// configures the SDK with that secret and starts each given service.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Console.WriteLine($"[AppCenter] start ({string.Join(", ", services.Select(s => s.Name))})");
        }

        public static void SetUserId(string userId)
        {
            UserId = userId;
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Console.WriteLine($"[Analytics] {name} {Describe(properties)}");
        }

        internal static string Describe(IDictionary<string, string> properties)
        {
            return properties == null ? string.Empty : string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            var names = attachments == null ? string.Empty : string.Join(", ", attachments.Select(a => a.FileName));
            Console.WriteLine($"[Crashes] {exception?.GetType().Name}: {exception?.Message} {Microsoft.AppCenter.Analytics.Analytics.Describe(properties)} {names}");
        }
    }

    public class ErrorAttachmentLog
    {
        public string Text { get; private set; }
        public string FileName { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
        {
            return new ErrorAttachmentLog { Text = text, FileName = fileName };
        }
    }
}
