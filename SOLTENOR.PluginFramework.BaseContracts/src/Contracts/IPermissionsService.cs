/*
 * Camera and storage permission flags, single requests that each return a bool, and one request
 * for all permissions.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IPermissionsService
    {
        bool HasCameraPermission { get; }
        bool HasWriteStoragePermission { get; }
        bool RequestCameraPermission();
        bool RequestStoragePermission();
        void RequestPermissions();
    }
}
