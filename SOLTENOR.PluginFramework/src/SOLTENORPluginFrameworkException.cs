using System;
namespace SOLTENOR.PluginFramework
{
    /// <summary>
    /// Framework exception.
    /// </summary> 
    public class SOLTENORPluginFrameworkException : Exception
    {
        /// <summary>
        /// The exceptionCode enum is used to aid in decoding and understanding the reason for the exception. 
        /// It is reccomended that you use it when catching the exception.
        /// </summary>
        public SOLTENORPluginFrameworkExceptionCodes exceptionCode { get; set; }

        /// <summary>
        /// Passes no message, so base.Message is the runtime's default text and Message still
        /// appends the code.
        /// </summary>
        public SOLTENORPluginFrameworkException(SOLTENORPluginFrameworkExceptionCodes code) : base()
        {
            exceptionCode = code;
        }

        public SOLTENORPluginFrameworkException(SOLTENORPluginFrameworkExceptionCodes code, string message) : base(message)
        {
            exceptionCode = code;
        }

        public SOLTENORPluginFrameworkException(SOLTENORPluginFrameworkExceptionCodes code, string message, Exception e) : base(message, e)
        {
            exceptionCode = code;
        }

        /// <summary>
        /// Overrides the message property to allow us to append the exception code to the message for readability.
        /// </summary>
        public override string Message
        {
            get
            {
                // Example: message "Load failed" with RegistrationFailedMismatchedAssemblyKeys
                // gives "Load failed Exception Type: RegistrationFailedMismatchedAssemblyKeys".
                return string.Format("{0} Exception Type: {1}", base.Message, exceptionCode);
            }
        }
    }
}
