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
    public abstract class SOLTENORPluginClass
    {
        public SOLTENORPluginClass()
        {
            // Runs before the subclass constructor body, so a rejected plugin is never fully
            // built.
            ValidateAssembly();
        }

        private void ValidateAssembly()
        {
            // Checks the assembly of the runtime subclass.
            if (!(Soltenor.Resolve<IAssemblyService>().Validate(GetType().GetTypeInfo().Assembly)))
                throw new SOLTENORPluginFrameworkException(SOLTENORPluginFrameworkExceptionCodes.RegistrationFailedMismatchedAssemblyKeys);
        }
    }
}
