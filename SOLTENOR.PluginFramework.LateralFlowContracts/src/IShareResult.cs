using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// One sharing target offered by a plugin for a result.
    /// </summary>
    public interface IShareResult<T> where T : ApplicationResultModel
    {
        //which plugin is calling it should be only one per plugin
        string ShareType { get; }

        // icon, optional can be null
        ImageSource ShareIcon { get;}

        /// <summary>
        /// Sends the given result through this plugin's share target.
        /// </summary>
        void Share(T result);
    }
}
