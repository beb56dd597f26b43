using System;

namespace JalmeTix.Imaging.CoreException
{
    /// <summary>
    /// Raised by the imaging library when a computation cannot go on (singular matrix, bad input).
    /// </summary>
    public class EvrimexCoreException : Exception
    {
        public EvrimexCoreException(string message)
            : base(message)
        {
        }
    }
}
