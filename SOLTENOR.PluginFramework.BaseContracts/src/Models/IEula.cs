/*
 * Exposes a BaseEula model, with calls to show it and to accept it.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IEula
    {
        BaseEula EulaModel { get; }

        void ShowEula(bool acceptable);

        void AcceptEula();
    }
}
