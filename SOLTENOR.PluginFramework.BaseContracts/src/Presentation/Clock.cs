/*
 * Gives the current UTC time through IClockService, which BaseApp registers as one shared
 * ClockService instance.
 */
using System;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IClockService
    {
        DateTime UtcNow { get; }
    }

    /// <summary>The system clock.</summary>
    public class ClockService : IClockService
    {
        public DateTime UtcNow => DateTime.UtcNow;
    }
}
