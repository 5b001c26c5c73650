/*
 * Tests the iPrint and WinClientLogin logging front ends over log4net, and the paths their
 * CommonConfiguration classes build. Each logging test writes a small log4net config with one
 * MemoryAppender next to the test binaries, starts a logger by that config name, and reads the
 * captured events before stopping the logger. Parallel runs are disabled for the assembly because
 * all tests share log4net's global repository and GlobalContext.
 */
using System;
using System.IO;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using WinClientLogin.Logging;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace iPrint.Tests
{
    public class LoggingTests
    {
        /// <summary>
        /// Writes "&lt;loggerName&gt;.log4net" into the base directory, with a root at level ALL
        /// routed to the appender "mem"; the tests ignore the returned path.
        /// </summary>
        static string ConfigWithMemoryAppender(string loggerName)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, loggerName + ".log4net");
            File.WriteAllText(path, "<log4net><appender name=\"mem\" type=\"log4net.Appender.MemoryAppender\" /><root><level value=\"ALL\" /><appender-ref ref=\"mem\" /></root></log4net>");
            return path;
        }

        static MemoryAppender Memory()
        {
            // Single throws if the repository holds zero or several MemoryAppenders, so the active
            // configuration must be the one just written.
            return LogManager.GetRepository().GetAppenders().OfType<MemoryAppender>().Single();
        }

        [Fact]
        public void J1_MessagesReachTheAppendersOfTheNamedConfiguration()
        {
            ConfigWithMemoryAppender("J1Test");
            iPrint.Logging.Logger.StartLogger("J1Test");
            iPrint.Logging.Logger.Warn("printer {0} is offline", "p1");
            iPrint.Logging.Logger.Error(new InvalidOperationException("boom"), "failed");

            LoggingEvent[] events = Memory().GetEvents();
            iPrint.Logging.Logger.StopLogger();

            // StartLogger writes its own start message first, so the test messages begin at index
            // 1, and Warn formats its arguments like string.Format.
            Assert.Equal("Logger Started...", events[0].RenderedMessage);
            Assert.Equal("printer p1 is offline", events[1].RenderedMessage);
            Assert.Equal(Level.Warn, events[1].Level);
            Assert.Equal("boom", events[2].ExceptionObject.Message);
            // StartLogger publishes "systemdrive" as the root of the temp path's drive, such as
            // "C:\".
            Assert.Equal(Path.GetPathRoot(Path.GetTempPath()), GlobalContext.Properties["systemdrive"]);
        }

        [Fact]
        public void J1_MissingConfigurationFallsBackToTheDefaultFile()
        {
            // No config file exists under this name, so each logger falls back to its default
            // file, which the test recognizes by appender name.
            iPrint.Logging.Logger.StartLogger("NoSuchLogger");
            Assert.Contains(LogManager.GetRepository().GetAppenders(), a => a.Name == "iPrintLogFile");
            iPrint.Logging.Logger.StopLogger();

            WinClientLogin.Logging.Logger.StartLogger("NoSuchLogger");
            Assert.Contains(LogManager.GetRepository().GetAppenders(), a => a.Name == "WinClientLoginLogFile");
            WinClientLogin.Logging.Logger.StopLogger();
        }

        [Fact]
        public void J16_WinClientLoginLoggerWritesThroughItsConverters()
        {
            ConfigWithMemoryAppender("J16Test");
            WinClientLogin.Logging.Logger.StartLogger("J16Test");
            WinClientLogin.Logging.Logger.Info("token for {0}", "alice");
            LoggingEvent[] events = Memory().GetEvents();
            WinClientLogin.Logging.Logger.StopLogger();
            Assert.Equal("token for alice", events.Last().RenderedMessage);

            // Binds the three custom converters to a layout directly, so they are checked without
            // a running logger.
            var layout = new PatternLayout("%hex|%file|%user");
            layout.AddConverter("hex", typeof(HexPatternConverter));
            layout.AddConverter("file", typeof(FileNamePatternConverter));
            layout.AddConverter("user", typeof(LoggedInUserNameConverter));
            layout.ActivateOptions();
            string source = Path.Combine(Path.GetTempPath(), "src", "Login.cs");
            // A numeric thread name is rendered by %hex as eight hex digits (26 = 0x1A gives
            // "0000001A"), %file keeps only the file name, and %user gives Environment.UserName.
            var data = new LoggingEventData { ThreadName = "26", LocationInfo = new LocationInfo("C", "M", source, "1") };
            Assert.Equal("0000001A|Login.cs|" + Environment.UserName, layout.Format(new LoggingEvent(data)));

            // A non-numeric thread name passes through %hex unchanged.
            data.ThreadName = "worker";
            Assert.StartsWith("worker|", layout.Format(new LoggingEvent(data)));
        }
    }

    /// <summary>
    /// Both CommonConfiguration classes derive folders from the temp path's drive root, so "C:\"
    /// gives "C:\NDPS\" and "C:\NDPS\DRVR_TMP\", and report Environment.UserName as the logged-in
    /// user.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void J2_SettingsBuildOnTheSystemDriveAndTheBareUserName()
        {
            var config = new iPrint.CommonConfiguration();
            string root = Path.GetPathRoot(Path.GetTempPath());
            Assert.Equal(root + "NDPS\\", config.IPPDirectory);
            Assert.Equal(root + "NDPS\\DRVR_TMP\\", config.DriverTempDir);
            Assert.Equal(Environment.UserName, config.LoggedInUserName);
            Assert.Equal(Environment.UserName, new WinClientLogin.Common.CommonConfiguration().LoggedInUserName);
        }
    }
}
