/*
 * Writes the stored rules of eleven rule subtypes into a folder as JSON, one file per subtype.
 * ExportRules first makes sure the target folder exists and then opens one database context for
 * the whole run. For each subtype it filters the shared rule set by CLR type, sorts by name,
 * serializes the list and overwrites a fixed lower-case file name. The blocks run in a fixed order
 * and share only the context, so a failure in one block stops the run and leaves the files written
 * by earlier blocks in place.
 */
using LorriLix;
using GarteTra;
using GarteTra.Models;
using DrareVel;
using BrireVia;
using BelraVio;
using RalriTor;
using TellaVo;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace GardeRex
{
    public partial class OmegaWebApi : DrareVel.MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Static, so one logger instance serves every OmegaWebApi object and every part of this
        /// partial class.
        /// </summary>
        private readonly static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void ExportRules(string folder)
        {
            // CreateDirectory also builds any missing parent folders, so a nested path is created
            // in a single call.
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            // The context is disposed when the using block ends, including when a query or a file
            // write throws part way through.
            using (GarteTraContext dc = PelvatraComplianceAutomator_COPIA.GetDbContext())
            {
                {
                    // OfType keeps only rows whose entity is this subtype or derives from it, so
                    // each file holds one kind of rule. Ordering by name makes repeated exports of
                    // the same data list the rules in the same sequence.
                    List<OmegaSDKRulePSTable> entries = dc.omegasdkrules.OfType<OmegaSDKRulePSTable>().OrderBy(a => a.name).ToList();
                    // Only the literal is lowered, not folder, because ToLower binds before the +:
                    // a folder C:\Out gives C:\Out\ps.json. Ignore drops any property that would
                    // point back to an object already being written, so links between entities do
                    // not raise a self-referencing loop error. An empty list writes [], and
                    // WriteAllText replaces an existing file.
                    File.WriteAllText(folder + @"\ps.json".ToLower(), JToken.FromObject(entries, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }

                {
                    List<OmegaSDKRuleWindowsComplianceTable> entries = dc.omegasdkrules.OfType<OmegaSDKRuleWindowsComplianceTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\WindowsCompliance.json".ToLower(), JToken.FromObject(entries, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }

                {
                    List<OmegaSDKRuleWindowsEventLogTable> entries = dc.omegasdkrules.OfType<OmegaSDKRuleWindowsEventLogTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\WindowsEventLog.json".ToLower(), JToken.FromObject(entries, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }

                {
                    List<OmegaSDKRuleWindowsFileLogTable> entries = dc.omegasdkrules.OfType<OmegaSDKRuleWindowsFileLogTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\WindowsFileLog.json".ToLower(), JToken.FromObject(entries, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }

                {
                    List<OmegaSDKRuleLINUXUnixFileLogTable> entries = dc.omegasdkrules.OfType<OmegaSDKRuleLINUXUnixFileLogTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\LINUXUnixFileLog.json".ToLower(), JToken.FromObject(entries, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }

                {
                    List<OmegaSDKRuleSYSLOGTable> entries = dc.omegasdkrules.OfType<OmegaSDKRuleSYSLOGTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\SYSLOG.json".ToLower(), JToken.FromObject(entries, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }

                {
                    List<OmegaSDKRuleSQLServerLogTable> entries = dc.omegasdkrules.OfType<OmegaSDKRuleSQLServerLogTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\SQLServerLog.json".ToLower(), JToken.FromObject(entries, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }

                {
                    List<OmegaSDKRuleMicrosoft365AuditLogTable> entries = dc.omegasdkrules.OfType<OmegaSDKRuleMicrosoft365AuditLogTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\Microsoft365AuditLog.json".ToLower(), JToken.FromObject(entries, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }

                {
                    List<OmegaSDKRuleWindowsNetworkShareTable> entries = dc.omegasdkrules.OfType<OmegaSDKRuleWindowsNetworkShareTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\WindowsNetworkShare.json".ToLower(), JToken.FromObject(entries, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }

                {
                    List<OmegaSDKRuleVMwareLogTable> entries = dc.omegasdkrules.OfType<OmegaSDKRuleVMwareLogTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\VMwareLog.json".ToLower(), JToken.FromObject(entries, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }

                {
                    // Rules of any subtype that has no block of its own in this method are not
                    // exported.
                    List<OmegaSDKRuleVMwareEventTable> entries = dc.omegasdkrules.OfType<OmegaSDKRuleVMwareEventTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\VMwareEvent.json".ToLower(), JToken.FromObject(entries, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }



            }
        }

    }


}
