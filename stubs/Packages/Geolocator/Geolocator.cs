// Stand-in for Plugin.Geolocator (not served here): a GPS that reads its fix from Xamarin.Essentials.Geolocation.Current, so one setting drives both.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position()
        {
        }

        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>Error radius in metres.</summary>
        public double Accuracy { get; set; }

        public DateTimeOffset Timestamp { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }

    public enum GeolocationError
    {
        PositionUnavailable,
        Unauthorized
    }

    public class PositionErrorEventArgs : EventArgs
    {
        public PositionErrorEventArgs(GeolocationError error)
        {
            Error = error;
        }

        public GeolocationError Error { get; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsListening { get; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }

        event EventHandler<PositionEventArgs> PositionChanged;
        event EventHandler<PositionErrorEventArgs> PositionError;

        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
        Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false);
        Task<bool> StopListeningAsync();
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new DeviceGeolocator();
    }

    /// <summary>
    /// The phone's GPS. A fix is Xamarin.Essentials.Geolocation.Current at the moment it is read
    /// (null: no fix). While listening it is read every minimumTime, first one minimumTime after
    /// the start; a fix there is already is handed over at once, on the main loop that started
    /// listening, as the phone's location updates come on the main looper. PositionChanged fires
    /// when the fix has moved at least minimumDistance metres from the last one reported, and
    /// PositionError once each time the fix goes missing.
    /// </summary>
    public class DeviceGeolocator : IGeolocator
    {
        readonly object _gate = new object();
        Timer _timer;
        double _minimumDistance;
        Position _lastReported;
        bool _errorReported;

        public double DesiredAccuracy { get; set; } = 100;

        public bool IsGeolocationAvailable { get; set; } = true;

        public bool IsGeolocationEnabled { get; set; } = true;

        public bool IsListening
        {
            get
            {
                lock (_gate)
                {
                    return _timer != null;
                }
            }
        }

        public event EventHandler<PositionEventArgs> PositionChanged;
        public event EventHandler<PositionErrorEventArgs> PositionError;

        /// <summary>The current fix, or null when there is none or the GPS is off.</summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            token?.ThrowIfCancellationRequested();
            return Task.FromResult(ReadFix());
        }

        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false)
        {
            if (minimumTime <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(minimumTime));
            }

            lock (_gate)
            {
                if (_timer != null)
                {
                    throw new InvalidOperationException("Already listening");
                }

                _minimumDistance = minimumDistance;
                _lastReported = null;
                _errorReported = false;
                _timer = new Timer(_ => ReadNow(), null, minimumTime, minimumTime);
            }

            SynchronizationContext.Current?.Post(_ => Read(false), null);

            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            lock (_gate)
            {
                _timer?.Dispose();
                _timer = null;
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Reads the fix now, as the listening timer does, and raises the event it calls for; a
        /// test uses it to skip the wait. Does nothing when not listening.
        /// </summary>
        public void ReadNow() => Read(true);

        void Read(bool reportMissing)
        {
            EventArgs raise;
            lock (_gate)
            {
                if (_timer == null)
                {
                    return;
                }

                var fix = ReadFix();
                if (fix == null && !reportMissing)
                {
                    raise = null;
                }
                else if (fix == null)
                {
                    raise = _errorReported ? null : new PositionErrorEventArgs(IsGeolocationEnabled ? GeolocationError.PositionUnavailable : GeolocationError.Unauthorized);
                    _errorReported = true;
                }
                else if (_lastReported == null || DistanceInMetres(_lastReported, fix) >= _minimumDistance)
                {
                    raise = new PositionEventArgs(fix);
                    _lastReported = fix;
                    _errorReported = false;
                }
                else
                {
                    raise = null;
                }
            }

            if (raise is PositionEventArgs changed)
            {
                PositionChanged?.Invoke(this, changed);
            }
            else if (raise is PositionErrorEventArgs error)
            {
                PositionError?.Invoke(this, error);
            }
        }

        Position ReadFix()
        {
            var location = Xamarin.Essentials.Geolocation.Current;
            if (location == null || !IsGeolocationAvailable || !IsGeolocationEnabled)
            {
                return null;
            }

            return new Position(location.Latitude, location.Longitude)
            {
                Accuracy = location.Accuracy ?? 0,
                Timestamp = location.Timestamp
            };
        }

        static double DistanceInMetres(Position a, Position b)
        {
            const double earthRadius = 6371000;
            var dLat = (b.Latitude - a.Latitude) * Math.PI / 180;
            var dLon = (b.Longitude - a.Longitude) * Math.PI / 180;
            var h = Math.Pow(Math.Sin(dLat / 2), 2)
                + Math.Cos(a.Latitude * Math.PI / 180) * Math.Cos(b.Latitude * Math.PI / 180) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 2 * earthRadius * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }
    }
}
