/*
 * Checks NLogFileLogger's output in a GUID-named temp folder: the active file named from the base
 * name and today's date, the header line, NLog level names, exceptions at Error, where the source
 * goes, size-based archiving and flushing on Clean. Create records the logEnable value it passed.
 * Dispose then makes the opposite call on NLog's process-wide switch, so the enable or disable
 * made through the logger is balanced before the next test runs.
 */
using System;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using IXVEVO.Displays.Log;
using NLog;
using Xunit;

namespace IXVEVO.Displays.Log.Tests
{
    /// <summary>
    /// NLog's configuration and its logging switch are process-wide, so these run one after another
    /// and each gives back the switch as it found it.
    /// </summary>
    public class NLogFileLoggerTests : IDisposable
    {
        /// <summary>
        /// NLog's timestamp: year-month-day, a 24-hour clock with four fractional digits, then " :
        /// ".
        /// </summary>
        private const string Time = @"\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{4} : ";

        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        private bool enabled;

        /// <summary>
        /// Builds "app.&lt;yyyyMMdd&gt;.active" from today's local date every time it is read.
        /// </summary>
        private string ActiveFilePath => Path.Combine(folder, "app." + DateTime.Now.ToString("yyyyMMdd") + ".active");

        /// <summary>
        /// The header defaults to an empty string, which still produces a blank first line in the
        /// file.
        /// </summary>
        private NLogFileLogger Create(EventLevel logLevel, bool logEnable, string header = "")
        {
            enabled = logEnable;
            return new NLogFileLogger(folder, "app", logLevel, logEnable, header);
        }

        public void Dispose()
        {
            if (enabled)
            {
                LogManager.DisableLogging();
            }
            else
            {
                LogManager.EnableLogging();
            }

            // When nothing was written, the folder may not exist, so the check avoids a
            // DirectoryNotFoundException.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void WriteLog_WritesTheHeaderThenLinesAtOrAboveTheLevel()
        {
            NLogFileLogger logger = Create(EventLevel.Informational, true, "Header");
            logger.WriteLog(EventLevel.Verbose, "left out");
            logger.WriteLog(EventLevel.Informational, "first");
            logger.WriteLog(EventLevel.Critical, "second");

            string[] lines = File.ReadAllLines(ActiveFilePath);
            Assert.Equal(3, lines.Length);
            Assert.Equal("Header", lines[0]);
            // Levels map to NLog names: Informational becomes Info and Critical becomes Fatal. The
            // line ends with "Level :message", with no space after the second colon.
            Assert.Matches("^" + Time + "Info :first$", lines[1]);
            Assert.Matches("^" + Time + "Fatal :second$", lines[2]);
        }

        [Fact]
        public void LogEnableFalse_WritesNothing()
        {
            NLogFileLogger logger = Create(EventLevel.Verbose, false);
            logger.WriteLog(EventLevel.Critical, "message");
            logger.LogException(new InvalidOperationException("boom"));
            logger.Clean();

            Assert.False(File.Exists(ActiveFilePath));
        }

        [Fact]
        public void LogException_WritesTheExceptionAtError()
        {
            NLogFileLogger logger = Create(EventLevel.Error, true);
            logger.LogException(new InvalidOperationException("boom"));

            // Last() skips the header line, which the default empty header still writes.
            Assert.Matches("^" + Time + "Error :System.InvalidOperationException: boom$", File.ReadAllLines(ActiveFilePath).Last());
        }

        [Fact]
        public void WriteLogAndLogException_WithASource_WriteTheSourceBeforeTheMessage()
        {
            NLogFileLogger logger = Create(EventLevel.Warning, true);
            // Informational is below the Warning level, so this line is filtered out.
            logger.WriteLog("Source: ", EventLevel.Informational, "left out");
            logger.WriteLog("Source: ", EventLevel.Warning, "message");
            logger.LogException("Source: ", new InvalidOperationException("boom"));

            // The first line is the default empty header.
            string[] lines = File.ReadAllLines(ActiveFilePath).Skip(1).ToArray();
            Assert.Equal(2, lines.Length);
            Assert.Matches("^" + Time + "Warn :Source: message$", lines[0]);
            // Here the source sits between the level and the message. FileLogger instead puts it
            // before the timestamp.
            Assert.Matches("^" + Time + "Error :Source: System.InvalidOperationException: boom$", lines[1]);
        }

        [Fact]
        public void WriteLog_PastTheMaximumSize_RollsToAtMostFiveArchives()
        {
            NLogFileLogger logger = Create(EventLevel.Verbose, true);
            // Each message is 0x10000 (65,536) characters. So 16 messages fill about 0x100000 (1
            // MiB), and the 112 writes add up to about 7 MiB. That forces several rollovers, yet
            // only five numbered archives may remain.
            string message = new string('x', 0x10000);
            for (int i = 0; i < 7 * 16; i++)
            {
                logger.WriteLog(EventLevel.Informational, message);
            }

            // The wildcard also matches the active file, so the Where clause drops it before the
            // archives are counted.
            string[] archives = Directory.GetFiles(folder, "app." + DateTime.Now.ToString("yyyyMMdd") + ".*")
                .Where(path => path != ActiveFilePath).ToArray();
            Assert.Equal(5, archives.Length);
            Assert.All(archives, path => Assert.Matches(@"\.\d+$", path));
            Assert.True(new FileInfo(ActiveFilePath).Length <= 0x100000);
        }

        [Fact]
        public void Clean_FlushesWhatIsPendingToTheFile()
        {
            NLogFileLogger logger = Create(EventLevel.Verbose, true);
            logger.WriteLog(EventLevel.Warning, "pending");
            logger.Clean();

            // The file is read right after Clean, so this passes only if Clean pushed the pending
            // line to disk.
            Assert.Matches("^" + Time + "Warn :pending$", File.ReadAllLines(ActiveFilePath).Last());
        }
    }
}
