/*
 * Wraps log4net in static helpers that format a message with string.Format and log it at a chosen
 * level, with or without an exception. StartLogger must run first. It fetches the logger, sets the
 * systemdrive and username context properties, and loads a .log4net XML file from the application
 * folder, watching it for changes. Until that has happened, every call is silently dropped. The
 * three converter classes provide custom pattern tokens, for layouts that register them: the
 * thread name in hex, the bare source file name, and the Windows user name.
 */
using System;
using System.IO;
using System.Security.Principal;

using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Repository;
using log4net.Util;
using log4net.Layout;

namespace WinClientLogin.Logging
{
    using log4net.Core;
    using log4net.Layout.Pattern;
    using WinClientLogin.Common;

    public sealed class HexPatternConverter : PatternLayoutConverter
    {
        protected override void Convert(TextWriter writer, LoggingEvent loggingEvent)
        {
            long num;
            // Numeric thread names become eight hex digits, for example thread 26 prints as
            // 0000001A; named threads print unchanged.
            if (long.TryParse(loggingEvent.ThreadName, out num))
                writer.Write(num.ToString("X8"));
            else
                writer.Write(loggingEvent.ThreadName);
        }
    }

    public sealed class FileNamePatternConverter : PatternLayoutConverter
    {
        protected override void Convert(TextWriter writer, LoggingEvent loggingEvent)
        {
            // Keeps only the file name, so a full path such as C:\src\Login.cs prints as Login.cs.
            writer.Write(Path.GetFileName(loggingEvent.LocationInformation.FileName));
        }
    }

    public sealed class LoggedInUserNameConverter : PatternLayoutConverter
    {
        private static CommonConfiguration config = new CommonConfiguration();
        protected override void Convert(TextWriter writer, LoggingEvent loggingEvent)
        {
            // The user is looked up again on every event rather than once.
            writer.Write(config.LoggedInUserName);
        }
    }
    #region Logger Class
    public class Logger
    {
        /// <summary>
        /// Stays null until StartLogger runs, and Log drops every message while it is null.
        /// </summary>
        private static log4net.Core.ILogger iLogger = null;

        private static string DefaultLoggerName = "WinClientLogin";

        private static readonly Type ThisDeclaringType = typeof(Logger);

        private static CommonConfiguration config = new CommonConfiguration();

        #region Core


        public static void StartLogger(string LoggerName = null)
        {
            // A null or empty name falls back to WinClientLogin; only the first call's name picks
            // the logger, because later calls keep the existing one.
            if (string.IsNullOrEmpty(LoggerName))
                LoggerName = DefaultLoggerName;

            // Get the logger object
            if (iLogger == null)
                iLogger = LogManager.GetLogger(LoggerName).Logger;

            /* Logger configuration */
            // Reset configuration

            LogManager.ResetConfiguration();
            // Set context properties 
            GlobalContext.Properties["systemdrive"] = Path.GetPathRoot(Environment.SystemDirectory + Path.DirectorySeparatorChar);
            // Both properties are set before the config file is loaded, so its patterns and paths
            // can refer to them.
            GlobalContext.Properties["username"] = config.LoggedInUserName;

            // For example, a name of Foo looks for Foo.log4net in the application's base folder,
            // and if that file is missing it uses WinClientLogin.log4net.
            string sConfigfile = System.AppDomain.CurrentDomain.BaseDirectory + "\\" + LoggerName + ".log4net";
            if (!File.Exists(sConfigfile))
            {
                sConfigfile = System.AppDomain.CurrentDomain.BaseDirectory + "\\" + DefaultLoggerName + ".log4net";
            }

            FileInfo configFile = new FileInfo(sConfigfile);
            // With neither file present, log4net stays unconfigured after the reset, so events
            // have nowhere to go.
            if (configFile.Exists)
            {
                // ConfigureAndWatch reloads the file whenever it changes while the process is
                // running.
                XmlConfigurator.ConfigureAndWatch(configFile);
            }
            if (iLogger != null)
            {
                Logger.Info("Logger Started...");
            }
        }

        public static void StopLogger()
        {
            // Logged before shutdown so that the stop message is still written.
            Logger.Info("Logger Stopped.");

            // Shutdown logging
            LogManager.Shutdown();
        }
        #endregion

        #region Logging Functions
        private static void Log(Level level, string message, Exception e)
        {
            if (iLogger != null)
            {
                // Passing Logger's type lets log4net skip these wrapper frames when it works out
                // the caller's location.
                iLogger.Log(ThisDeclaringType, level, message, e);
            }
        }

        public static void Debug(string format, params object[] args)
        {
            // Every message goes through string.Format, so literal braces in the text throw
            // FormatException even when no arguments are passed.
            Log(Level.Debug, string.Format(format, args), null);
        }

        public static void Info(string format, params object[] args)
        {
            Log(Level.Info, string.Format(format, args), null);
        }

        public static void Warn(string format, params object[] args)
        {
            Log(Level.Warn, string.Format(format, args), null);
        }

        public static void Error(string format, params object[] args)
        {
            Log(Level.Error, string.Format(format, args), null);
        }

        // Logging Function for Level.Fatal

        public static void Fatal(string format, params object[] args)
        {
            Log(Level.Fatal, string.Format(format, args), null);
        }


        /***** Overloaded Functions to handle Exceptions ******/
        public static void Debug(Exception e, string format, params object[] args)
        {
            Log(Level.Debug, string.Format(format, args), e);
        }

        public static void Info(Exception e, string format, params object[] args)
        {
            Log(Level.Info, string.Format(format, args), e);
        }

        public static void Warn(Exception e, string format, params object[] args)
        {
            Log(Level.Warn, string.Format(format, args), e);
        }

        public static void Error(Exception e, string format, params object[] args)
        {
            Log(Level.Error, string.Format(format, args), e);
        }

        // Logging Function for Exceptions with Level.Fatal 
        public static void Fatal(Exception e, string format, params object[] args)
        {
            Log(Level.Fatal, string.Format(format, args), e);
        }
        #endregion
    }
    #endregion
}
