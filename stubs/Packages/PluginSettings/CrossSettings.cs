// Stand-in for Plugin.Settings (not served here): the platform settings store, kept in memory for the process.
using System.Collections.Concurrent;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Keeps settings in a per-process dictionary and ignores fileName, unlike Plugin.Settings,
    /// which persists them in platform preferences.
    /// </summary>
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue, string fileName = null);
        bool AddOrUpdateValue<T>(string key, T value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    using Plugin.Settings.Abstractions;

    public static class CrossSettings
    {
        public static ISettings Current { get; } = new MemorySettings();

        class MemorySettings : ISettings
        {
            readonly ConcurrentDictionary<string, object> _values = new ConcurrentDictionary<string, object>();

            public T GetValueOrDefault<T>(string key, T defaultValue, string fileName = null)
            {
                return _values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
            }

            public bool AddOrUpdateValue<T>(string key, T value, string fileName = null)
            {
                _values[key] = value;
                return true;
            }
        }
    }
}
