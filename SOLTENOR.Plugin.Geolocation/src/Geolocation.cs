/*
 * Gets the device's position through Xamarin.Essentials and returns it as a LocationInfo holding
 * latitude and longitude, or null when the platform call throws. GetGeolocationAsync reads an
 * accuracy name and a timeout from the resource proxy and requests a fresh fix. If that fix comes
 * back null, it falls back to GetLastLocationAsync. Both methods write their result into the
 * shared locationInfo field, and the fallback path returns that field rather than the fallback's
 * return value.
 */
using System;
using System.Threading.Tasks;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Essentials;

namespace SOLTENOR.Plugin.Geolocation
{
    public class Geolocation : SOLTENORPluginClass, IGeolocation
    {
        /// <summary>
        /// Holds the latest position from either method and is kept between calls, so a call that
        /// gets no new position returns the earlier one.
        /// </summary>
        LocationInfo locationInfo;
        ILoggerService logger;
        IResourceProxy resourceProxy;

        public Geolocation()
        {
            try
            {
                logger = Soltenor.Resolve<ILoggerService>();
                resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
                var location = Xamarin.Essentials.Geolocation.GetLocationAsync();
            }
            catch (Exception ex)
            {
                 
            }
           
        }

        public async Task<LocationInfo> GetGeolocationAsync()
        {
            var accuracy = resourceProxy.GetResource<string>("GeolocationAccuracy", "GeolocationAccuracy");
            GeolocationAccuracy _accuracy;

            // Any other string, including null, maps to GeolocationAccuracy.Default; for example
            // "High" maps to High.
            switch (accuracy)
            {
                case "Best": _accuracy = GeolocationAccuracy.Best; break;
                case "High": _accuracy = GeolocationAccuracy.High; break;
                case "Medium": _accuracy = GeolocationAccuracy.Medium; break;
                case "Low": _accuracy = GeolocationAccuracy.Low; break;
                default: _accuracy = GeolocationAccuracy.Default; break;
            }
            try
            {
                // The integer counts seconds.
                int timeOut = resourceProxy.GetResource<int>("GeolocationTimeOut", 100);
                // A setting of 100 gives TimeSpan.FromSeconds(100), so the request waits up to 100
                // seconds for a fix.
                var location = await Xamarin.Essentials.Geolocation.GetLocationAsync(new GeolocationRequest(_accuracy, System.TimeSpan.FromSeconds(timeOut)));

                if (location != null)
                {
                    double lat = location.Latitude;
                    double lon = location.Longitude;
                    locationInfo = new LocationInfo(lat, lon);
                }
                else
                {
                    // The returned value is discarded here and takes effect only through the
                    // locationInfo field it assigns.
                    await GetLastLocationAsync();
                }
                return locationInfo;
            }
            catch (FeatureNotSupportedException ex)
            {
                // Each failure, whether of a specific type or general, gives the caller null.
                return null;
            }
            catch (FeatureNotEnabledException ex)
            {
                return null;
            }
            catch (PermissionException ex)
            {
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async Task<LocationInfo> GetLastLocationAsync()
        {
            try
            {
                var location = await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();
                // When the platform returns no last-known location, reading Latitude throws, and
                // the general catch returns null.
                double lat = location.Latitude;
                double lon = location.Longitude;
                locationInfo = new LocationInfo(lat, lon);
                return locationInfo;
            }
            catch (FeatureNotSupportedException ex)
            {
                return null;
            }
            catch (FeatureNotEnabledException ex)
            {
                return null;
            }
            catch (PermissionException ex)
            {
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
