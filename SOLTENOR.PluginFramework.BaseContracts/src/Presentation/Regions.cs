using System.Collections.Generic;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public static class RegionConstants
    {
        public const string Detail = "Detail";
    }

    /// <summary>A page that names the region it is shown in.</summary>
    public interface IRegionView
    {
        string GetRegionName();
    }

    /// <summary>A page shown modally over the shell.</summary>
    public interface IModalPage
    {
    }

    /// <summary>A page that starts a new navigation stack in the detail region.</summary>
    public interface INavigationRoot
    {
    }

    /// <summary>A page shown as the shell's menu.</summary>
    public interface IMasterPage
    {
    }

    /// <summary>A page told when it has been presented.</summary>
    public interface INavigationEvent
    {
        void NavigationComplete();
    }

    /// <summary>Named regions of the shell ("Root", "Master", "Detail").</summary>
    public interface IRegionService
    {
        void RegisterRegion(string name, Page region);
        void UnregisterRegion(string name);
        Page ResolveRegion(string name);
    }

    /// <summary>
    /// A name holds one region: registering a name again throws until it is unregistered.
    /// Resolving an unknown name gives null.
    /// </summary>
    public class RegionService : IRegionService
    {
        private readonly Dictionary<string, Page> _regions = new Dictionary<string, Page>();

        public void RegisterRegion(string name, Page region)
        {
            lock (_regions)
                _regions.Add(name, region);
        }

        public void UnregisterRegion(string name)
        {
            lock (_regions)
                _regions.Remove(name);
        }

        public Page ResolveRegion(string name)
        {
            lock (_regions)
                return _regions.TryGetValue(name, out var region) ? region : null;
        }
    }
}
