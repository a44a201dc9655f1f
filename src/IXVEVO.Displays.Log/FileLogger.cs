/*
 * Writes log lines to a file by sending them through a shared in-process EventSource and then
 * listening for them. A write call checks the enable flag, LogUtil builds a timestamped line, and
 * WriteEventLog raises that line on the singleton LogEventListener. The runtime delivers the event
 * to each FileLogger that enabled the source at a level admitting it, and OnEventWritten appends
 * the line to that logger's file. Because the source is shared, a line logged through one
 * FileLogger also lands in the file of every other live FileLogger whose level admits it.
 */
using System.Diagnostics.Tracing;
using System.Text;
using System.IO;
using System;

using IXVEVO.Displays.Utilities;

namespace IXVEVO.Displays.Log
{
    /// <summary>
    /// FileLogger class provides the functionality to log messages to different output, here file.
    /// </summary>
    public sealed class FileLogger : EventListener, ILogger
    {
        private readonly string fileName;

        private readonly string filePath;

        /// <summary>
        /// When false, each public write method returns before formatting, so this instance raises
        /// nothing; events raised by other instances are still written to this file.
        /// </summary>
        private readonly bool enableLog;

        /// <summary>
        /// Static, so file writes from all instances are serialized, even when they target
        /// different files.
        /// </summary>
        private static readonly object WriteLock = new object();

        public FileLogger(string filePath, string fileName, EventLevel logLevel, bool logEnable)
        {
            this.fileName = fileName;
            this.filePath = filePath;
            enableLog = logEnable;
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
            // Subscribes this listener to the shared source, and events below logLevel are not
            // delivered. The fields are set first because delivery can start as soon as this call
            // returns.
            this.EnableEvents(LogEventListener.Instance, logLevel);
        }

        protected override void OnEventWritten(EventWrittenEventArgs eventData)
        {
            if (filePath == null)
            {
                return;
            }

            // A failure opening or writing the file is swallowed and that line is lost, so a
            // logging fault does not propagate back to the event source.
            try
            {
                // Payload[0] is the single string argument that every LogEventListener event
                // method passes.
                WriteToFile(eventData.Payload[0].ToString());
            }
            catch (Exception)
            {
            }
        }

        protected override void OnEventSourceCreated(EventSource eventSource)
        {
        }

        public void WriteLog(string source, EventLevel logType, string message)
        {
            if (enableLog)
            {
                WriteEventLog(logType, message, source);
            }
        }

        public void LogException(string source, Exception ex)
        {
            if (enableLog)
            {
                WriteEventLog(EventLevel.Error, ex.ToString(), source);
            }
        }

        public void WriteLog(EventLevel logType, string message)
        {
            if (enableLog)
            {
                WriteEventLog(logType, message);
            }
        }

        public void LogException(Exception ex)
        {
            if (enableLog)
            {
                WriteEventLog(EventLevel.Error, ex.ToString());
            }
        }

        /// <summary>
        /// Disposes the singleton source that every FileLogger shares, not just this one.
        /// </summary>
        public void Clean()
        {
            LogEventListener.Instance.Dispose();
        }

        /// <summary>
        /// Opens the file in append mode for each line and closes it at once, so no handle stays
        /// open between writes.
        /// </summary>
        private void WriteToFile(string lines)
        {
            lock (WriteLock)
            using (StreamWriter writer = new StreamWriter(StringOperator.CreatePath(filePath, fileName), true))
            {
                writer.Write(lines);
            }
        }

        /// <summary>
        /// An empty source adds no prefix. Each level goes to the LogEventListener method declared
        /// with the same level, so the listener's level filter applies; any other EventLevel value
        /// writes nothing.
        /// </summary>
        private void WriteEventLog(EventLevel logType, string message, string source = "")
        {
            switch (logType)
            {
                case EventLevel.Verbose:
                    LogEventListener.Instance.Debug(LogUtil.FormatLogMessage(logType, message, source));
                    break;
                case EventLevel.Informational:
                    LogEventListener.Instance.Info(LogUtil.FormatLogMessage(logType, message, source));
                    break;
                case EventLevel.Error:
                    LogEventListener.Instance.Error(LogUtil.FormatLogMessage(logType, message, source));
                    break;
                case EventLevel.Warning:
                    LogEventListener.Instance.Warn(LogUtil.FormatLogMessage(logType, message, source));
                    break;
                case EventLevel.Critical:
                    LogEventListener.Instance.Critical(LogUtil.FormatLogMessage(logType, message, source));
                    break;
                case EventLevel.LogAlways:
                    LogEventListener.Instance.LogAlways(LogUtil.FormatLogMessage(logType, message, source));
                    break;
            }
        }
    }

    internal sealed class LogEventListener : EventSource
    {
        private static readonly object SyncLock = new object();

        private static LogEventListener _log = null;

        private LogEventListener()
        {
        }

        public static LogEventListener Instance
        {
            get
            {
                // Checked twice so the lock is taken only while no instance exists, and two
                // threads racing past the first check still create just one.
                if (_log == null)
                    lock (SyncLock)
                    {
                        if (_log == null)
                        {
                            _log = new LogEventListener();
                        }
                    }

                return _log;
            }
        }

        /// <summary>
        /// Each attribute id must equal the id passed to WriteEvent, which is why Constants.One to
        /// Six mirror 1 to 6.
        /// </summary>
        [Event(1, Level = EventLevel.Verbose)]
        public void Debug(string message)
        {
            WriteEvent(Constants.One, message);
        }

        [Event(2, Level = EventLevel.Informational)]
        public void Info(string message)
        {
            WriteEvent(Constants.Two, message);
        }

        [Event(3, Level = EventLevel.Warning)]
        public void Warn(string message)
        {
            WriteEvent(Constants.Three, message);
        }

        [Event(4, Level = EventLevel.Error)]
        public void Error(string message)
        {
            WriteEvent(Constants.Four, message);
        }

        [Event(5, Level = EventLevel.Critical)]
        public void Critical(string message)
        {
            WriteEvent(Constants.Five, message);
        }

        [Event(6, Level = EventLevel.LogAlways)]
        public void LogAlways(string message)
        {
            WriteEvent(Constants.Six, message);
        }
    }

    internal class LogUtil
    {
        private const int TotalWidth = 14;

        internal static string FormatLogMessage(EventLevel logType, string message, string source = "")
        {
            StringBuilder stringBuilder = new StringBuilder();
            // The source is prepended with no separator, directly before the timestamp.
            stringBuilder.Append(source);
            stringBuilder.Append(DateTime.Now.ToString(Constants.DateFormat) + " : ");
            // Pads the level name to 14 characters so messages line up: Error gets nine trailing
            // spaces and Informational gets one.
            stringBuilder.Append(logType.ToString().PadRight(TotalWidth, ' '));
            stringBuilder.Append(message + Environment.NewLine);
            return stringBuilder.ToString();
        }
    }
}
