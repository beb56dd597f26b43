using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// The session opened by a third-party app (the wrapper) through an intent extra.
    /// </summary>
    public interface IThirdPartyWrapperHelperService
    {
        bool IsWrapperSession { get; set; }

        /// <summary>
        /// Keys read: "WrapperCallbackPackage", "WrapperCallbackClass", "UserId"/"UserID".
        /// </summary>
        Dictionary<string, string> WrapperData { get; }

        /// <summary>
        /// Reads the JSON of the incoming extra into WrapperData; false when it cannot.
        /// </summary>
        bool ParseData(string json);

        void ReturnToThirdParty(AuthenticationStatus status, Dictionary<string, string> values);
    }
}
