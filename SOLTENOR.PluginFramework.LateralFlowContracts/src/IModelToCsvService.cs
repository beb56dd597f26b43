/*
 * Turns any object into CSV text, which it returns as a string.
 */
namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface IModelToCsvService
    {
        string ModelToCsv(object model);
    }
}
