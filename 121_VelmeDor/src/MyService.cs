/*
 * Static helpers for the service. Initialize fills each unset GlobalVariables setting from
 * appSettings with fallback defaults, creates a named manual-reset stop event keyed on the engine
 * name, then sets up log4net and logs the effective settings. RunTimeInit prepares each run: it
 * deletes the reboot marker file and loads the hotfix filter list into GlobalVariables. The Ctrl-C
 * handler signals shutdown through GlobalVariables. The last two helpers turn Windows Update
 * result codes into text and query whether the system needs a reboot.
 */
#define DEBUG

#region using directives

using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using System.Threading;
using System.Reflection;

using Topshelf;


using log4net;
using DrareVel;

using WUApiLib;

#endregion using directives


namespace VelmeDor
{
    internal partial class MyService
    {
        #region public/private static methods

        //
        // CancelKeyPress handler
        //
        private static void Console_CancelKeyPress(object sender, ConsoleCancelEventArgs e)
        {
            // Logging or signalling failures are caught and logged as fatal rather than thrown
            // back to the console's cancel-event dispatch.
            try
            {
                log.Info("Ctrl-C detected. Shutting down service");
                GlobalVariables.SignalShutDown(44);
                // Setting Cancel stops the default Ctrl-C termination so the service can shut down
                // through the signalled path. If SignalShutDown throws, this line is skipped and
                // the process ends as usual.
                e.Cancel = true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.Message);
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        //
        // log4net configuration
        //
        private static bool ConfigureLogger()
        {
            // Gives true only when the wrapper reports success. An exception during setup gives
            // false, and nothing is logged because the logger may not exist yet.
            try
            {
                Log4NetWrapper log4Net = new Log4NetWrapper();
                if (!log4Net.ConfigureLog4Net())                // create our logger
                    return false;
                return true;
            }
            catch (Exception)
            {
                // don't bother because the configuration of Log4Net failed
            }
            return false;
        }

        //
        // validate and set intialization values
        //
        private static bool Initialize()
        {
            try
            {
                // Each setting below is read from appSettings only while it has no value, so a
                // value already placed in GlobalVariables wins over the config file.
                if (string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                {
                    GlobalVariables.g_EngineAlias = ConfigurationManager.AppSettings["alias"];
                }

                if (!GlobalVariables.g_bNoDownload.HasValue)
                {
                    // Note the inversion: ALLOW_DOWNLOAD "true" gives g_bNoDownload false.
                    string allowDownload = ConfigurationManager.AppSettings["ALLOW_DOWNLOAD"];
                    try
                    {
                        // bool.Parse accepts "true" or "false" in any case. A missing key (null)
                        // or any other text throws and reaches the fallback below.
                        bool bValue = bool.Parse(allowDownload);
                        GlobalVariables.g_bNoDownload = !bValue;
                    }
                    catch
                    {
                        // A missing or unparsable ALLOW_DOWNLOAD disables downloading.
                        GlobalVariables.g_bNoDownload = true;
                    }
                }

                if (!GlobalVariables.g_bNoReboot.HasValue)
                {
                    string noReboot = ConfigurationManager.AppSettings["NO_REBOOT"];
                    try
                    {
                        bool bValue = bool.Parse(noReboot);
                        GlobalVariables.g_bNoReboot = bValue;
                    }
                    catch
                    {
                        GlobalVariables.g_bNoReboot = false;
                    }
                }

                if (!GlobalVariables.g_bIncludeSuperceded.HasValue)
                {
                    string includeSuperceded = ConfigurationManager.AppSettings["INCLUDE_SUPERCEDED"];
                    try
                    {
                        bool bValue = bool.Parse(includeSuperceded);
                        GlobalVariables.g_bIncludeSuperceded = bValue;
                    }
                    catch
                    {
                        GlobalVariables.g_bIncludeSuperceded = false;
                    }
                }

                if (string.IsNullOrEmpty(GlobalVariables.g_RemotePath))
                {
                    GlobalVariables.g_RemotePath = ConfigurationManager.AppSettings["TEMP_PATH"];
                }
                // Still empty after the TEMP_PATH lookup, so the built-in working folder is used.
                if (string.IsNullOrEmpty(GlobalVariables.g_RemotePath))
                    GlobalVariables.g_RemotePath = @"C:\Pelvatra\VelmeDor";

                if (string.IsNullOrEmpty(GlobalVariables.g_ServiceID))
                {
                    GlobalVariables.g_ServiceID = ConfigurationManager.AppSettings["SERVICE_ID"];
                }

                if (!GlobalVariables.g_MaxRebootWait.HasValue)
                {
                    string maxWait = ConfigurationManager.AppSettings["MAX_REBOOT_WAIT_MINUTES"];
                    try
                    {
                        // Examples: "5" is raised to 10 and "90" stays 90. Text that is
                        // non-numeric, missing, or outside the int range throws, and 360 is used.
                        GlobalVariables.g_MaxRebootWait = int.Parse(maxWait);
                        if (GlobalVariables.g_MaxRebootWait < 10)
                        {
                            GlobalVariables.g_MaxRebootWait = 10;
                        }
                    }
                    catch
                    {
                        GlobalVariables.g_MaxRebootWait = 360;
                    }
                }

                if (!GlobalVariables.g_bNoRemoveService.HasValue)
                {
                    // Missing or invalid DONOT_REMOVE_INSTALLED_SERVICE means false.
                    string noRemove = ConfigurationManager.AppSettings["DONOT_REMOVE_INSTALLED_SERVICE"];
                    try
                    {
                        bool bValue = bool.Parse(noRemove);
                        GlobalVariables.g_bNoRemoveService = bValue;
                    }
                    catch
                    {
                        GlobalVariables.g_bNoRemoveService = false;
                    }
                }


                //
                // Named EventWaitHandle across user sessions
                //
                GlobalVariables.g_eventStop = new EventWaitHandle(false, EventResetMode.ManualReset, @"Global\VelmeDor@" + GlobalVariables.EngineName);

                // All log output in this method comes after this call, once the settings above are
                // final. Its result is not checked here.
                ConfigureLogger();
                log.Info(Utilities.PairValues("AppDomain", AppDomain.CurrentDomain.FriendlyName, 40));
                log.Info(Utilities.PairValues("Product Name", GlobalVariables.ProductName, 40));
                log.Info(Utilities.PairValues("Product Version", string.Format("{0} (Build Version: {1})", GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion), 40));
                // The alias is shown only when it is set and differs from the machine name,
                // ignoring case. Otherwise it is cleared, so alias "BUILD01" on machine "build01"
                // becomes empty for later code.
                if (!string.IsNullOrEmpty(GlobalVariables.g_EngineAlias) &&
                    string.Compare(GlobalVariables.g_EngineAlias, System.Environment.MachineName, true) != 0)
                {
                    log.Info(Utilities.PairValues("Generator Machine Name", System.Environment.MachineName, 40));
                    log.Info(Utilities.PairValues("Generator Alias", GlobalVariables.g_EngineAlias, 40));
                }
                else
                    GlobalVariables.g_EngineAlias = string.Empty;
                // With no remote machine set, the local machine name is reported as the target.
                log.Info(Utilities.PairValues("Target Machine", string.IsNullOrEmpty(GlobalVariables.g_RemoteMachine) ? System.Environment.MachineName : GlobalVariables.g_RemoteMachine, 40));
                // An empty ID, or "{default}" in any letter case, is shown as the default Windows
                // Update service.
                if (string.IsNullOrEmpty(GlobalVariables.g_ServiceID) || GlobalVariables.g_ServiceID.ToLower() == "{default}")
                {
                    log.Info(Utilities.PairValues("Windows Update Service", "Default", 40));
                }
                else
                {
                    log.Info(Utilities.PairValues("Windows Update Service", GlobalVariables.g_ServiceID, 40));
                }
                if (!string.IsNullOrEmpty(GlobalVariables.g_RemoteUser))
                {
                    log.Info(Utilities.PairValues("Connect As User", GlobalVariables.g_RemoteUser, 40));
                }

                log.Info(Utilities.PairValues("Working Folder", GlobalVariables.g_RemotePath, 40));
                // These nullable flags were all given values above, so the comparisons reflect the
                // parsed or default settings.
                log.Info(Utilities.PairValues("Install Downloaded ONLY", ((GlobalVariables.g_bNoDownload == false) ? "No" : "Yes"), 40));
                log.Info(Utilities.PairValues("Ignore Reboot", ((GlobalVariables.g_bNoReboot == true) ? "Yes" : "No"), 40));
                log.Info(Utilities.PairValues("Include Potentially Superceded Updates", ((GlobalVariables.g_bIncludeSuperceded == true) ? "Yes" : "No"), 40));

                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        //
        // Runtime initializations
        //
        private static bool RunTimeInit()
        {
            try
            {
                // A leftover reboot marker is removed at the start of each run so it is not
                // mistaken for a reboot request from this run.
                string rebootFile = RebootFilePath;
                if (File.Exists(rebootFile))
                    File.Delete(rebootFile);

                // The map is rebuilt on every run. Each entry maps the pattern text to true for a
                // regex, false for wildcards, or null for a plain ID.
                GlobalVariables.g_ApplyHotifixes = new Dictionary<string, bool?>();
                // A missing or unreadable hotfix file is swallowed by the inner catch, leaving the
                // map empty so the run still proceeds.
                try
                {
                    List<string> lst = File.ReadAllLines(ApplyHotfixesFilePath).ToList();
                    // An exact first line of "*** EXCLUDE ***" turns the list into exclusions and
                    // is dropped before parsing. An empty file yields null here and no change.
                    if (lst.FirstOrDefault() == "*** EXCLUDE ***")
                    {
                        GlobalVariables.g_bExcludeApplyHotfixes = true;
                        lst.RemoveAt(0);
                    }
                    foreach (var hotfixID in lst)
                    {
                        string value;
                        bool? isRegExpr;
                        // Example: "KB50.* (regex)" gives key "KB50.*" with true, and "KB5??
                        // (wildcards)" gives "KB5??" with false. Plain lines are kept untrimmed. A
                        // repeated key takes the type from its last line.
                        if (hotfixID.EndsWith(" (regex)"))
                        {
                            isRegExpr = true;
                            value = hotfixID.Substring(0, hotfixID.Length - " (regex)".Length).Trim();
                        }
                        else if (hotfixID.EndsWith(" (wildcards)"))
                        {
                            isRegExpr = false;
                            value = hotfixID.Substring(0, hotfixID.Length - " (wildcards)".Length).Trim();
                        }
                        else
                        {
                            isRegExpr = new bool?();
                            value = hotfixID;
                        }
                        GlobalVariables.g_ApplyHotifixes[value] = isRegExpr;
                    }
                }
                catch
                {
                }

                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        //
        // convert the InstallationResult enum value to a string for display
        //
        private static string InstallationResultToText(int result)
        {
            // Only four result codes have names. orcAborted reads as "Cancelled", and any other
            // value, such as not-started or in-progress, yields "Unexpected (n)" with the raw
            // number.
            switch (result)
            {
                case (int)OperationResultCode.orcSucceeded:
                    return "Succeeded";
                case (int)OperationResultCode.orcSucceededWithErrors:
                    return "Succeeded with errors";
                case (int)OperationResultCode.orcFailed:
                    return "Failed";
                case (int)OperationResultCode.orcAborted:
                    return "Cancelled";
                default:
                    return string.Format("Unexpected ({0})", result);
            }
        }

        //
        // query the System Reboot status in a simple method that also supports older Windows versions
        //
        private static bool SystemRebootRequired()
        {
            try
            {
                // The SystemInfo COM object is created from its ProgID and RebootRequired is read
                // through dynamic binding. An unknown ProgID makes GetTypeFromProgID return null,
                // so CreateInstance throws and the catch below answers false.
                Type type = Type.GetTypeFromProgID("Microsoft.Update.SystemInfo");
                dynamic systemInfo = Activator.CreateInstance(type);
                return systemInfo.RebootRequired;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Failed to determine System Reboot status ({0})", ex.ExceptionSimpleToString());
                // If an exception is thrown, assume no reboot is needed
                return false;
            }
        }
        #endregion public/private static methods
    }
}
