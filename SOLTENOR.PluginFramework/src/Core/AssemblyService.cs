using System.Linq;
using System.Reflection;

namespace SOLTENOR.PluginFramework
{
    public interface IAssemblyService
    {
        bool Validate(Assembly assembly);
    }

    public enum SOLTENORPluginFrameworkExceptionCodes
    {
        RegistrationFailedMismatchedAssemblyKeys
    }

    /// <summary>
    /// A plug-in assembly is accepted only when its public key token is the framework assembly's own.
    /// </summary>
    public class AssemblyService : IAssemblyService
    {
        public bool Validate(Assembly assembly)
        {
            var expected = typeof(AssemblyService).GetTypeInfo().Assembly.GetName().GetPublicKeyToken() ?? new byte[0];
            var actual = assembly.GetName().GetPublicKeyToken() ?? new byte[0];
            return expected.SequenceEqual(actual);
        }
    }
}
