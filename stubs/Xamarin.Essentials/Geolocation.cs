// Stand-in for Xamarin.Essentials.Geolocation: the device's position comes from a setting, env var
// NORROLIX_LOCATION=lat,lon; without it location services count as off. A fix takes FixTime; a request
// whose timeout (other than zero, no limit) is shorter gets null, as on a device. The last known
// location is the last fix obtained.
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

        private static readonly TimeSpan FixTime = TimeSpan.FromMilliseconds(50);
        private static Location _lastKnown;

        public static async Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            var location = FromSetting();
            if (location == null)
            {
                throw new FeatureNotEnabledException("Location services are not enabled on device (set NORROLIX_LOCATION=lat,lon).");
            }
            if (request.Timeout > TimeSpan.Zero && request.Timeout < FixTime)
            {
                await Task.Delay(request.Timeout);
                return null;
            }
            await Task.Delay(FixTime);
            _lastKnown = location;
            return location;
        }

        /// <summary>Null when the device has had no fix.</summary>
        public static Task<Location> GetLastKnownLocationAsync()
        {
            return Task.FromResult(_lastKnown);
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
