/*
 * Logging by level, console printing with optional format arguments, both at once, and records of
 * unhandled exceptions.
 */
using System;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface ILoggerService
    {
        void Log(LogLevel level, string message);
        void LogAndPrint(LogLevel level, string message);
        void Print(string message);
        void Print(string format, params object[] args);
        void LogUnhandledException(Exception ex);
    }
}
