using System.Reflection;
using MvvmCross.Core.ViewModels;

namespace SOLTENOR.PluginFramework
{
    /// <summary> 
    /// Framework Plugin ViewModel base class. 
    /// Each plugin ViewModel MUST extend this class so the framework can recognize it as a plugin.
    /// </summary>
    public class SOLTENORPluginViewModel : MvxViewModel
    {
        /// <summary>
        /// Not abstract: a direct instance validates this library's own assembly, since GetType()
        /// then returns this class.
        /// </summary>
        public SOLTENORPluginViewModel()
        {
            ValidateAssembly();
        }

        private void ValidateAssembly()
        {
            var assemblyType = Soltenor.Resolve<IAssemblyService>();
            // A false result throws from the constructor, so no view model is returned.
            if (!(assemblyType.Validate(GetType().GetTypeInfo().Assembly)))
                throw new SOLTENORPluginFrameworkException(SOLTENORPluginFrameworkExceptionCodes.RegistrationFailedMismatchedAssemblyKeys);
        }
    }
}
