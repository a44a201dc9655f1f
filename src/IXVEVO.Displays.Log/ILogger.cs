using System;
using System.Diagnostics.Tracing;

namespace IXVEVO.Displays.Log
{
    /// <summary>
    /// ILogger interface needs to be implemented to support logging to different output.
    /// </summary>
    public interface ILogger
    {
        void WriteLog(string source, EventLevel logType, string message);

        void LogException(string source, Exception ex);

        void WriteLog(EventLevel logType, string message);

        void LogException(Exception ex);

        /// <summary>
        /// FileLogger disposes its shared event source here; NLogFileLogger flushes pending writes.
        /// </summary>
        void Clean();
    }
}
