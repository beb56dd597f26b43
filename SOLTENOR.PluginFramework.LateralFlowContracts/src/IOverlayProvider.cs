/*
 * Supplies a Xamarin.Forms overlay image and the scale factor for that image.
 */
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface IOverlayProvider
    {
        Image GetOverlayImage();
        double GetOverlayImageScaleFactor();
    }
}
