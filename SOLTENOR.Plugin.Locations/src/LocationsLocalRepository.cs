/*
 * Local store for BaseLocation records; all of its storage behaviour is inherited unchanged.
 */
using MvvmCross.Platform;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.Locations
{
    public class LocationsLocalRepository : GenericLocalStorageRepository<BaseLocation>
    {
    }
}
