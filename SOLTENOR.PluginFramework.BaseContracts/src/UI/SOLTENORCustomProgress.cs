using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>Progress bar drawn with the app's custom progress drawable.</summary>
    public class SOLTENORCustomProgress : ProgressBar
    {
    }
}
