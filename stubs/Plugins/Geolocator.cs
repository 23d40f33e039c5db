// Stand-in for the Xam.Plugin.Geolocator package (Plugin.Geolocator): the phone's position and
// reverse geocoding, read at each call from DEVICE_LOCATION ("lat,lng"; unset: geolocation
// disabled) and DEVICE_ADDRESS ("Locality;AdminArea"; unset: no address found).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position() { }
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class Address
    {
        public string Locality { get; set; }
        public string AdminArea { get; set; }
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static GeolocatorImplementation Current { get; } = new GeolocatorImplementation();
    }

    public class GeolocatorImplementation
    {
        public bool IsGeolocationEnabled => DevicePosition() != null;
        public bool IsGeolocationAvailable => true;

        public Task<Position> GetLastKnownLocationAsync() => Task.FromResult(DevicePosition());

        /// <summary>
        /// The timeout is ignored and the answer comes at once; when DEVICE_LOCATION is unset or
        /// unparsable, this throws.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan timeout) =>
            Task.FromResult(DevicePosition() ?? throw new InvalidOperationException("Geolocation is disabled."));

        public Task<IEnumerable<Address>> GetAddressesForPositionAsync(Position position)
        {
            var list = new List<Address>();
            var text = Environment.GetEnvironmentVariable("DEVICE_ADDRESS");
            if (!string.IsNullOrEmpty(text))
            {
                // At most one address is returned, split at the first semicolon.
                var parts = text.Split(new[] { ';' }, 2);
                list.Add(new Address { Locality = parts[0].Trim(), AdminArea = parts.Length > 1 ? parts[1].Trim() : null });
            }
            return Task.FromResult<IEnumerable<Address>>(list);
        }

        private static Position DevicePosition()
        {
            var parts = (Environment.GetEnvironmentVariable("DEVICE_LOCATION") ?? "").Split(',');
            const NumberStyles style = NumberStyles.Float;
            var inv = CultureInfo.InvariantCulture;
            return parts.Length == 2 && double.TryParse(parts[0], style, inv, out var lat)
                && double.TryParse(parts[1], style, inv, out var lng) ? new Position(lat, lng) : null;
        }
    }
}
