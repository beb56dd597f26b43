using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IGeolocation
    {
        /// <summary>
        /// The device's position, or null when it cannot be had.
        /// </summary>
        Task<LocationInfo> GetGeolocationAsync();
    }
}
