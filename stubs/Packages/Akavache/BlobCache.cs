// Stand-in for Akavache (not served here): the app's key-value cache, kept in memory as JSON so every read returns a copy.
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text;
using System.Threading.Tasks;
using Akavache.Sqlite3;
using Newtonsoft.Json;

namespace Akavache
{
    /// <summary>
    /// A store of byte blobs by key. Every call does its work at once (the app does not always
    /// subscribe) and reports the outcome through the observable it returns.
    /// </summary>
    public interface IBlobCache
    {
        IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null);

        /// <summary>Fails with KeyNotFoundException when the key is missing or has expired.</summary>
        IObservable<byte[]> Get(string key);

        IObservable<Unit> Invalidate(string key);
    }

    public static class BlobCache
    {
        /// <summary>Names the app's cache; the app sets it once at start-up.</summary>
        public static string ApplicationName { get; set; }

        /// <summary>The device-wide cache; a test may swap in a fresh one.</summary>
        public static IBlobCache LocalMachine { get; set; } = new SQLitePersistentBlobCache();
    }

    /// <summary>Objects in and out of a cache, written as JSON with Newtonsoft.Json.</summary>
    public static class BlobCacheObjectExtensions
    {
        public static IObservable<Unit> InsertObject<T>(this IBlobCache cache, string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            byte[] data;
            try
            {
                data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, typeof(T), null));
            }
            catch (Exception ex)
            {
                return Observable.Throw<Unit>(ex);
            }

            return cache.Insert(key, data, absoluteExpiration);
        }

        public static IObservable<T> GetObject<T>(this IBlobCache cache, string key)
        {
            return cache.Get(key).Select(data => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data)));
        }

        /// <summary>
        /// The stored object when there is one; otherwise the result of fetch, which is stored
        /// under the key before it is returned. An error from fetch reaches the subscriber.
        /// </summary>
        public static IObservable<T> GetOrFetchObject<T>(this IBlobCache cache, string key, Func<Task<T>> fetch, DateTimeOffset? absoluteExpiration = null)
        {
            return GetOrFetchAsync(cache, key, fetch, absoluteExpiration).ToObservable();
        }

        static async Task<T> GetOrFetchAsync<T>(IBlobCache cache, string key, Func<Task<T>> fetch, DateTimeOffset? absoluteExpiration)
        {
            try
            {
                return await cache.GetObject<T>(key);
            }
            catch (KeyNotFoundException)
            {
            }

            var value = await fetch();
            await cache.InsertObject(key, value, absoluteExpiration);
            return value;
        }

        public static IObservable<Unit> Invalidate(this IBlobCache cache, IEnumerable<string> keys)
        {
            foreach (var key in keys)
            {
                cache.Invalidate(key);
            }

            return Observable.Return(Unit.Default);
        }
    }
}
