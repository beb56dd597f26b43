using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    /// <summary>Registered by the setup; nothing in the app asks it for anything.</summary>
    public class LicenseItemService : ILicenseItemService
    {
    }

    /// <summary>Registered by the setup; nothing in the app asks it for anything.</summary>
    public class MediaService : IMediaService
    {
    }
}
