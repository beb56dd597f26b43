/*
 * Saves a location asynchronously, reporting success, or shows the add-location screen.
 */
using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IAddLocations
    {
        Task<bool> SaveLocation(BaseLocation loc);

        void ShowAddLocation();
    }
}
