/*
 * Empty class with only a parameterless constructor and no base type beyond object.
 */
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework
{
    public class SOLTENORCustomImage
    {
        public SOLTENORCustomImage()
        {
        }
    }
}
