/*
 * Applies the relator operation chosen in GlobalVariables.g_relator_operation to the relators
 * named by GlobalVariables.g_value, and adds startup checks and audit wiring for the command-line
 * tool. SetRelators follows one of two paths. RESTORE_ENGINE, CROSS_CHECK, CROSS_CHECK_AND_SYNC,
 * LIST and TURN_ON_RELATOR resolve the names into a comma list and run PelvatraOmegaBKU.exe once
 * per backup node in g_nodes. Every other operation loads matching relator rows, edits them,
 * refreshes the record header and checksum, then saves and logs a user event per relator.
 * DetermineEngineAlias derives an alias from the install folder name, the two Test methods reject
 * the caller by throwing MyUserException, and GetDbAuditUser builds an audit user whose save
 * callback is SaveAuditLogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Configuration;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Web;
using System.Data;
using System.Net.NetworkInformation;
using System.Management.Automation.Runspaces;
using Newtonsoft.Json;
using Microsoft.CSharp;
using System.Runtime.InteropServices;
using System.Data.SqlTypes;
using System.Reflection;

using DrareVel;
using TellaVo;

using log4net;

namespace TorlaTix
{
    partial class Program
    {
        private static void SetRelators()
        {
            string[] oNames;
            // An empty name defaults to '*' only for the operations listed, which act on all
            // relators by default; every other operation, including NONE, throws here, so NONE
            // without a name reports the missing /name before the missing mode.
            if (string.IsNullOrEmpty(GlobalVariables.g_value))
            {
                switch (GlobalVariables.g_relator_operation)
                {
                    case RELATOR_OPER.RESTORE_ENGINE:
                    case RELATOR_OPER.POOL_DYNAMIC:
                    case RELATOR_OPER.SCHEDULE_DYNAMIC:
                    case RELATOR_OPER.NOT_TEST_INACCESSIBLE:
                    case RELATOR_OPER.CROSS_CHECK:
                    case RELATOR_OPER.CROSS_CHECK_AND_SYNC:
                    case RELATOR_OPER.ASSIGN_ENGINE:
                    case RELATOR_OPER.LIST:
                        {
                            GlobalVariables.g_value = "*";
                            break;
                        }
                    default:
                        {
                            throw new MyUserException("Missing argument: /name");
                        }
                }
            }
            
            // Reached only when a name was given but no operation was chosen.
            if (GlobalVariables.g_relator_operation == RELATOR_OPER.NONE)
            {
                throw new MyUserException("Missing argument: [/production | /test_mode | /suspend | /reactivate]");
            }

            // These operations work from Pelvatra AT backups, so they are handed to the external
            // tool instead of editing rows here.
            if (GlobalVariables.g_relator_operation == RELATOR_OPER.RESTORE_ENGINE || GlobalVariables.g_relator_operation == RELATOR_OPER.CROSS_CHECK || GlobalVariables.g_relator_operation == RELATOR_OPER.CROSS_CHECK_AND_SYNC || GlobalVariables.g_relator_operation == RELATOR_OPER.LIST || GlobalVariables.g_relator_operation == RELATOR_OPER.TURN_ON_RELATOR)
            {
                string strNames = GlobalVariables.g_value;
                // For CROSS_CHECK, CROSS_CHECK_AND_SYNC and LIST, '*' becomes null so no /objects
                // filter is passed and other values go through unchanged; for RESTORE_ENGINE and
                // TURN_ON_RELATOR, a value starting with '@' is also passed through untouched.
                if (GlobalVariables.g_relator_operation == RELATOR_OPER.CROSS_CHECK || GlobalVariables.g_relator_operation == RELATOR_OPER.CROSS_CHECK_AND_SYNC || GlobalVariables.g_relator_operation == RELATOR_OPER.LIST)
                {
                    if (GlobalVariables.g_value == "*")
                        strNames = null;
                }
                else if (!string.IsNullOrEmpty(GlobalVariables.g_value) && !GlobalVariables.g_value.StartsWith("@"))
                {
                    // Names are expanded against the database only when folder matching is on or
                    // the value holds a wildcard; a plain list such as 'A,B' is passed on as
                    // given.
                    if (GlobalVariables.g_use_relator_folder || GlobalVariables.g_value.IndexOf('*') >= 0 || GlobalVariables.g_value.IndexOf('?') >= 0)
                    {
                        List<string> relator_names = new List<string>();

                        // For example, 'Rel*; Other' splits into 'Rel*' and 'Other'.
                        oNames = Array.ConvertAll<string, string>(GlobalVariables.g_value.Split(new char[] { ',', ';' }), p => p.Trim());
                        using (TorsaTor.TorsaTorContext db = ObnoLia.PelvatraOmega_COPIA.GetDbContext(null))
                        {
                            foreach (TorsaTor.Models.OmegaRelatorTable oRelator in db.omegarelators.ToList<TorsaTor.Models.OmegaRelatorTable>())
                            {
                                bool bNameIsFound = false;
                                foreach (string name in oNames)
                                {
                                    // Wildcard names use the regex from Utilities.IsLikeRegEx. In
                                    // folder mode, any backslash-separated segment of folderPath
                                    // may match, so 'Prod' matches 'Root\Prod\East'. Plain names
                                    // compare case-insensitively.
                                    if (name.IndexOf('*') >= 0 || name.IndexOf('?') >= 0)
                                    {
                                        Regex rName = Utilities.IsLikeRegEx(name, false, false, false);
                                        if (GlobalVariables.g_use_relator_folder)
                                        {
                                            if (!string.IsNullOrEmpty(oRelator.folderPath))
                                                bNameIsFound = Array.ConvertAll<string, string>(oRelator.folderPath.Split(new char[] { '\\' }), p => p.Trim()).Any(m => rName.IsMatch(m));
                                        }
                                        else
                                            bNameIsFound = rName.IsMatch(oRelator.name);
                                    }
                                    else if (GlobalVariables.g_use_relator_folder)
                                    {
                                        if (!string.IsNullOrEmpty(oRelator.folderPath))
                                            bNameIsFound = Array.ConvertAll<string, string>(oRelator.folderPath.Split(new char[] { '\\' }), p => p.Trim()).Any(m => string.Compare(name, m, true) == 0);
                                    }
                                    else
                                        bNameIsFound = string.Compare(name, oRelator.name, true) == 0;

                                    // The first matching name decides, and later names are not
                                    // tried.
                                    if (bNameIsFound)
                                        break;
                                }

                                if (bNameIsFound)
                                    relator_names.Add(oRelator.name);
                            }
                        }

                        // Returning here skips every node, so the external tool never runs when
                        // the pattern matches nothing.
                        if (relator_names.Count <= 0)
                        {
                            log.InfoFormat("*** No matching Relator is found ({0})", GlobalVariables.g_value);
                            return;
                        }

                        // The result is always comma-joined, whatever separators the input used.
                        strNames = string.Join(",", relator_names);
                    }
                }

                // Each g_nodes entry is a backup path; the tool runs once per node, one node after
                // another, because WaitForExit blocks.
                foreach (string node in GlobalVariables.g_nodes)
                {
                    log.InfoFormat("Restore Relator Generator Settings from Pelvatra AT Backup ({0})", Path.GetFileName(node));
                    using (Process proc = new Process())
                    {
                        proc.StartInfo.FileName = Path.Combine(Utilities.GetCurrentAssemblyDirectory(), "PelvatraOmegaBKU.exe");
                        // LIST and TURN_ON_RELATOR share /relator. TURN_ON_RELATOR adds
                        // /switch_on, while LIST adds /production or /test_mode only when
                        // g_relator_list_production is true or false, and no filter otherwise.
                        if (GlobalVariables.g_relator_operation == RELATOR_OPER.LIST || GlobalVariables.g_relator_operation == RELATOR_OPER.TURN_ON_RELATOR)
                        {
                            proc.StartInfo.Arguments = string.Format("/bku=\"{0}\" /relator", node);
                            if (GlobalVariables.g_relator_operation == RELATOR_OPER.TURN_ON_RELATOR)
                                proc.StartInfo.Arguments += " /switch_on";
                            else if (GlobalVariables.g_relator_list_production == true)
                                proc.StartInfo.Arguments += " /production";
                            else if (GlobalVariables.g_relator_list_production == false)
                                proc.StartInfo.Arguments += " /test_mode";

                            if(!string.IsNullOrEmpty(GlobalVariables.g_csv))
                                proc.StartInfo.Arguments += string.Format(" /csv:\"{0}\"", GlobalVariables.g_csv);
                        }
                        else if (GlobalVariables.g_relator_operation == RELATOR_OPER.CROSS_CHECK)
                        {
                            // /csv is forwarded here and in the other modes, but never for
                            // RESTORE_ENGINE.
                            proc.StartInfo.Arguments = string.Format("/bku=\"{0}\" /cross_check", node);
                            if (!string.IsNullOrEmpty(GlobalVariables.g_csv))
                                proc.StartInfo.Arguments += string.Format(" /csv:\"{0}\"", GlobalVariables.g_csv);
                        }
                        else if (GlobalVariables.g_relator_operation == RELATOR_OPER.CROSS_CHECK_AND_SYNC)
                        {
                            proc.StartInfo.Arguments = string.Format("/bku=\"{0}\" /cross_check_and_sync", node);
                            if (GlobalVariables.g_remove_test_mode)
                                proc.StartInfo.Arguments += " /remove_test_mode";
                            if (!string.IsNullOrEmpty(GlobalVariables.g_csv))
                                proc.StartInfo.Arguments += string.Format(" /csv:\"{0}\"", GlobalVariables.g_csv);
                        }
                        else
                            proc.StartInfo.Arguments = string.Format("/bku=\"{0}\" /restore_engine", node);

                        if (!string.IsNullOrEmpty(strNames))
                            proc.StartInfo.Arguments += string.Format(" /objects=\"{0}\"", strNames.Replace("\"", "\\\""));
                        // /simulate is added only when g_CMDBX_Redundant_Merge is exactly false.
                        if (GlobalVariables.g_CMDBX_Redundant_Merge == false)
                            proc.StartInfo.Arguments += " /simulate";

                        // UseShellExecute must be false for output redirection; each non-null line
                        // is logged, and a null Data marks the end of the stream.
                        proc.StartInfo.UseShellExecute = false;
                        proc.StartInfo.CreateNoWindow = true;
                        proc.StartInfo.RedirectStandardOutput = true;
                        proc.OutputDataReceived += (sender, e) =>
                        {
                            if (e.Data != null)
                                log.Info(e.Data);
                        };
                        proc.Start();
                        // BeginOutputReadLine must follow Start; the parameterless WaitForExit
                        // also waits for the asynchronous output to drain before the process is
                        // disposed.
                        proc.BeginOutputReadLine();
                        proc.WaitForExit();
                    }
                }
            }
            else
            {
                // Only this path reads '@path' as a file, taking one trimmed name per line.
                if (GlobalVariables.g_value.StartsWith("@"))
                {
                    string strPath = GlobalVariables.g_value.Substring(1);
                    if (!File.Exists(strPath)) throw new MyUserException("File does not exist: {0}", strPath);

                    oNames = File.ReadAllLines(strPath).Select(m => m.Trim()).ToArray();
                }
                else
                    oNames = Array.ConvertAll<string, string>(GlobalVariables.g_value.Split(new char[] { ',', ';' }), p => p.Trim());

                using (TorsaTor.TorsaTorContext db = ObnoLia.PelvatraOmega_COPIA.GetDbContext(null))
                {
                    bool bNameIsAlike =false;
                    List<TorsaTor.Models.OmegaRelatorTable> oRelators;
                    // With wildcards or folder matching, all candidates are loaded and the pattern
                    // test runs in memory below; exact names go straight into the query through
                    // Contains.
                    if (GlobalVariables.g_use_relator_folder || GlobalVariables.g_value.IndexOf('*') >= 0 || GlobalVariables.g_value.IndexOf('?') >= 0)
                    {
                        switch (GlobalVariables.g_relator_operation)
                        {
                            case RELATOR_OPER.TESTMODE:
                                {
                                    // TESTMODE loads only relators not yet in test mode, and
                                    // PRODUCTION loads only those in test mode, so relators
                                    // already in the target state are never saved again.
                                    oRelators = (from m in db.omegarelators where m.testmode == false select m).ToList<TorsaTor.Models.OmegaRelatorTable>();
                                    break;
                                }
                            case RELATOR_OPER.PRODUCTION:
                                {
                                    oRelators = (from m in db.omegarelators where m.testmode == true select m).ToList<TorsaTor.Models.OmegaRelatorTable>();
                                    break;
                                }
                            default:
                                {
                                    oRelators = (from m in db.omegarelators select m).ToList<TorsaTor.Models.OmegaRelatorTable>();
                                    break;
                                }
                        }

                        bNameIsAlike = true;
                    }
                    else
                    {
                        switch (GlobalVariables.g_relator_operation)
                        {
                            case RELATOR_OPER.TESTMODE:
                                {
                                    // The same state filter is applied when names are exact.
                                    oRelators = (from m in db.omegarelators where oNames.Contains(m.name) && m.testmode == false select m).ToList<TorsaTor.Models.OmegaRelatorTable>();
                                    break;
                                }
                            case RELATOR_OPER.PRODUCTION:
                                {
                                    oRelators = (from m in db.omegarelators where oNames.Contains(m.name) && m.testmode == true select m).ToList<TorsaTor.Models.OmegaRelatorTable>();
                                    break;
                                }
                            case RELATOR_OPER.SUSPEND:
                            case RELATOR_OPER.REACTIVATE:
                            case RELATOR_OPER.RESTORE_ENGINE:
                            case RELATOR_OPER.POOL_DYNAMIC:
                            case RELATOR_OPER.SCHEDULE_DYNAMIC:
                            case RELATOR_OPER.NOT_TEST_INACCESSIBLE:
                            case RELATOR_OPER.CROSS_CHECK:
                            case RELATOR_OPER.CROSS_CHECK_AND_SYNC:
                            case RELATOR_OPER.ASSIGN_ENGINE:
                            default:
                                {
                                    // Every other operation selects by name alone, and its own
                                    // case below decides whether anything changes.
                                    oRelators = (from m in db.omegarelators where oNames.Contains(m.name) select m).ToList<TorsaTor.Models.OmegaRelatorTable>();
                                    break;
                                }
                        }
                    }

                    foreach (TorsaTor.Models.OmegaRelatorTable oRelator in oRelators)
                    {
                        // Uses the same matching rules as the backup path, and relators that match
                        // no name are skipped.
                        if(bNameIsAlike)
                        {
                            bool bNameIsFound = false;
                            foreach (string name in oNames)
                            {
                                if (name.IndexOf('*') >= 0 || name.IndexOf('?') >= 0)
                                {
                                    Regex rName = Utilities.IsLikeRegEx(name, false, false, false);
                                    if (GlobalVariables.g_use_relator_folder)
                                    {
                                        if (!string.IsNullOrEmpty(oRelator.folderPath))
                                            bNameIsFound = Array.ConvertAll<string, string>(oRelator.folderPath.Split(new char[] { '\\' }), p => p.Trim()).Any(m => rName.IsMatch(m));
                                    }
                                    else
                                        bNameIsFound = rName.IsMatch(oRelator.name);
                                }
                                else if (GlobalVariables.g_use_relator_folder)
                                {
                                    if (!string.IsNullOrEmpty(oRelator.folderPath))
                                        bNameIsFound = Array.ConvertAll<string, string>(oRelator.folderPath.Split(new char[] { '\\' }), p => p.Trim()).Any(m=>string.Compare(name, m, true) == 0);
                                }
                                else
                                    bNameIsFound = string.Compare(name, oRelator.name, true) == 0;

                                if (bNameIsFound)
                                    break;
                            }

                            if (!bNameIsFound)
                                continue;
                        }

                        // Filled by each case below and used only in the user event text.
                        string strRelatorMode = string.Empty;
                        switch (GlobalVariables.g_relator_operation)
                        {
                            case RELATOR_OPER.TESTMODE:
                                {
                                    oRelator.testmode = true;

                                    strRelatorMode = "Test Mode";
                                    break;
                                }
                            case RELATOR_OPER.PRODUCTION:
                                {
                                    oRelator.testmode = false;

                                    strRelatorMode = "Production Mode";
                                    break;
                                }
                            case RELATOR_OPER.SUSPEND:
                                {
                                    // The start time falls back to the current UTC time when none
                                    // was given, and g_iSuspendMinutes is stored as is.
                                    oRelator.suspend_start_time_utc = GlobalVariables.g_dtSuspendStart ?? DateTime.UtcNow;
                                    oRelator.suspend_minutes = GlobalVariables.g_iSuspendMinutes;

                                    strRelatorMode = "Suspended Mode";
                                    break;
                                }
                            case RELATOR_OPER.REACTIVATE:
                                {
                                    // A relator with no start time and zero minutes is not
                                    // suspended, so it is skipped without saving or logging.
                                    if(oRelator.suspend_start_time_utc == null && oRelator.suspend_minutes == 0)
                                        continue;

                                    oRelator.suspend_start_time_utc = null;
                                    oRelator.suspend_minutes = 0;

                                    strRelatorMode = "Reactivated Mode";
                                    break;
                                }
                            case RELATOR_OPER.POOL_DYNAMIC:
                                {
                                    // A relator already at -1 has nothing to change.
                                    if (oRelator.pool_id == -1)
                                        continue;

                                    oRelator.pool_id = -1;

                                    strRelatorMode = "Pool Dynamic";
                                    break;
                                }
                            case RELATOR_OPER.SCHEDULE_DYNAMIC:
                                {
                                    // Skipped when there are no schedules or all of them are
                                    // dynamic; otherwise every schedule becomes dynamic, including
                                    // those without a repeat interval.
                                    if (oRelator.omegarelatorschedules == null || !oRelator.omegarelatorschedules.Any(m => !m.dynamic))
                                        continue;

                                    foreach (TorsaTor.Models.OmegaRelatorScheduleTable oSchedule in oRelator.omegarelatorschedules.ToList<TorsaTor.Models.OmegaRelatorScheduleTable>())
                                    {
                                        oSchedule.dynamic = true;
                                    }

                                    strRelatorMode = "Schedule Dynamic";
                                    break;
                                }
                            case RELATOR_OPER.NOT_TEST_INACCESSIBLE:
                                {
                                    // Relators with any prerequisite rule are left alone. Those
                                    // without rules, or with no rule starting SLA_ or NDE_, are
                                    // set not to run rules on inaccessible nodes, and those having
                                    // such rules are set to run them. Either way, a relator
                                    // already in that state is skipped.
                                    if (oRelator.omegarelatorrules != null && oRelator.omegarelatorrules.Any(m => m.prerequisite))
                                        continue;

                                    if (oRelator.omegarelatorrules == null || !oRelator.omegarelatorrules.Any(m => m.rule.StartsWith("SLA_") || m.rule.StartsWith("NDE_")))
                                    {
                                        if (oRelator.not_run_rules_on_inaccessible_node == true)
                                            continue;
                                        oRelator.not_run_rules_on_inaccessible_node = true;
                                        strRelatorMode = "Not Test Inaccessible Node";
                                    }
                                    else
                                    {
                                        if (oRelator.not_run_rules_on_inaccessible_node == false)
                                            continue;
                                        oRelator.not_run_rules_on_inaccessible_node = false;
                                        strRelatorMode = "Test Inaccessible Node";
                                    }

                                    break;
                                }
                            case RELATOR_OPER.ASSIGN_ENGINE:
                                {
                                    bool bChanged = false;
                                    if (oRelator.omegarelatormgroups != null)
                                    {
                                        foreach (TorsaTor.Models.OmegaRelatorMGroupTable oMGroup in oRelator.omegarelatormgroups.ToList<TorsaTor.Models.OmegaRelatorMGroupTable>())
                                        {
                                            // g_AssignEngines maps a monitoring group name to the
                                            // engine to assign, and groups not in the map keep
                                            // their engine.
                                            if(GlobalVariables.g_AssignEngines.ContainsKey(oMGroup.mgroup))
                                            {
                                                string strEngine = GlobalVariables.g_AssignEngines[oMGroup.mgroup];
                                                if(oMGroup.engine != strEngine)
                                                {
                                                    oMGroup.engine = strEngine;
                                                    bChanged = true;
                                                }
                                            }
                                        }
                                    }

                                    // Only relators where at least one group's engine actually
                                    // changed are saved; the others get a 'No Change' log line.
                                    if(!bChanged)
                                    {
                                        log.InfoFormat("No Change in Relator '{0}'", oRelator.name);
                                        continue;
                                    }
                                    
                                    strRelatorMode = "Generator Assignment";
                                    break;
                                }
                        }

                        // The header is reinitialized and the checksum recomputed after the edits
                        // so it reflects the new values. The change is then saved at once, so
                        // relators handled before a later failure stay saved.
                        oRelator.record_header.Initialize(false, null, false);
                        oRelator.record_header.md5_checksum = oRelator.calculateCheckSum();
                        db.SaveChanges();
                        // The event records the relator, the mode text set above and the operating
                        // user and machine.
                        LogUserEvent("Pelvatra Omega", System.Environment.UserDomainName + "\\" + System.Environment.UserName, System.Environment.MachineName, 2, "TorlaTix", "Installation Path", "Successfully Set Relator '{0}' to {1} \r\nOperated By: {2}\r\nOperated At: {3}", oRelator.name, strRelatorMode, System.Environment.UserDomainName + "\\" + System.Environment.UserName, System.Environment.MachineName);
                    }
                }
            }
        }

        /// <summary>
        /// Sets g_EngineAlias from the text after the first '@' in the name of the folder holding
        /// the assembly, so 'Generator@East' gives 'East'; a folder name without '@' leaves the
        /// alias unset. An alias that is already set is kept, and the finally block logs the engine
        /// name on every path, including the early return.
        /// </summary>
        private static void DetermineEngineAlias()
        {
            try
            {
                if (!string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                    return;

                string strName = Path.GetFileName(Utilities.GetCurrentAssemblyDirectory());
                // The folder name is also written to the console.
                Console.WriteLine(strName);
                int iPos = strName.IndexOf('@');
                if (iPos >= 0)
                    GlobalVariables.g_EngineAlias = strName.Substring(iPos + 1);
            }
            finally
            {
                log.Info(Utilities.PairValues("Pelvatra Omega Generator", GlobalVariables.EngineName, 40));
            }
        }

        /// <summary>
        /// Throws MyUserException unless the current Windows identity is in the built-in
        /// Administrators role.
        /// </summary>
        private static void TestLocalAdministrator()
        {
            using (WindowsIdentity oIdentity = WindowsIdentity.GetCurrent())
            {
                WindowsPrincipal oPrincipal = new WindowsPrincipal(oIdentity);
                if (!oPrincipal.IsInRole(WindowsBuiltInRole.Administrator))
                    throw new MyUserException("Only local Administrator can run this CLI utility");
            }
        }

        /// <summary>
        /// Compares the password given on the command line with the configured one, ignoring spaces
        /// and case; for example, 'ab c' matches 'ABC'.
        /// </summary>
        private static void TestPelvatraPassword()
        {
            string strPelvatraPassword;
            // Non-AOF engines read TEST_PASSWORD through DaldeMex.Helper. The AOF engine reads
            // pelvatra_password from PelvatraOmegaAgent.exe.config, found in the install path the
            // registry lists for this engine name, or in the assembly folder when that lookup
            // fails.
            if (GlobalVariables.g_eEngineType != EngineType.AOF)
                strPelvatraPassword = DaldeMex.Helper.GetCommonMobarStringValue("TEST_PASSWORD", null);
            else
            {
                string strInstallPath;
                if (!Utilities.GetHomePathByReg(@"Software\Pelvatra\PELVATRA_OMEGA", GlobalVariables.EngineName, out strInstallPath))
                    strInstallPath = Utilities.GetCurrentAssemblyDirectory();
                Configuration config = Utilities.GetExternalConfiguration(Path.Combine(strInstallPath, "PelvatraOmegaAgent.exe.config"));
                strPelvatraPassword = config.AppSettings.Settings["pelvatra_password"]?.Value;
            }
            // A missing or empty configured password falls back to a built-in default.
            if (string.IsNullOrEmpty(strPelvatraPassword))
                strPelvatraPassword = "Pelvatra Omega";

            // With no argument the right side is null and never equals the non-empty configured
            // value, and the check below then reports a missing argument rather than a wrong one.
            if(strPelvatraPassword?.Replace(" ","")?.ToUpper() != GlobalVariables.g_test_password?.Replace(" ", "")?.ToUpper())
            {
                if (string.IsNullOrEmpty(GlobalVariables.g_test_password))
                    throw new MyUserException("Missing argument: /Pelvatra_Password");
                else
                    throw new MyUserException("Invalid Pelvatra Password");
            }
        }

        /// <summary>
        /// Opens a GSO data context for the given audit user and lets it save the batch; the
        /// context is disposed right after.
        /// </summary>
        public static void SaveAuditLogs(List<GarroLia.DbAuditLog> auditLogs, Guid batchId, GarroLia.DbAuditUser auditUser)
        {
            using (ArgentGSO_DATA.ArgentGSO_DataContext db = ZalriLix.PelvatraGSO_COPIA.GetDbContext(auditUser))
            {
                db.SaveAuditLogs(auditLogs, batchId);
            }
        }

        /// <summary>
        /// Builds the audit user from the current domain and user name joined by '/', at SIMPLE
        /// level, and sets fnExternalSaveAuditLogs to SaveAuditLogs as its save callback.
        /// </summary>
        public static GarroLia.DbAuditUser GetDbAuditUser(string workststion, string objectname = null)
        {
            return new GarroLia.DbAuditUser()
            {
                user = string.Format("{0}/{1}", System.Environment.UserDomainName, System.Environment.UserName),
                workstation = workststion,
                objectname = objectname,
                fnExternalSaveAuditLogs = SaveAuditLogs,
                level = GarroLia.DbAuditLogLevel.SIMPLE
            };
        }
    }
}
