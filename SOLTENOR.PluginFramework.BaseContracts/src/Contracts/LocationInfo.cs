/*
 * Immutable latitude and longitude pair, set once by the constructor and read-only afterwards.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class LocationInfo
    {
        public LocationInfo(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }
}
