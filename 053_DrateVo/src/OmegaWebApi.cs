/*
 * Exposes a remotable object that a DomainHost drives. Initialize stores the host, and its
 * callbacks then receive audit logs, progress messages and benchmark output. One of the
 * InitializeCOPIA methods sets up the database library; the query methods each open their own
 * context through PelvatraOmegaforOracle_COPIA.GetDbContext. Search matches stored rule names by
 * exact text, wildcard or regex, and returns summaries tagged by GetRuleTypeString. Calls through
 * the stored host use the null-conditional operator, so without a host the audit and log output is
 * dropped without error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using log4net;

using DrareVel;
using TellaVo;
using BrireVia;
using GarroLia;
using RalriTor;

using PelvatraOmegaforOracleMarshal;
using JalreTec;
using SolraNix;
using WellaFen;
using WellaFen.Models;
using static SolraNix.PelvatraOmegaforOracle_COPIA;

namespace DrateVo
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Stays null until Initialize runs, and every use of it below tolerates that.
        /// </summary>
        private DomainHost _host = null;

        /// <summary>
        /// Handed out as the fnExternalSaveAuditLogs callback by GetDbAuditUser, so audit logs
        /// written elsewhere come back through this object to the host. Without a host the call
        /// does nothing.
        /// </summary>
        public void ExternalSaveAuditLogs(List<DbAuditLog> logs, Guid batchId, DbAuditUser auditUser) 
        {
            _host?.SaveAuditLogs(this, logs, batchId, auditUser);
        }

        /// <summary>
        /// Besides storing the host, this replaces BenchmarkTest's static default callback, which
        /// affects every BenchmarkTest created afterwards. A null host throws here when fnlogBM is
        /// read.
        /// </summary>
        public void Initialize(DomainHost host)
        {
            _host = host;
            BenchmarkTest._default_callback = host.fnlogBM;
        }

        public void ConfigureLogger(string path, string engineName, bool bUnicodeLog)
        {
            // Passes the host's logImportant value, or null when no host has been set; the other
            // arguments go through unchanged.
            Utilities.ConfigureSDKLogger(path, engineName, _host?.logImportant, false, bUnicodeLog, 5, "5MB");
        }

        /// <summary>
        /// Given as the progress callback to each InitializeCOPIA method, so library progress
        /// reaches the host as INFORMATIONAL messages.
        /// </summary>
        void updateProgressMessage(string message)
        {
            _host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, message);
        }

        /// <summary>
        /// The match mode depends on the pattern. With bPartial, "disk" becomes "*disk*" and is
        /// turned into a wildcard regex. "regex: ^DB" loses its prefix and leading spaces and
        /// becomes the case-insensitive regex "^DB". "Disk" without bPartial and without wildcards
        /// needs a case-insensitive exact name match.
        /// </summary>
        public List<OmegaDbObject> Search(string pattern, bool bPartial)
        {

            List<OmegaDbObject> rc = new List<OmegaDbObject>();

            // Padding is skipped when the pattern already holds a wildcard, carries the regex
            // prefix, or is empty. An explicit pattern is therefore never widened.
            if (bPartial && !String.IsNullOrEmpty(pattern) && !pattern.Contains("*") && !pattern.Contains("?") && pattern.StartsWith("regex:", StringComparison.OrdinalIgnoreCase) == false)
            {
                // Pad the pattern with wildcards on either end
                pattern = "*" + pattern + "*";
            }

            Regex p = null;

            // This check runs after padding, so an empty pattern still fails here. A bare "*",
            // which would match every rule, is rejected as well.
            if (String.IsNullOrEmpty(pattern) || pattern == "*")
                throw new MyUserException("Search pattern is not specified");
            if (pattern.StartsWith("regex:", StringComparison.OrdinalIgnoreCase))
            {
                pattern = pattern.Substring("regex:".Length);
                pattern = pattern.TrimStart(' ');
                p = new Regex(pattern, RegexOptions.IgnoreCase);
            }
            else if (pattern.IndexOf('*') >= 0 || pattern.IndexOf('?') >= 0)
                p = Utilities.IsLikeRegEx(pattern, false, false, false);
            // The context is disposed when the using block ends, including when GetRuleTypeString
            // throws.
            using (var s = PelvatraOmegaforOracle_COPIA.GetDbContext(null))
            {
                // The names are read into a sorted list before the loop, so results come out in
                // name order. The name query is also complete before the per-rule GetRuleByName
                // queries run on the same context.
                foreach (string ruleName in (from m in s.omegasdkrules orderby m.name select m.name).ToList())
                {
                    bool bDo = false;
                    if (p != null)
                    {
                        if (p.IsMatch(ruleName))
                            bDo = true;
                    }
                    else
                    {
                        // The third argument makes the comparison ignore case.
                        if (String.Compare(ruleName, pattern, true) == 0)
                            bDo = true;
                    }
                    if (bDo)
                    {
                        // Loads the full rule only for names that matched, to fill the summary
                        // fields.
                        OmegaSDKRuleTable rule = s.GetRuleByName(ruleName);

                        // A rule subclass that GetRuleTypeString does not map throws there and
                        // aborts the whole search.
                        OmegaDbObject ab = new OmegaDbObject()
                        {
                            uuid = rule.uuid
                            , create_time_utc = rule.record_header.create_time_utc
                            , modify_time_utc = rule.record_header.modify_time_utc
                            , name = rule.name
                            , description = rule.description
                            , folderPath = rule.folderPath
                            , type = GetRuleTypeString(rule)
                        };
                        rc.Add(ab);
                    }
                }
                return rc;
            };
        }

        /// <summary>
        /// Returns null when no user object or no user name is given, so no audit user is attached
        /// in that case.
        /// </summary>
        private DbAuditUser GetDbAuditUser(OmegaDbAuditUser auditUser)
        {
            // Convert the OmegaDbAuditUser object to an GarroLia.DbAuditUser object
            if (auditUser == null || string.IsNullOrEmpty(auditUser.user))
                return null;
            else
                return new DbAuditUser()
                {
                    user = auditUser.user,
                    workstation = auditUser.workstation,
                    newOwner = auditUser.newOwner,
                    fnExternalSaveAuditLogs = this.ExternalSaveAuditLogs
                };
        }

        /// <summary>
        /// sqlmi is optional. When set, its enum description string is passed to the JSON builder;
        /// otherwise null is passed.
        /// </summary>
        public void InitializeCOPIASqlServer(string sqlserver, string database, SQLMILogonOption? sqlmi, string logon, string password, bool trust_server_certificate, bool encrypt, bool bSqlLog, bool bDisableEDMX)
        {
            // A static flag set before Initialize so that it is in effect during initialization.
            // It stays set for later calls, as in the two other InitializeCOPIA methods.
            DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
            string connJSON = PelvatraOmegaforOracle_COPIA.GetSqlServerJson(sqlserver, database, sqlmi.HasValue ? Utilities.GetEnumDescription(sqlmi.Value) : null, logon, password, trust_server_certificate, encrypt, bSqlLog);
            bool rc = PelvatraOmegaforOracle_COPIA.Initialize(PelvatraOmegaforOracle_DBType.SQLServer, connJSON, String.Empty, updateProgressMessage);

            // The library's false result is turned into a MyUserException, so callers only have to
            // handle exceptions.
            if (rc == false)
                throw new MyUserException("Failed to initialize COPIA library");

        }

        public void InitializeCOPIASce(string path, bool bSqlLog, bool bDisableEDMX)
        {
            DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
            // Same sequence as the SQL Server method, but the connection JSON is built from a file
            // path.
            string connJSON = PelvatraOmegaforOracle_COPIA.GetSqlServerCompactJson(path, bSqlLog);
            bool rc = PelvatraOmegaforOracle_COPIA.Initialize(PelvatraOmegaforOracle_DBType.SQLServerCompact, connJSON, String.Empty, updateProgressMessage);

            if (rc == false)
                throw new MyUserException("Failed to initialize COPIA library");

        }

        public void InitializeCOPIASqlite(string path, bool bSqlLog, bool bDisableEDMX)
        {
            DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
            // Same sequence again, with SQLite connection JSON built from a file path.
            string connJSON = PelvatraOmegaforOracle_COPIA.GetSqliteJson(path, bSqlLog);
            bool rc = PelvatraOmegaforOracle_COPIA.Initialize(PelvatraOmegaforOracle_DBType.SQLite, connJSON, String.Empty, updateProgressMessage);

            if (rc == false)
                throw new MyUserException("Failed to initialize COPIA library");

        }

        public void CheckDatabase()
        {
            // A false result is raised as a MyUserException, as in the initializers.
            bool rc = PelvatraOmegaforOracle_COPIA.CheckDatabase();

            if (rc == false)
                throw new MyUserException("Database integrity checking failed");

        }

        /// <summary>
        /// Runs one query over the rules of type T only to make Entity Framework build its mapping
        /// for that type; the result is discarded.
        /// </summary>
        void InternalPrimeEFType<T>(WellaFen.WellaFenContext context) where T : OmegaSDKRuleTable
        {
            var firstOrDefault = context.omegasdkrules.OfType<T>().FirstOrDefault();
        }

        public void PrimeEFInternalViewCache()
        {
            using (var context = PelvatraOmegaforOracle_COPIA.GetDbContext(null))
            {
                using (new BenchmarkTest("Pelvatra Omega for Oracle: PrimeEFInternalViewCache", null, true))
                {
                    // By querying each Entity Type, we avoid the overhead of creating the CompiledQuery required to do it the first time.
                    List<Type> types = typeof(OmegaSDKRuleTable).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList();

                    // The generic method is found by reflection because the element type is known
                    // only at runtime. Instance and NonPublic match its private instance
                    // declaration.
                    MethodInfo priming = typeof(OmegaWebApi).GetMethod(nameof(InternalPrimeEFType), BindingFlags.Instance | BindingFlags.NonPublic);

                    foreach (Type type in types)
                    {
                        // This subclass is left out of priming.
                        if (type == typeof(OmegaSDKRulePerfTable))
                            continue;
                        var method = priming.MakeGenericMethod(new[] { type });
                        // All priming queries share the single context opened above.
                        method.Invoke(this, new object[] { context });
                    }
                }
            }
        }

        /// <summary>
        /// The checks are tried in order and the first match wins. Because "is" also matches
        /// subclasses, a type listed later never wins if it derives from one listed earlier.
        /// </summary>
        string GetRuleTypeString(OmegaSDKRuleTable rule)
        {
            if (rule is OmegaSDKRuleServiceTable) return "SERVICE";
            if (rule is OmegaSDKRulePSTable) return "PS";
            if (rule is OmegaSDKRuleDataFileTable) return "DATAFILE";
            if (rule is OmegaSDKRuleDataFileSizeByFileNameTable) return "DATAFILESIZEBYFILENAME";
            if (rule is OmegaSDKRuleDataFileSizeByTablespaceTable) return "DATAFILESIZEBYTABLESPACE";
            if (rule is OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable) return "TEMPORARYTABLESPACESIZEBYTABLESPACE";
            if (rule is OmegaSDKRuleDataFileFreeSpaceTable) return "DATAFILEFREESPACE";
            if (rule is OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable) return "TEMPORARYTABLESPACEFREEPCTBYTABLESPACE";
            if (rule is OmegaSDKRuleTablespaceExtentsPercentageTable) return "TABLESPACEEXTENTSPERCENTAGE";
            if (rule is OmegaSDKRuleTemporaryTablespaceTable) return "TEMPORARYTABLESPACE";
            if (rule is OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable) return "TEMPORARYTABLESPACEFREESPACEPCT";
            if (rule is OmegaSDKRuleUndoTablespaceTable) return "UNDOTABLESPACE";
            if (rule is OmegaSDKRuleUndoTablespaceSizeByTablespaceTable) return "UNDOTABLESPACESIZEBYTABLESPACE";
            if (rule is OmegaSDKRuleUndoTablespaceFreePCTTable) return "UNDOTABLESPACEFREEPCT";
            if (rule is OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable) return "UNDOTABLESPACEFREEPCTBYTABLESPACE";
            if (rule is OmegaSDKRuleTablespaceOfflineTable) return "TABLESPACEOFFLINE";
            if (rule is OmegaSDKRuleTableLogFileSizeTable) return "TABLELOGFILESIZE";
            if (rule is OmegaSDKRulePartitionTableFreeSpaceTable) return "PARTITIONTABLEFREESPACE";
            if (rule is OmegaSDKRuleOracleQueryTable) return "ORACLEQUERY";
            if (rule is OmegaSDKRuleParseCPUUsageTable) return "PARSECPUUSAGE";
            if (rule is OmegaSDKRuleExcessiveCPUUsageTable) return "EXCESSIVECPUUSAGE";
            if (rule is OmegaSDKRuleRecursiveCPUUsageTable) return "RECURSIVECPUUSAGE";
            if (rule is OmegaSDKRuleMemoryUsageTable) return "MEMORYUSAGE";
            if (rule is OmegaSDKRuleBufferNowaitRatioTable) return "BUFFERNOWAITRATIO";
            if (rule is OmegaSDKRuleRedoNowaitRatioTable) return "REDONOWAITRATIO";
            if (rule is OmegaSDKRuleSoftParseRatioTable) return "SOFTPARSERATIO";
            if (rule is OmegaSDKRulePhysicalReadsTable) return "PHYSICALREADS";
            if (rule is OmegaSDKRuleBusyServerTable) return "BUSYSERVER";
            if (rule is OmegaSDKRuleAvailableProcessPercentageTable) return "AVAILABLEPROCESSPERCENTAGE";
            if (rule is OmegaSDKRuleExcessiveExecutionTimeTable) return "EXCESSIVEEXECUTIONTIME";
            if (rule is OmegaSDKRuleExcessiveQueryParseTimeTable) return "EXCESSIVEQUERYPARSETIME";
            if (rule is OmegaSDKRuleBufferCacheUsageTable) return "BUFFERCACHEUSAGE";
            if (rule is OmegaSDKRuleLibraryCacheUsageTable) return "LIBRARYCACHEUSAGE";
            if (rule is OmegaSDKRuleDictionaryCacheUsageTable) return "DICTIONARYCACHEUSAGE";
            if (rule is OmegaSDKRuleLongSessionUsageTable) return "LONGSESSIONUSAGE";
            if (rule is OmegaSDKRuleSessionCountTable) return "SESSIONCOUNT";
            if (rule is OmegaSDKRuleSystemGlobalAreaDBBufferTable) return "SYSTEMGLOBALAREADBBUFFER";
            if (rule is OmegaSDKRuleSystemGlobalAreaRedoBufferTable) return "SYSTEMGLOBALAREAREDOBUFFER";
            if (rule is OmegaSDKRuleSystemGlobalAreaVariableTable) return "SYSTEMGLOBALAREAVARIABLE";
            if (rule is OmegaSDKRuleParallelProcessingTable) return "PARALLELPROCESSING";
            if (rule is OmegaSDKRuleBadFileCountTable) return "BADFILECOUNT";
            if (rule is OmegaSDKRuleDatabaseModeTable) return "DATABASEMODE";
            if (rule is OmegaSDKRuleLogonTriggerStatusTable) return "LOGONTRIGGERSTATUS";
            if (rule is OmegaSDKRuleObjectNameTable) return "OBJECTNAME";
            if (rule is OmegaSDKRuleBackupCrashedTable) return "BACKUPCRASHED";
            if (rule is OmegaSDKRuleOwnerCountTable) return "OWNERCOUNT";
            if (rule is OmegaSDKRuleBackupPendingTable) return "BACKUPPENDING";
            if (rule is OmegaSDKRuleTableCountTable) return "TABLECOUNT";
            if (rule is OmegaSDKRuleProcessCountTable) return "PROCESSCOUNT";
            if (rule is OmegaSDKRuleDatafileOfflineTable) return "DATAFILEOFFLINE";
            if (rule is OmegaSDKRuleSortToDiskRatioTable) return "SORTTODISKRATIO";
            if (rule is OmegaSDKRuleControlFileCountTable) return "CONTROLFILECOUNT";
            if (rule is OmegaSDKRuleActivityTable) return "ACTIVITY";
            if (rule is OmegaSDKRuleBlockedSessionTable) return "BLOCKEDSESSION";
            if (rule is OmegaSDKRuleLongestBlockedSessionTable) return "LONGESTBLOCKEDSESSION";
            if (rule is OmegaSDKRuleSequenceTable) return "SEQUENCE";
            if (rule is OmegaSDKRuleOracleLogonTable) return "ORACLELOGON";

            // Reached for any subclass not listed above; Search lets this exception propagate.
            throw new Exception("Unknown Rule type: " + rule.GetType().ToString());
        }

        /// <summary>
        /// Only SERVICE and PS are handled, compared case-insensitively through ToUpper. A null
        /// type throws when ToUpper is called. Each list holds distinct, non-empty folder paths, in
        /// no guaranteed order.
        /// </summary>
        public List<string> GetCommonRuleSubFolders(string type)
        {
            using (var s = PelvatraOmegaforOracle_COPIA.GetDbContext(null))
            {
                switch (type.ToUpper())
                {
                    case "SERVICE":
                        return (from m in s.omegasdkrules.OfType<OmegaSDKRuleServiceTable>()
                                where string.IsNullOrEmpty(m.folderPath) == false
                                select m.folderPath).Distinct().ToList();

                    case "PS":
                        return (from m in s.omegasdkrules.OfType<OmegaSDKRulePSTable>()
                                where string.IsNullOrEmpty(m.folderPath) == false
                                select m.folderPath).Distinct().ToList();
                }
            };

            // Returned for any type other than SERVICE or PS.
            return new List<string>();
        }
    }
}
