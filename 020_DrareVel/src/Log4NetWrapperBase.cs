/*
 * Sets up log4net in code on the root logger of the default repository, for products that subclass
 * this base and supply their name and version. ConfigureLog4Net adds a size-rolling main log file
 * unless the caller asks for console output only. It can also add a warnings-only "important"
 * file, and it always adds a colored console appender with a plain-console fallback. It then opens
 * the root to all levels and reads the duplicate-suppression settings from app settings. The
 * protected virtual getters supply the path, roll sizes, level and engine name. ShutdownLog4Net
 * removes the appenders so a later ConfigureLog4Net builds them again.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;

namespace DrareVel
{
    using log4net;
    using log4net.Appender;
    using log4net.Config;
    using log4net.Repository.Hierarchy;
    using log4net.Layout;
    using log4net.Core;

    public abstract class Log4NetWrapperBase
    {
        /// <summary>
        /// Subclasses must supply these; nothing in this class calls them.
        /// </summary>
        public abstract string GetProductName();
        public abstract string GetProductVersion();
        /// <summary>
        /// SetSuppressLogLineSeconds sets these during configuration. Until then they hold these
        /// defaults, and LogLineCacheSize keeps 10 when DEBUG_LEVEL is all or debug.
        /// </summary>
        public int IgnoreDuplicateSeconds { get; set; } = 0;
        public int LogLineCacheSize { get; set; } = 10;

        public virtual bool ConfigureLog4Net(bool bConsoleOnly = false, string importantTxtFile = null, bool bUseImportantTimestamp = false, bool bNewImportantFile = true, bool bUseUnicode = false)
        {
            Utilities.ConfigureSecurityProtocol();
            try
            {
                Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository();
                // If the root logger already has appenders, the method returns true without
                // changes, so repeated calls add no duplicates. After ShutdownLog4Net clears the
                // appenders, a fresh configuration can run.
                if (hierarchy.Root.Appenders?.Count > 0) return true;
                
                if (!bConsoleOnly)
                {
                    // The EngineName property used by this pattern is filled only at the end of
                    // this method, through GlobalContext.
                    PatternLayout patternLayout = new IndentationPatternLayout();
                    patternLayout.ConversionPattern = "%date{ddd, d MMM yyyy HH:mm:ss.fff} %property{EngineName} %username %indentation%message%newline%exception";
                    patternLayout.ActivateOptions();

                    // The appender is handed this wrapper instance. Size-based rolling with
                    // StaticLogFileName keeps writing to one fixed file name and keeps up to
                    // GetMaxSizeRollBackups older files.
                    ArgentRollingFileAppender fileAppender = new ArgentRollingFileAppender(this);

                    fileAppender.Name = "FileAppender";
                    fileAppender.File = GetLogFilePath();
                    fileAppender.Layout = patternLayout;
                    fileAppender.MaxSizeRollBackups = GetMaxSizeRollBackups();
                    fileAppender.MaximumFileSize = GetMaximumFileSize();
                    fileAppender.RollingStyle = RollingFileAppender.RollingMode.Size;
                    fileAppender.StaticLogFileName = true;
                    // Only this appender's threshold filters by DEBUG_LEVEL, because the root
                    // level is set to All further down.
                    fileAppender.Threshold = GetLogLevel();
                    // MinimalLock keeps the file open only during each write, so other processes
                    // can open it between writes, at the cost of speed.
                    fileAppender.LockingModel = new FileAppender.MinimalLock();
                    if (bUseUnicode) fileAppender.Encoding = Encoding.Unicode;

                    fileAppender.ActivateOptions();

                    hierarchy.Root.AddAppender(fileAppender);
                }

                // Create new appender just for important information
                if (!string.IsNullOrEmpty(importantTxtFile))
                {
                    string txtFileName;
                    // A relative name is placed in the main log file's directory, which is
                    // computed even when bConsoleOnly skipped the main file appender. For example,
                    // "important.txt" with the default path ends up in LOGS.
                    if (Path.IsPathRooted(importantTxtFile))
                        txtFileName = importantTxtFile;
                    else
                        txtFileName = Path.Combine(Path.GetDirectoryName(GetLogFilePath()), importantTxtFile);
                    string dir = Path.GetDirectoryName(txtFileName);
                    if (!Directory.Exists(dir))
                    {
                        Utilities.MyCreateDirectory(dir);
                    }
                    // If the delete fails, the failure is ignored and the old file stays in place.
                    if (bNewImportantFile)
                    {
                        //Only add file if it does not exist.  Date/time added on named file so should not exist for first run.
                        if (File.Exists(txtFileName))
                            try
                            {
                                File.Delete(txtFileName);
                            }
                            catch
                            {

                            }
                    }
                    PatternLayout txtPatternLayout = new IndentationPatternLayout();
                    // Without a timestamp only the message and any exception are written, with no
                    // date, engine or user prefix.
                    if (bUseImportantTimestamp)
                    {
                        txtPatternLayout.ConversionPattern = "%date{ddd, d MMM yyyy HH:mm:ss.fff} %property{EngineName} %username %indentation%message%newline%exception";
                    }
                    else
                    {
                        txtPatternLayout.ConversionPattern = "%message%newline%exception";
                    }
                    txtPatternLayout.ActivateOptions();

                    RollingFileAppender txtFileAppender = new RollingFileAppender();

                    txtFileAppender.Name = "FileAppender";
                    txtFileAppender.File = txtFileName;
                    txtFileAppender.Layout = txtPatternLayout;
                    txtFileAppender.MaxSizeRollBackups = GetMaxSizeRollBackups();
                    txtFileAppender.MaximumFileSize = GetMaximumFileSize();
                    txtFileAppender.RollingStyle = RollingFileAppender.RollingMode.Size;
                    txtFileAppender.StaticLogFileName = true;
                    // Only Warn and above reach the important file, whatever DEBUG_LEVEL says.
                    txtFileAppender.Threshold = Level.Warn;
                    txtFileAppender.LockingModel = new FileAppender.MinimalLock();

                    txtFileAppender.ActivateOptions();

                    hierarchy.Root.AddAppender(txtFileAppender);
                }

                // The console layout writes only the message, and no threshold is set on the
                // console appender.
                PatternLayout consolePatternLayout = new IndentationPatternLayout();
                consolePatternLayout.ConversionPattern = "%message%newline";
                consolePatternLayout.ActivateOptions();

                ColoredConsoleAppender consoleAppender = new ColoredConsoleAppender();
                consoleAppender.Name = "ColoredConsoleAppender";
                consoleAppender.Layout = consolePatternLayout;

                ColoredConsoleAppender.LevelColors errorColors = new ColoredConsoleAppender.LevelColors();
                errorColors.ForeColor = ColoredConsoleAppender.Colors.Red;
                errorColors.Level = Level.Error;
                consoleAppender.AddMapping(errorColors);

                ColoredConsoleAppender.LevelColors warnColors = new ColoredConsoleAppender.LevelColors();
                warnColors.ForeColor = ColoredConsoleAppender.Colors.Yellow;
                warnColors.Level = Level.Warn;
                consoleAppender.AddMapping(warnColors);

                ColoredConsoleAppender.LevelColors infoColors = new ColoredConsoleAppender.LevelColors();
                infoColors.ForeColor = ColoredConsoleAppender.Colors.White;
                infoColors.Level = Level.Info;
                consoleAppender.AddMapping(infoColors);

                ColoredConsoleAppender.LevelColors debugColors = new ColoredConsoleAppender.LevelColors();
                debugColors.ForeColor = ColoredConsoleAppender.Colors.Green;
                debugColors.Level = Level.Debug;
                consoleAppender.AddMapping(debugColors);

                try
                {
                    // ActivateOptions is where the Windows console API is first touched. If its
                    // entry point is missing, a plain ConsoleAppender with the same name and
                    // layout is added instead.
                    consoleAppender.ActivateOptions();
                    hierarchy.Root.AddAppender(consoleAppender);
                }
                catch (EntryPointNotFoundException)
                {
                    // No Windows console API (Mono on Linux): plain console output.
                    ConsoleAppender plainAppender = new ConsoleAppender() { Name = consoleAppender.Name, Layout = consolePatternLayout };
                    plainAppender.ActivateOptions();
                    hierarchy.Root.AddAppender(plainAppender);
                }

                // With the root at All, every event reaches the appenders, so their thresholds
                // alone decide what is written.
                hierarchy.Root.Level = Level.All;
                hierarchy.Configured = true;
                GlobalContext.Properties["EngineName"] = GetEngineName();

                SetSuppressLogLineSeconds();
            }
            catch (Exception ex)
            {
                // Any failure writes the error to the console and returns false; appenders added
                // before the failure stay attached.
                Console.WriteLine("*** Could not configure application logger. Exception: {0}", ex.ExceptionToString());
                return false;
            }
            return true;
        }
        public void ShutdownLog4Net()
        {
            try
            {
                // Any exception while removing appenders is swallowed, so shutdown never throws.
                Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository();
                hierarchy.Root.RemoveAllAppenders();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// This method reads DEBUG_LEVEL first. For all or debug it returns early, before the cache
        /// setting is read.
        /// </summary>
        protected virtual void SetSuppressLogLineSeconds()
        {
            // Turn off suppression of repeated debug lines.
            // For per-task debug logging, more information is better and disk IO is not an issue
            string sDebugLevel = ConfigurationManager.AppSettings["DEBUG_LEVEL"] ?? string.Empty;
            string slc = sDebugLevel.ToLower();
            if (slc == "all" || slc == "debug")
            {
                IgnoreDuplicateSeconds = 0;
                return;
            }
            // Off, 30, Default, Disabled, 0-600
            // Default to 30 seconds repression
            sDebugLevel = ConfigurationManager.AppSettings["SUPPRESS_REPEATED_LOG_SECONDS"];
            // A missing value or "default" gives 30. "disabled", "off" or any other non-integer
            // gives 0. Integers of 600 or more become 600 and smaller ones are kept, so "900"
            // gives 600 and "45" gives 45.
            if (string.IsNullOrEmpty(sDebugLevel) || sDebugLevel.ToLower() == "default")
            {
                IgnoreDuplicateSeconds = 30;
            }
            else if (sDebugLevel.ToLower() == "disabled" || !int.TryParse(sDebugLevel, out int iSupressSeconds))
            {
                IgnoreDuplicateSeconds = 0;
            }
            else
            {
                if (iSupressSeconds >= 600)
                    IgnoreDuplicateSeconds = 600;
                else
                    IgnoreDuplicateSeconds = iSupressSeconds;
            }
            // Off, 1-300, Default, Disabled
            // Default to 100 logging lines in cache, plus default IgnoreDuplicateSeconds of 30 seconds to
            sDebugLevel = ConfigurationManager.AppSettings["SUPPRESS_REPEATED_LOG_CACHE"];
            // This follows the same pattern as the seconds setting: a missing value or "default"
            // gives 100, "disabled" or a non-integer gives 0, and values are capped at 300, so
            // "500" gives 300.
            if (string.IsNullOrEmpty(sDebugLevel) || sDebugLevel.ToLower() == "default")
            {
                LogLineCacheSize = 100;
            }
            else if (sDebugLevel.ToLower() == "disabled" || !int.TryParse(sDebugLevel, out int iSupressSeconds))
            {
                LogLineCacheSize = 0;
            }
            else
            {
                if (iSupressSeconds >= 300)
                    LogLineCacheSize = 300;
                else
                    LogLineCacheSize = iSupressSeconds;
            }
        }

        protected virtual string GetEngineName()
        {
            return Environment.MachineName;
        }

        protected virtual string GetLogFilePath()
        {
            try
            {
                // An entry assembly named Engine.exe gives "LOGS\Engine_Log.txt". If there is no
                // entry assembly, the resulting exception falls back to the fixed name.
                return "LOGS\\" + Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location) + "_Log.txt";
            }
            catch
            {
                return "LOGS\\Log.txt"; // maybe for unit testing
            }
        }

        protected virtual int GetMaxSizeRollBackups()
        {
            return 5;
        }

        protected virtual string GetMaximumFileSize()
        {
            // This is a size string that log4net's MaximumFileSize setter parses.
            return "5MB";
        }

        protected virtual Level GetLogLevel()
        {
            // This reads the same DEBUG_LEVEL key as SetSuppressLogLineSeconds,
            // case-insensitively. It expects "warning", not "warn"; a missing or unknown value
            // means Info.
            switch ((ConfigurationManager.AppSettings["DEBUG_LEVEL"] ?? string.Empty).ToLower())
            {
                case "all":   return Level.All;    // This does not cause any more detailed information to be logged
                case "debug": return Level.Debug;
                case "info":  return Level.Info;
                case "warning": return Level.Warn;
                case "error": return Level.Error;
                case "fatal": return Level.Fatal;
                default:      return Level.Info;
            }
        }

        public virtual void ExtraLog(LoggingEvent loggingEvent)
        {
            // Placeholder to give the flexibility of saving more log data or non-text logging.
        }

        public virtual bool IsServiceCode()
        {
            return false;
        }

        public virtual bool SkipHeader(string fileName)
        {
            // Placeholder for overriding so that engine-options screen shows
            // an otherwise-hidden header in the importantinfo.txt log file.
            return false;
        }
    }
}
