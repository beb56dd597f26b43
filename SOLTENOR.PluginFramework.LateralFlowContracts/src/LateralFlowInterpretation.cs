/*
 * Adds a colour string to BaseInterpretation and exposes it to Xamarin.Forms as a Color parsed
 * from hex on each read; only the string is stored or serialized.
 */
using SOLTENOR.PluginFramework.BaseContracts;
using SQLite;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class LateralFlowInterpretation : BaseInterpretation
    {

        public string Colour { get; set; }

        [Ignore]
        [JsonIgnore]
        public Color BindableColour
        {
            get
            {
                return Color.FromHex(Colour);
            }
        }

    }
}
