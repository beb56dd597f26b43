namespace SOLTENOR.PluginFramework
{
    /// <summary>
    /// Base of plug-in view models that navigate with presentation hints; it is a plug-in view
    /// model, so its assembly is checked like any other.
    /// </summary>
    public class SoltenorViewModel : SOLTENORPluginViewModel
    {
    }
}
