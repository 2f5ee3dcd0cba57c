// Stand-in for Akavache.Sqlite3 (not served here): the cache behind BlobCache.LocalMachine, held in memory for the process instead of in a SQLite file.
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;

namespace Akavache.Sqlite3
{
    /// <summary>
    /// Akavache's own class is constructed with a database file path; this one takes no arguments
    /// and keeps its entries only in the dictionary below.
    /// </summary>
    public class SQLitePersistentBlobCache : IBlobCache
    {
        readonly object _gate = new object();
        readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry>();

        public IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null)
        {
            if (key == null)
            {
                return Observable.Throw<Unit>(new ArgumentNullException(nameof(key)));
            }

            lock (_gate)
            {
                _entries[key] = new Entry((byte[])data?.Clone() ?? new byte[0], absoluteExpiration);
            }

            return Observable.Return(Unit.Default);
        }

        public IObservable<byte[]> Get(string key)
        {
            lock (_gate)
            {
                if (key != null && _entries.TryGetValue(key, out var entry))
                {
                    if (entry.ExpiresAt == null || entry.ExpiresAt > DateTimeOffset.Now)
                    {
                        return Observable.Return((byte[])entry.Data.Clone());
                    }

                    _entries.Remove(key);
                }
            }

            return Observable.Throw<byte[]>(new KeyNotFoundException($"The given key '{key}' was not present in the cache."));
        }

        public IObservable<Unit> Invalidate(string key)
        {
            lock (_gate)
            {
                if (key != null)
                {
                    _entries.Remove(key);
                }
            }

            return Observable.Return(Unit.Default);
        }

        sealed class Entry
        {
            public Entry(byte[] data, DateTimeOffset? expiresAt)
            {
                Data = data;
                ExpiresAt = expiresAt;
            }

            public byte[] Data { get; }
            public DateTimeOffset? ExpiresAt { get; }
        }
    }
}
