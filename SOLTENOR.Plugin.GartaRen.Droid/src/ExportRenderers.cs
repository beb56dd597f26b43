using SOLTENOR.Plugin.GartaRen;
using SOLTENOR.Plugin.GartaRen.Droid;
using Xamarin.Forms;

// The camera preview control (SOLTENOR.Plugin.GartaRen) is drawn by this part's renderer, which opens the camera.
[assembly: ExportRenderer(typeof(ScanPreviewView), typeof(ScanPreviewViewRenderer))]
