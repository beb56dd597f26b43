using System;
using System.Reflection;

namespace SOLTENOR.PluginFramework
{
    /// <summary> 
    /// Framework Plugin Base class. 
    /// Each plugin MUST extend this class so the framework can recognize it as a plugin.
    /// </summary>
    /// <exception cref="Exception">
    /// Throws an exception if the Assembly Keys do not match. 
    /// Recompile the plugin with the correct Assembly Key.
    /// </exception>
    public abstract class SOLTENORPluginBase
    {
        public string Id { get; set; }

        public SOLTENORPluginBase()
        {
            Id = Guid.NewGuid().ToString();
            // Base constructors run before derived ones, so a mismatched plugin throws before its
            // own constructor body.
            ValidateAssembly();
        }

        private void ValidateAssembly()
        {
            // GetType() gives the concrete subclass, so the plugin's assembly is checked, not this
            // library's.
            if (!(Soltenor.Resolve<IAssemblyService>().Validate(GetType().GetTypeInfo().Assembly)))
                throw new SOLTENORPluginFrameworkException(SOLTENORPluginFrameworkExceptionCodes.RegistrationFailedMismatchedAssemblyKeys);
        }
    }
}
