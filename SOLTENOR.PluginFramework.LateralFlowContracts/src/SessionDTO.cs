/*
 * Response shape that holds a single session token string.
 */
namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class SessionDTO
    {
        public string token { get; set; }
    }
}
