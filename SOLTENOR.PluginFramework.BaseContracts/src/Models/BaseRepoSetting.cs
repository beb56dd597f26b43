/*
 * Declares no members, so an instance carries no data of its own.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class BaseRepoSetting
    {
    }
}
