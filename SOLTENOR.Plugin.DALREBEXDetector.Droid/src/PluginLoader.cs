/*
 * Registers DALREBEXDetectorPlugin with Soltenor once, through the shared Instance; later calls
 * return at once.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Platform.Plugins;
using JalmeTix.Imaging.Android;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.DALREBEXDetector.Droid
{
  public class PluginLoader : IMvxPluginLoader
  {
    public static readonly PluginLoader Instance = new PluginLoader();

    bool _loaded;

    public void EnsureLoaded()
    {      
      if (_loaded)
      {
        return;
      }
      // Set before registering, so a registration that throws is not attempted again.
      _loaded = true;
          
      Soltenor.RegisterSOLTENORPlugin<DALREBEXDetectorPlugin>();
      
    }
  }
}
