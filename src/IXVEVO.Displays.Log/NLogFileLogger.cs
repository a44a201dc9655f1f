/*
 * Logs through NLog to a size-rotated file, all configured in the constructor. The constructor
 * builds one file target and one rule, replaces NLog's process-wide configuration with them, and
 * turns NLog logging on or off from logEnable. It then fetches the logger that the rule matches.
 * The write methods map each EventLevel onto an NLog level and pass the message on.
 */
using System;
using NLog;
using NLog.Config;
using NLog.Targets;
using System.Diagnostics.Tracing;

using IXVEVO.Displays.Utilities;

namespace IXVEVO.Displays.Log
{
    /// <summary>
    /// NLogFileLogger class provides the functionality to log messages to different output, here file.
    /// </summary>
    public class NLogFileLogger : ILogger
    {
        private readonly NLog.ILogger logger;

        /// <summary>
        /// Used as the target name, as the rule's logger-name pattern and as the logger's name, so
        /// the rule matches this logger.
        /// </summary>
        private const string NameId = "HPLoggerClass";

        /// <summary>
        /// NLog expands the date renderer, so the live file is the base path plus a day stamp and
        /// .active; archives replace .active with a sequence number in place of {#}.
        /// </summary>
        private const string ActiveFileNameDateFormat = ".${date:format=yyyyMMdd}.active";

        private const string ArchiveFileNameDateFormat = ".${date:format=yyyyMMdd}.{#}";

        private const string LogLayout = "${longdate} : ${level} :${message}";

        /// <summary>
        /// 0x100000 bytes is 1 MiB; a file past that size is archived, and at most five archives
        /// are kept.
        /// </summary>
        private const long MaximumFileSize = 0x100000;

        private const int MaxArchiveFiles = 5;

        public NLogFileLogger(string filePath, string fileName, EventLevel logLevel, bool logEnable, string header = "")
        {
            LoggingConfiguration loggingConfig = new LoggingConfiguration();

            FileTarget fileTarget = new FileTarget()
            {
                Name = NameId,
                NetworkWrites = true,
                KeepFileOpen = false,
                FileName = StringOperator.CreatePath(filePath, fileName) + ActiveFileNameDateFormat,
                ArchiveFileName = StringOperator.CreatePath(filePath, fileName) + ArchiveFileNameDateFormat,
                ArchiveAboveSize = MaximumFileSize,
                ArchiveNumbering = ArchiveNumberingMode.Sequence,
                MaxArchiveFiles = MaxArchiveFiles,
                ConcurrentWrites = true,
                Layout = LogLayout,
                Header = header
            };

            loggingConfig.AddTarget(NameId, fileTarget);
            loggingConfig.LoggingRules.Add(new LoggingRule(NameId, GetLogLevel(logLevel), fileTarget));

            // Assigning this replaces the whole global NLog configuration, so a later
            // NLogFileLogger discards this one's target and rule.
            LogManager.Configuration = loggingConfig;

            if (logEnable)
            {
                LogManager.EnableLogging();
            }
            else
            {
                LogManager.DisableLogging();
            }

            logger = LogManager.GetLogger(NameId);
        }

        public void LogException(string source, Exception ex)
        {
            WriteLog(source, EventLevel.Error, ex.ToString());
        }

        public void LogException(Exception ex)
        {
            logger.Error(ex);
        }

        public void WriteLog(string source, EventLevel logType, string message)
        {
            // The source is joined to the message with no separator.
            WriteLog(logType, source + message);
        }

        public void WriteLog(EventLevel logType, string message)
        {
            switch (logType)
            {
                case EventLevel.Critical:
                    logger.Fatal(message);
                    break;
                case EventLevel.Error:
                    logger.Error(message);
                    break;
                case EventLevel.Warning:
                    logger.Warn(message);
                    break;
                case EventLevel.Informational:
                    logger.Info(message);
                    break;
                case EventLevel.Verbose:
                    logger.Debug(message);
                    break;
                // Trace is NLog's lowest level, so these lines are kept only when the rule minimum
                // is Trace.
                case EventLevel.LogAlways:
                    logger.Trace(message);
                    break;
            }
        }

        public void Clean()
        {
            // Flushes buffered NLog output without removing the configuration or disabling
            // logging.
            LogManager.Flush();
        }

        private LogLevel GetLogLevel(EventLevel eventLevel)
        {
            // Trace is the fallback for unlisted values. The result becomes the rule's minimum:
            // Warning gives Warn, so Info, Debug and Trace lines are dropped while Warn, Error and
            // Fatal lines pass.
            LogLevel logLevel = LogLevel.Trace;

            switch (eventLevel)
            {
                case EventLevel.Critical:
                    logLevel = LogLevel.Fatal;
                    break;
                case EventLevel.Error:
                    logLevel = LogLevel.Error;
                    break;
                case EventLevel.Warning:
                    logLevel = LogLevel.Warn;
                    break;
                case EventLevel.Informational:
                    logLevel = LogLevel.Info;
                    break;
                case EventLevel.Verbose:
                    logLevel = LogLevel.Debug;
                    break;
                case EventLevel.LogAlways:
                    logLevel = LogLevel.Trace;
                    break;
            }

            return logLevel;
        }
    }
}
