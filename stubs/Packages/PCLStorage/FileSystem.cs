// Stand-in for PCLStorage (not served here): the namespace only, which the app's broadcast-message pages import but never call into.
using System.IO;

namespace PCLStorage
{
    /// <summary>Where the app's local storage would live; nothing in the app reads it yet.</summary>
    public static class FileSystem
    {
        public static string LocalStoragePath { get; set; } = Path.Combine(Path.GetTempPath(), "galberio-phone", "local-storage");
    }
}
