/*
 * Shuts down or restarts a local or remote Windows computer as an alert action, by running
 * SHUTDOWN.exe with switches built from its properties. It waits for the tool to exit, then logs
 * the exit code and the tool's standard output and error streams. It returns true only when the
 * exit code is 0; a launch failure or any exception returns false.
 */
using AAMCommon;
using DrareVel;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace BrabeNor
{
    public class Reboot : PelvatraAlert
    {
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string Computer { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Sent as "/t" seconds only when positive. Zero or a negative value leaves the switch out.
        /// </summary>
        public int Timeout { get; set; }
        /// <summary>
        /// True selects "/r" (restart), false selects "/s" (shutdown).
        /// </summary>
        public bool bReboot { get; set; }
        /// <summary>
        /// Adds "/f", which forces running applications to close.
        /// </summary>
        public bool bForceCloseApplications { get; set; }
        /// <summary>
        /// Always false: the tool is run and waited on within FireAlert itself.
        /// </summary>
        public bool IsLongRunning()
        {
            return false;
        }

        public bool FireAlert(IsShuttingDownCallback shuttingdown, GetAGVarCallback fnGetAGVar, GetCMDBXVarCallback fnGetCMDBXVar, GetCMDBXExtraVarCallback fnGetCMDBXExtraVar, LogLineCallback logger = null, object data = null)
        {
            try
            {
                // Example: force true, reboot true, Timeout 60, Computer srv1 and no message give
                // " /f /r /t 60 /m "\\srv1"", which the TrimStart below turns into "/f /r /t 60 /m
                // "\\srv1"".
                string args = "";
                if (bForceCloseApplications)
                {
                    args += " /f";
                }
                if (bReboot)
                {
                    args += " /r";
                }
                else
                {
                    args += " /s";
                }
                if (Timeout > 0)
                {
                    args += string.Format(" /t {0}", Timeout);
                }
                if (!string.IsNullOrEmpty(Computer))
                {
                    // Embedded quotes are doubled so the name stays inside one quoted argument.
                    args += string.Format(" /m \"\\\\{0}\"", Computer.Replace("\"", "\"\""));
                }
                else
                {
                    // With no "/m" the tool acts on the local machine. The name is stored only for
                    // the exit-code log lines, but it is written to the property, so a later call
                    // on this object sends "/m" with that name.
                    Computer = Environment.MachineName;
                }
                if (!string.IsNullOrEmpty(Message))
                {
                    // Quotes in the message are doubled the same way as in the computer name.
                    args += string.Format(" /c \"{0}\"", Message.Replace("\"", "\"\""));
                }
                // Removes the leading space that the first switch added.
                args = args.TrimStart(' ');

                using (Process myProcess = new Process())
                {
                    // Must be false for the standard output and error redirection below to work.
                    myProcess.StartInfo.UseShellExecute = false;
                    myProcess.StartInfo.FileName = "SHUTDOWN.exe";
                    myProcess.StartInfo.Arguments = args;

                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, string.Format("Shutdown: {0}", args));

                    myProcess.StartInfo.RedirectStandardOutput = true;
                    myProcess.StartInfo.RedirectStandardError = true;

                    try
                    {
                        myProcess.Start();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogMessage(logger, data, OmegaErrLevel.ERROR, string.Format("Failed to start {0} ({1})", myProcess.StartInfo.FileName, ex.Message));
                        return false;
                    }

                    // Both streams are read only after the process exits, stdout first and then
                    // stderr.
                    myProcess.WaitForExit();
                    if (myProcess.ExitCode != 0)
                    {
                        // A non-zero exit is logged as an error, and exit code 0 as information.
                        Logger.LogMessage(logger, data, OmegaErrLevel.ERROR, string.Format("SHUTDOWN.EXE ({0}) returns with exit code: {1}", Computer, myProcess.ExitCode));
                    }
                    else
                    {
                        Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, string.Format("SHUTDOWN.EXE ({0}) returns with exit code: {1}", Computer, myProcess.ExitCode));
                    }
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, "---------------- Standard Output ----------------");
                    bool bStdOut = false;
                    using (StreamReader stdout = myProcess.StandardOutput)
                    {
                        while (true)
                        {
                            string line = stdout.ReadLine();
                            if (line == null)
                            {
                                break;
                            }
                            Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, line);
                            bStdOut = true;
                        }
                    }
                    if (!bStdOut)
                    {
                        // Logged when the tool wrote nothing to standard output.
                        Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, "None");
                    }
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, "---------------- Standard Error ----------------");
                    bool bStdErr = false;
                    using (StreamReader stderr = myProcess.StandardError)
                    {
                        while (true)
                        {
                            string line = stderr.ReadLine();
                            if (line == null)
                            {
                                break;
                            }
                            Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, line);
                            bStdErr = true;
                        }
                    }
                    if (!bStdErr)
                    {
                        Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, "None");
                    }

                    return myProcess.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                // Logged to log4net with its trace and forwarded as CRITICAL when a logger was
                // given, then false is returned.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                logger?.Invoke(OmegaErrLevel.CRITICAL, ex.ExceptionToString(), data);
            }
            return false;
        }
    }
}
