/*
 * Plugin entry that declares it provides the IEula and IMenuItem contracts; Load does nothing.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using MvvmCross.Platform.Plugins;

namespace SOLTENOR.Plugin.Eula
{
  [SOLTENORCodeContractProvider(typeof(IEula), typeof(IMenuItem))]
  public class EulaPlugin : SOLTENORPluginBase, IMvxPlugin
  {
     
      public void Load()
      {
      }
  }
}
