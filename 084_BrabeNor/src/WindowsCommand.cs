/*
 * Runs a local program as an alert action and turns its result into a success flag. With bNoLog
 * set, it starts the process directly without capturing output, waiting either in one block or in
 * one-second steps that also poll the shutdown callback. Otherwise it hands the run to
 * Utilities.RunProcessAndRedirectOutput, which writes output into a temporary file that is then
 * logged line by line. Both paths fill the same locals (success, exit code, timed-out and
 * terminated flags, error text), and a common block turns them into log lines and the return
 * value. The temporary file is created up front and deleted in finally.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;
using System.IO;
using log4net;
using AAMCommon;
using DrareVel;
using System.Reflection;
using System.ServiceProcess;

namespace BrabeNor
{
    public class WindowsCommand : PelvatraAlert
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);       // Logging

        // This is an advisory timeout above which the invocation is considered potential long-running
        // For user 'expected' long-running, that should be indicated using the checkbox in the alert configuration
        const int LongRunningTimeout = 30;              // In seconds.

        /// <summary>
        /// Environment variables in the name are expanded before running in both paths; the log
        /// messages show the unexpanded name.
        /// </summary>
        public string FileName { get; set; }
        public string Arguments { get; set; }
        public bool bNoLog { get; set; }
        /// <summary>
        /// Zero or negative makes FireAlert wait LongRunningTimeout seconds.
        /// </summary>
        public int Timeout { get; set; }        // In seconds. Langer than 30 seconds will be considered as long-running

        /// <summary>
        /// Gathers every message routed to PSLogger. It grows across calls, and nothing in this
        /// class clears it.
        /// </summary>
        public List<string> messages = new List<string>();
        /// <summary>
        /// Fallback used when FireAlert gets no logger. It records the text in messages and writes
        /// it to log4net at a level matching the severity; data is ignored.
        /// </summary>
        private void PSLogger(OmegaErrLevel severity, string message, object data)
        {
            messages.Add(message);
            switch (severity)
            {
                case OmegaErrLevel.CRITICAL:
                    log.Fatal(message);
                    break;

                case OmegaErrLevel.ERROR:
                    log.Error(message);
                    break;

                case OmegaErrLevel.WARNING:
                    log.Warn(message);
                    break;

                default:
                    log.Info(message);
                    break;
            }
        }

        public bool IsLongRunning()
        {
            // A Timeout of 60 reports true; 30 or an unset 0 reports false.
            return Timeout > LongRunningTimeout;
        }

        public bool FireAlert(IsShuttingDownCallback shuttingdown, GetAGVarCallback fnGetAGVar, GetCMDBXVarCallback fnGetCMDBXVar, GetCMDBXExtraVarCallback fnGetCMDBXExtraVar, LogLineCallback logger = null, object data = null)
        {
            // Created before the try so the finally can delete it. It exists as an empty file from
            // here on, even when bNoLog leaves it unused.
            string outputFile = Path.GetTempFileName();
            // A Timeout of 0 waits 30 seconds; a Timeout of 90 waits 90.
            int timeoutSeconds = Timeout > 0 ? Timeout : LongRunningTimeout;
            try
            {
                bool bSuccess = true;
                int iExitCode = 0;
                bool bTerminated = false;
                bool bTimedout = false;
                string strErrMessage = string.Empty;

                if (bNoLog)
                {
                    // Use process created by Process.Start()

                    try
                    {
                        using (Process process = new Process())
                        {
                            process.StartInfo.FileName = System.Environment.ExpandEnvironmentVariables(FileName);
                            process.StartInfo.Arguments = Arguments;
                            process.StartInfo.UseShellExecute = false;

                            process.Start();       // Not WaitForExit() because we also want to capture Output/Error

                            if (shuttingdown == null)       // NOTE: 23 March 2024. For no-log, we don't support termination for rollup or service stopping
                            {
                                // With no shutdown callback, one blocking wait covers the whole
                                // timeout: 30 seconds becomes 30000 ms.
                                bTimedout = !process.WaitForExit(timeoutSeconds * 1000);
                                if (!bTimedout)
                                    iExitCode = process.ExitCode;
                            }
                            else
                            {
                                // We can break on service is shutting because callback is sent
                                bTimedout = true;       // If we don't see that process exited at end of all loops, it means we reach timeout
                                // Waits at most timeoutSeconds one-second slices. Between slices
                                // it asks the shutdown callback, so a stop request is seen within
                                // about a second.
                                for (int i = 0; i < timeoutSeconds; i++)
                                {
                                    if (process.WaitForExit(1000))
                                    {
                                        iExitCode = process.ExitCode;
                                        bTimedout = false;
                                        break;
                                    }

                                    // Check per 1 seconds whether the service is shutting down. If so, terminate the process
                                    if (shuttingdown(0))
                                    {
                                        process.Kill();
                                        // Fixed exit code recorded for a process killed on
                                        // shutdown; bTerminated is what the later logging checks.
                                        iExitCode = 9999;
                                        bTerminated = true;
                                        bTimedout = false;
                                        break;
                                    }
                                }
                            }

                            // Both wait paths leave bTimedout set only when the process is still
                            // running at the end. The kill can throw InvalidOperationException if
                            // the process exits in the meantime, which is ignored.
                            if (bTimedout)
                            {
                                try { process.Kill(); }
                                catch (InvalidOperationException) { }
                            }
                        }
                    }
                    catch (Exception ex1)
                    {
                        // Start failures, for example a missing executable, become a logged error
                        // and a false result instead of reaching the outer catch.
                        bSuccess = false;
                        strErrMessage = string.Format("Exception: {0}", ex1.ExceptionSimpleToString());
                    }
                }
                else
                {
                    // NOTE: Relative path is with respect to AAMSchedulerSvc.exe folder

                    bSuccess = Utilities.RunProcessAndRedirectOutput(Environment.ExpandEnvironmentVariables(this.FileName), this.Arguments, timeoutSeconds, outputFile, out iExitCode, out bTimedout, out strErrMessage);
                }

                // From here both paths are handled alike; only the output-file step below depends
                // on bNoLog.
                if (!bSuccess)
                {
                    Logger.LogMessage(logger ?? this.PSLogger, data, OmegaErrLevel.ERROR, strErrMessage);
                }
                else
                {
                    // Checked before the timeout, because a shutdown kill clears bTimedout.
                    if (bTerminated)
                        Logger.LogMessage(logger, data, OmegaErrLevel.ERROR, string.Format("Process '{0}' is terminated because service is shutting down", FileName));
                    else if (bTimedout)
                    {
                        Logger.LogMessage(logger ?? this.PSLogger, data, OmegaErrLevel.ERROR, string.Format("Process '{0}' is terminated because of timeout", FileName));
                        bSuccess = false;
                    }
                    else
                    {
                        Logger.LogMessage(logger ?? this.PSLogger, data, OmegaErrLevel.INFORMATIONAL, string.Format("Process '{0}' returns with exit code: {1}", FileName, iExitCode));
                        // A normal exit succeeds only with exit code 0; any other code is logged
                        // and returns false.
                        bSuccess = (iExitCode == 0);
                    }
                }

                // Only the redirected path writes to the temporary file, so only it has output to
                // log.
                if (!bNoLog)
                {
                    try
                    {
                        // If the program wrote nothing, the file is still empty and only the
                        // header line is logged.
                        string[] lines = File.ReadAllLines(outputFile);

                        Logger.LogMessage(logger ?? this.PSLogger, data, OmegaErrLevel.INFORMATIONAL, "---------------- Standard Output Or Error ----------------");
                        foreach (string l in lines)
                            Logger.LogMessage(logger ?? this.PSLogger, data, OmegaErrLevel.INFORMATIONAL, l);
                    }
                    catch
                    {
                        // Any read failure is reduced to this single line and does not change the
                        // result.
                        Logger.LogMessage(logger ?? this.PSLogger, data, OmegaErrLevel.INFORMATIONAL, "*** No Standard Output Or Error ***");
                    }
                }

                return bSuccess;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                if (logger != null)
                    logger(OmegaErrLevel.CRITICAL, ex.ExceptionToString(), data);
            }
            finally
            {
                // Runs on every path, including the early returns; a failed delete is ignored.
                try { File.Delete(outputFile); }
                catch { }
            }
            return false;
        }
    }
}
