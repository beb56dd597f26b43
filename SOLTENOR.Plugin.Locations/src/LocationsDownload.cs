/*
 * Network task that replaces the local location store with the full list read from the configured
 * server endpoint. It joins two resources into the URL, reads the reply as a string and parses it
 * into the list model. Only after that succeeds does it clear the repository and save each record
 * in turn. Every failure is logged and returns false instead of throwing.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.Locations
{
    public class LocationsDownload : INetworkTask, ILocationDownload
    {
        public async Task<bool> RunTask()
        {
            var resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
            var service = resourceProxy.GetResource<string>("API-Base", string.Empty);
            var endpoint = resourceProxy.GetResource<string>("Location-Endpoint", string.Empty);
            // A missing endpoint resource falls back to the empty default, and the task is skipped
            // before any network call.
            if (endpoint.Equals(string.Empty))
            {
                Soltenor.Resolve<ILoggerService>().Print($"{GetType()} - Task Skipped. No endpoint defined.");
                return false;
            }
            var url = service + endpoint;

            try
            {
                var remoteStorage = Soltenor.ResolveFirst<IRemoteStorage>();
                string json = await remoteStorage.ReadString(url);
                LocationJsonModel locationModel = JsonConvert.DeserializeObject<LocationJsonModel>(json);
                if (locationModel?.Locations == null)
                    throw new InvalidOperationException("Response contains no locations list.");

                var repo = Soltenor.ResolveFirst<IGenericLocalStorage<BaseLocation>>();
                // Deleting before saving makes the store match the reply exactly. If a save throws
                // partway through, the loop stops with only the earlier records stored, and the
                // task returns false.
                await repo.DeleteAllRecordsAsync();
                // A response without a "locations" property is rejected above, so the catch
                // turns it into false before the delete runs.
                foreach (var item in locationModel.Locations)
                {
                    await repo.SaveAsync(item);
                }
                return true;
            }
            catch (Exception ex)
            {
                Soltenor.Resolve<ILoggerService>().Print($"{GetType()} - Task Exception : {ex}");
                return false;
            }
        }
    }
}
