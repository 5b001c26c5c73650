/*
 * Wraps one log4net logger behind static calls. StartLogger binds the logger, publishes the system
 * drive and user name as global properties, then loads an XML configuration from the executable's
 * directory. Every level method formats its text and passes it through the private Log method,
 * which drops messages until StartLogger has run. StopLogger writes a last message and shuts
 * log4net down.
 */
using log4net;
using log4net.Config;
using log4net.Core;
using System;
using log4net.Util;
using System.IO;

namespace iPrint.Logging
{
    public class Logger
    {
        private static String DefaultLoggerName = "iPrintLogger";

        private static readonly Type ThisDeclaringType = typeof(Logger);

        private static ILogger iLogger;

        private static CommonConfiguration config = new CommonConfiguration();


        public static void StartLogger(String LoggerName = null)
        {

            if (String.IsNullOrEmpty(LoggerName))
            {
                LoggerName = Logger.DefaultLoggerName;
            }

            // The logger is bound only on the first call, so a later call with another name still
            // logs through the first logger while loading that name's configuration.
            if (Logger.iLogger == null)
            {
                Logger.iLogger = log4net.LogManager.GetLogger(LoggerName).Logger;
            }
            // Clears any earlier configuration so the file chosen below replaces it instead of
            // adding to it.
            log4net.LogManager.ResetConfiguration();

            // Set before the configuration is read, so properties it refers to already have these
            // values.
            GlobalContext.Properties["systemdrive"] = Path.GetPathRoot(System.Environment.SystemDirectory + Path.DirectorySeparatorChar);
            GlobalContext.Properties["username"] = config.LoggedInUserName;

            String Applog4netFile = AppDomain.CurrentDomain.BaseDirectory + "\\" + LoggerName + ".log4net";

            // With LoggerName "Spooler" this looks for Spooler.log4net, then iPrintLogger.log4net;
            // if neither exists nothing is configured after the reset, so messages reach no
            // appender.
            if (File.Exists(Applog4netFile) == false)
            {
                Applog4netFile = AppDomain.CurrentDomain.BaseDirectory + "\\" + Logger.DefaultLoggerName + ".log4net";
            }

            FileInfo fileInfo = new FileInfo(Applog4netFile);

            if (fileInfo.Exists == true)
            {
                // Reloads the configuration whenever the file changes while running.
                XmlConfigurator.ConfigureAndWatch(fileInfo);
            }
            
            if (Logger.iLogger != null)
            {
                Logger.Info("Logger Started...");                   
            }
        }

        public static void StopLogger()
        {
            // Written before Shutdown, since Shutdown closes the appenders.
            Logger.Info("Logger Stopped.");
            log4net.LogManager.Shutdown();
        }

        private static void Log(Level level, String message, Exception e)
        {
            if (Logger.iLogger != null)
            {

                // Passing this type lets log4net skip Logger's own frames when recording caller
                // location.
                Logger.iLogger.Log(ThisDeclaringType,
                                  level,
                                  message,
                                  e);                
            }
        }

        //-------------------
        // Convenient methods
        //-------------------

        public static void Debug(String format, params Object[] args)
        {
            // String.Format runs even when the level is disabled and throws on unescaped braces or
            // missing arguments.
            Logger.Log(Level.Debug, String.Format(format, args), null);
        }

        public static void Info(String format, params Object[] args)
        {
            Logger.Log(Level.Info, String.Format(format, args), null);
        }

        public static void Warn(String format, params Object[] args)
        {
            Logger.Log(Level.Warn, String.Format(format, args), null);
        }

        public static void Error(String format, params Object[] args)
        {
            Logger.Log(Level.Error, String.Format(format, args), null);
        }

        public static void Fatal(String format, params Object[] args)
        {
            Logger.Log(Level.Fatal, String.Format(format, args), null);
        }

        public static void Debug(Exception e, String format, params Object[] args)
        {
            Logger.Log(Level.Debug, String.Format(format, args), e);
        }

        public static void Info(Exception e, String format, params Object[] args)
        {
            Logger.Log(Level.Info, String.Format(format, args), e);
        }

        public static void Warn(Exception e, String format, params Object[] args)
        {
            Logger.Log(Level.Warn, String.Format(format, args), e);
        }

        public static void Error(Exception e, String format, params Object[] args)
        {
            Logger.Log(Level.Error, String.Format(format, args), e);
        }

        public static void Fatal(Exception e, String format, params Object[] args)
        {
            Logger.Log(Level.Fatal, String.Format(format, args), e);
        }
    }
}
