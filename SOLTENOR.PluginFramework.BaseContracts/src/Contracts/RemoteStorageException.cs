using System;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// A request that the server did not answer with success; Response holds the response as text.
    /// </summary>
    public class RemoteStorageException : Exception
    {
        public RemoteStorageException(string message, string response) : base(message)
        {
            Response = response;
        }

        public string Response { get; }
    }
}
