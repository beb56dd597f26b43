/*
 * Contract with one Start call and no other members.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IRalvaRixController
    {
        void Start();
    }
}
