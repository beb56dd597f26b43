/*
 * Settable name and classification pair, with no logic of its own.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public class BaseInterpretation
    {
        public string Name { get; set; }

        public string Classification { get; set; }
    }
}
