// Stand-in for the phone's location device (System.Device.Location): the phone stand-in's `gps`
// command reports a fix to every started watcher.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace System.Device.Location
{
    public class GeoCoordinate
    {
        public static readonly GeoCoordinate Unknown = new GeoCoordinate();
        private double latitude = double.NaN, longitude = double.NaN;

        public GeoCoordinate() { }
        public GeoCoordinate(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }

        public double Latitude
        {
            get => latitude;
            set => latitude = value >= -90 && value <= 90 ? value : throw new ArgumentOutOfRangeException(nameof(Latitude));
        }

        public double Longitude
        {
            get => longitude;
            set => longitude = value >= -180 && value <= 180 ? value : throw new ArgumentOutOfRangeException(nameof(Longitude));
        }

        public bool IsUnknown => double.IsNaN(latitude) || double.IsNaN(longitude);

        public override string ToString() =>
            IsUnknown ? "Unknown" : Latitude.ToString(CultureInfo.InvariantCulture) + ", " + Longitude.ToString(CultureInfo.InvariantCulture);
    }

    public enum GeoPositionStatus { Ready, Initializing, NoData, Disabled }

    public class GeoPosition<T>
    {
        public GeoPosition(T location) { Location = location; }
        public T Location { get; }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position) { Position = position; }
        public GeoPosition<T> Position { get; }
    }

    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status) { Status = status; }
        public GeoPositionStatus Status { get; }
    }

    public class GeoCoordinateWatcher
    {
        internal static readonly List<GeoCoordinateWatcher> Started = new List<GeoCoordinateWatcher>();
        private GeoCoordinate last;

        /// <summary>
        /// The real watcher's setter throws ArgumentOutOfRangeException for a negative or NaN
        /// threshold; here any value is kept. Report skips a fix that is less than this many metres
        /// from the last fix it reported, so 0 reports every fix.
        /// </summary>
        public double MovementThreshold { get; set; }
        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;
        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;

        public void Start()
        {
            if (Started.Contains(this)) return;
            Started.Add(this);
            StatusChanged?.Invoke(this, new GeoPositionStatusChangedEventArgs(GeoPositionStatus.Initializing));
        }

        public void Stop() => Started.Remove(this);

        /// <summary>The device's fix reaches every started watcher; a move under the threshold is not reported.</summary>
        internal static void Report(GeoCoordinate fix)
        {
            foreach (var watcher in Started.ToArray())
            {
                if (watcher.last != null && !fix.IsUnknown && !watcher.last.IsUnknown
                    && Distance(watcher.last, fix) < watcher.MovementThreshold) continue;
                if (watcher.last == null || watcher.last.IsUnknown != fix.IsUnknown)
                    watcher.StatusChanged?.Invoke(watcher, new GeoPositionStatusChangedEventArgs(fix.IsUnknown ? GeoPositionStatus.NoData : GeoPositionStatus.Ready));
                watcher.last = fix;
                watcher.PositionChanged?.Invoke(watcher, new GeoPositionChangedEventArgs<GeoCoordinate>(new GeoPosition<GeoCoordinate>(fix)));
            }
        }

        // Great-circle distance in metres.
        private static double Distance(GeoCoordinate a, GeoCoordinate b)
        {
            double Radians(double degrees) => degrees * Math.PI / 180;
            var h = Math.Pow(Math.Sin(Radians(b.Latitude - a.Latitude) / 2), 2)
                + Math.Cos(Radians(a.Latitude)) * Math.Cos(Radians(b.Latitude)) * Math.Pow(Math.Sin(Radians(b.Longitude - a.Longitude) / 2), 2);
            return 2 * 6371000 * Math.Asin(Math.Sqrt(h));
        }
    }
}
