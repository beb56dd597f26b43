using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    /// <summary>
    /// The session a third-party app (the wrapper) opens by launching this app with a JSON extra:
    /// the extra's fields become the wrapper data, and the outcome goes back through the platform's
    /// third-party service to the app the data names.
    /// </summary>
    public class ThirdPartyWrapperHelperService : IThirdPartyWrapperHelperService
    {
        public bool IsWrapperSession { get; set; }

        public Dictionary<string, string> WrapperData { get; private set; } = new Dictionary<string, string>();

        /// <summary>False, leaving the data as it was, when the text is not a JSON object.</summary>
        public bool ParseData(string json)
        {
            JObject data;
            try
            {
                data = JObject.Parse(json ?? string.Empty);
            }
            catch (JsonReaderException)
            {
                return false;
            }

            WrapperData = data.Properties().ToDictionary(p => p.Name, p => p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None));
            return true;
        }

        public void ReturnToThirdParty(AuthenticationStatus status, Dictionary<string, string> values)
            => Soltenor.Resolve<IThirdPartyPlatformService>().ReturnToWrapper(status, values, this);
    }
}
