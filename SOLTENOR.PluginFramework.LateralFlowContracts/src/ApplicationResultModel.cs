/*
 * Declares a result type that inherits every member of LateralFlowTestInterpretedResult and adds
 * none.
 */
namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class ApplicationResultModel : LateralFlowTestInterpretedResult
    {

    }
}
