// Stand-in for Xamarin.Essentials.Geolocation: the device's position comes from a setting, env var
// NORROLIX_LOCATION=lat,lon; without it location services count as off.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        Default = 0,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }

        public TimeSpan Timeout { get; set; }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync()
        {
            return GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Default, TimeSpan.Zero));
        }

        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            var location = FromSetting();
            if (location == null)
            {
                return Task.FromException<Location>(new FeatureNotEnabledException("Location services are not enabled on device (set NORROLIX_LOCATION=lat,lon)."));
            }
            return Task.FromResult(location);
        }

        /// <summary>Null when the device has no position.</summary>
        public static Task<Location> GetLastKnownLocationAsync()
        {
            return Task.FromResult(FromSetting());
        }

        private static Location FromSetting()
        {
            var setting = Environment.GetEnvironmentVariable("NORROLIX_LOCATION");
            if (string.IsNullOrWhiteSpace(setting))
            {
                return null;
            }
            var parts = setting.Split(',');
            return new Location(
                double.Parse(parts[0].Trim(), CultureInfo.InvariantCulture),
                double.Parse(parts[1].Trim(), CultureInfo.InvariantCulture));
        }
    }
}
