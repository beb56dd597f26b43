/*
 * Holds a deserialized result and a copy of its test strips for the strip detail page.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using SOLTENOR.Plugin.Messenger;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Navigation;
using MvvmCross.Platform;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using SOLTENOR.PluginFramework;
using Xamarin.Forms;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SOLTENOR.PluginFramework.BaseContracts;
using JalmeTix.Imaging;

namespace SOLTENOR.Plugin.LateralFlowResultHandler
{
    public class StripDetailViewModel : MvxViewModel
    {
        public ObservableCollection<LateralFlowTestStrip> Strips;
        public ApplicationResultModel Result;

        public StripDetailViewModel()
        {
        }

        /// <summary>
        /// Deserializes the JSON into an ApplicationResultModel and copies its TestStrips in order
        /// into Strips, so Strips[k] matches Result.TestStrips[k]. A null TestStrips list makes the
        /// collection constructor throw.
        /// </summary>
        public void Init(string result)
        {
            this.Result = JsonConvert.DeserializeObject<ApplicationResultModel>(result);
            this.Strips = new ObservableCollection<LateralFlowTestStrip>(Result.TestStrips);
        }
    }
}
