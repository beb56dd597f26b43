/*
 * Sends a status back to the wrapper; ThirdPartyWrapperHelperService passes its values and itself.
 */
using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IThirdPartyPlatformService
    {
        void ReturnToWrapper(AuthenticationStatus status, Dictionary<string, string> returnValues = null, IThirdPartyWrapperHelperService thirdPartyWrapperHelper = null);
    }
}
