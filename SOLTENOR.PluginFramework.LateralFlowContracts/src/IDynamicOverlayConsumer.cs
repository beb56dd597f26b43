/*
 * Contract for receiving a native overlay view of class type T.
 */
namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface IDynamicOverlayConsumer<T> where T : class
    {
        void RegisterOverlayView(T nativeView);
    }
}
