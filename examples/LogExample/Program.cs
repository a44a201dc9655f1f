/*
 * Runs the same calls through a FileLogger and an NLogFileLogger that both write into the folder
 * named by the first command-line argument. Each logger gets a filtered line, an informational
 * line, a line with a source, an exception and then Clean, so their output formats can be compared
 * side by side.
 */
using System;
using System.Diagnostics.Tracing;
using IXVEVO.Displays.Log;

namespace LogExample
{
    /// <summary>
    /// Writes a few lines through both loggers into the folder given as the first argument.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            // With no command-line argument, args[0] throws IndexOutOfRangeException before either
            // logger is built.
            ILogger[] loggers =
            {
                new FileLogger(args[0], "example.log", EventLevel.Informational, true),
                new NLogFileLogger(args[0], "example", EventLevel.Informational, true, "LogExample")
            };

            foreach (ILogger logger in loggers)
            {
                // Verbose ranks below the Informational level that both loggers were given, so the
                // tests for both classes expect this line to be dropped.
                logger.WriteLog(EventLevel.Verbose, "left out: under Informational");
                logger.WriteLog(EventLevel.Informational, "started");
                logger.WriteLog("Program: ", EventLevel.Warning, "a warning with its source");
                logger.LogException(new InvalidOperationException("an exception"));
                logger.Clean();
            }
        }
    }
}
