/*
 * Checks FileLogger against a folder that does not yet exist under a GUID-named temp directory.
 * The tests cover level filtering, the line format (timestamp, padded level name and an optional
 * source prefix), a write while the file is locked, exceptions at Error, the logEnable switch, and
 * Clean. Each test disposes its logger through a using block before reading the file. The class's
 * Dispose then deletes the whole GUID directory.
 */
using System;
using System.Diagnostics.Tracing;
using System.IO;
using System.Reflection;
using IXVEVO.Displays.Log;
using Xunit;

namespace IXVEVO.Displays.Log.Tests
{
    /// <summary>
    /// Every FileLogger listens to the one event source, so these run one after another and each disposes its own.
    /// </summary>
    public class FileLoggerTests : IDisposable
    {
        /// <summary>
        /// Matches the timestamp prefix: two-digit month and day, a four-digit year, a 12-hour
        /// clock with three-digit milliseconds, an AM/PM marker, then " : ".
        /// </summary>
        private const string Time = @"\d\d/\d\d/\d{4} \d\d:\d\d:\d\d\.\d{3} [AP]M : ";

        /// <summary>
        /// The trailing "missing" segment makes the first test that writes depend on the logger
        /// creating the folder. Dispose removes its parent, the GUID directory.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "missing");

        private string FilePath => Path.Combine(folder, "app.log");

        public void Dispose()
        {
            Directory.Delete(Path.GetDirectoryName(folder), true);
        }

        [Fact]
        public void WriteLog_CreatesTheFolderAndAppendsFormattedLinesAtOrAboveTheLevel()
        {
            // The using block disposes the logger before File.ReadAllLines opens the file.
            using (var logger = new FileLogger(folder, "app.log", EventLevel.Informational, true))
            {
                logger.WriteLog(EventLevel.Verbose, "left out");
                logger.WriteLog(EventLevel.Informational, "first");
                logger.WriteLog("Source: ", EventLevel.Warning, "second");
            }

            string[] lines = File.ReadAllLines(FilePath);
            Assert.Equal(2, lines.Length);
            Assert.Matches("^" + Time + "Informational first$", lines[0]);
            // The level name fills a 13-character field plus one space. "Informational" (13
            // letters) gets a single space, while "Warning" (7 letters) gets 7 spaces. A source
            // string goes before the timestamp, not after it.
            Assert.Matches("^Source: " + Time + "Warning       second$", lines[1]);
        }

        [Fact]
        public void WriteLog_WhileTheFileIsInUse_LeavesOutThatLineAndGoesOn()
        {
            using (var logger = new FileLogger(folder, "app.log", EventLevel.Informational, true))
            {
                // FileShare.None holds the file exclusively, so the logger cannot open it for the
                // "in use" line. The test expects that line to be lost without an exception.
                using (new FileStream(FilePath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    logger.WriteLog(EventLevel.Informational, "in use");
                }

                logger.WriteLog(EventLevel.Informational, "free");
            }

            // Assert.Single fails if the locked write had been kept and written later. Only
            // "free", which was written after the stream closed, may be in the file.
            Assert.EndsWith("free", Assert.Single(File.ReadAllLines(FilePath)));
        }

        [Fact]
        public void LogException_AppendsTheExceptionAtError()
        {
            var ex = new InvalidOperationException("boom");
            // With the level set to Error, these lines appear only because exceptions are logged
            // at Error. An exception that was never thrown prints as "Type: message" with no stack
            // trace.
            using (var logger = new FileLogger(folder, "app.log", EventLevel.Error, true))
            {
                logger.LogException(ex);
                logger.LogException("Source: ", ex);
            }

            string[] lines = File.ReadAllLines(FilePath);
            Assert.Equal(2, lines.Length);
            Assert.Matches("^" + Time + "Error         System.InvalidOperationException: boom$", lines[0]);
            Assert.Matches("^Source: " + Time + "Error         System.InvalidOperationException: boom$", lines[1]);
        }

        [Fact]
        public void LogEnableFalse_WritesNothing()
        {
            // The level is Verbose and the messages are Critical, so logEnable false is the only
            // thing that can keep the file from existing.
            using (var logger = new FileLogger(folder, "app.log", EventLevel.Verbose, false))
            {
                logger.WriteLog(EventLevel.Critical, "message");
                logger.WriteLog("Source: ", EventLevel.Critical, "message");
                logger.LogException(new InvalidOperationException("boom"));
                logger.LogException("Source: ", new InvalidOperationException("boom"));
            }

            Assert.False(File.Exists(FilePath));
        }

        [Fact]
        public void Clean_EndsTheEventSource()
        {
            // The finally block resets the field even when an assertion fails; without it, later
            // FileLogger tests would run against the ended source.
            try
            {
                using (var logger = new FileLogger(folder, "app.log", EventLevel.Verbose, true))
                {
                    logger.WriteLog(EventLevel.Informational, "before");
                    logger.Clean();
                    // This line is Critical under a Verbose logger, so it is dropped only because
                    // Clean came before it.
                    logger.WriteLog(EventLevel.Critical, "after");
                }

                string[] lines = File.ReadAllLines(FilePath);
                Assert.Single(lines);
                Assert.EndsWith("before", lines[0]);
            }
            finally
            {
                // Clean ends the process's one event source: a new one serves the tests after this one.
                typeof(FileLogger).Assembly.GetType("IXVEVO.Displays.Log.LogEventListener")
                    .GetField("_log", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }
    }
}
