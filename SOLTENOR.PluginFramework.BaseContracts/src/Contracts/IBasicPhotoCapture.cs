namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IBasicPhotoCapture
    {
        /// <summary>
        /// The platform URI of the captured photo (an Android.Net.Uri on Android).
        /// </summary>
        object GetURI();
    }
}
