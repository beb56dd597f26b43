/*
 * Contract for logging a message tagged with its class's name.
 */
namespace JalmeTix.Imaging.Logging
{
    public interface ILogger
    {
        void Log(string className, string message);
    }
}
