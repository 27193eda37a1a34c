    /*
     * Provides shared column lists for report filters and two lazily loaded lookups: log table
     * metadata read from an embedded JSON resource, and rule type names keyed by Guid.
     * GetAdditionalFilterColumns picks a column list by report type. For compliance reports it
     * maps the sub-type Guid to a table name, then reads that table's columns from the metadata
     * while holding LogVMetaLock, dropping a fixed set of columns. Each lazy lookup is a static
     * field filled on the first read of its property. If a load fails, an empty collection is
     * cached and a warning is logged, so later reads never retry.
     */
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using log4net;
    using Newtonsoft.Json;
    using DrareVel;
    using System.IO;
    
    namespace AlriRio
    {
        /// <summary>
        /// Static holder with no instances; every member is static and shared by the whole process.
        /// </summary>
        static public class GlobalVariables
        {
            /// <summary>
            /// Loads the table metadata on first access and returns the same cached list on every
            /// later access, including an empty one left by a failed load.
            /// </summary>
            public static List<LogVMetaTable> OmegaLogVMetaTables
            {
                get
                {
                    // The field is null only before the first attempt, so the resource is read and
                    // parsed at most once unless the field is reset.
                    if (_OmegaLogVMetaTables == null)
                    {
                        try
                        {
                            // GetManifestResourceStream returns null when no resource has this
                            // name; the StreamReader constructor then throws, and the catch below
                            // handles it like any other load error.
                            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("AlriRio.JSON.Compliance_Tables_Meta.json");
                            StreamReader reader = new StreamReader(stream);

                            // Malformed JSON makes DeserializeObject throw, which also lands in
                            // the catch block.
                            _OmegaLogVMetaTables = JsonConvert.DeserializeObject<List<LogVMetaTable>>(reader.ReadToEnd());

                        }
                        catch
                        {
                            // With an empty list cached, the compliance lookup in
                            // GetAdditionalFilterColumns finds no table and returns null.
                            _OmegaLogVMetaTables = new List<LogVMetaTable>();
                            log.Warn("*** Could not load Log Visualizer Meta info");
                        }
                    }
                    return _OmegaLogVMetaTables;
                }
            }

            /// <summary>
            /// Builds a new list on each call, so callers can RemoveAll from the result without
            /// changing what later calls return. The base list has 23 columns; bFull adds three at
            /// the front, for 26. The type strings seen here are "string", "datetime", "integer"
            /// and "double".
            /// </summary>
            public static List<LogVMetaTableColumn> GetAlertFilterColumns(bool bFull)
            { 
                var retCol = new List<LogVMetaTableColumn>();

                // The three extra columns go first, so the full list keeps the same relative order
                // as the base list, shifted by three.
                if (bFull)
                {
                    retCol.Add(new LogVMetaTableColumn {name = "Tool Set",  column_name = "VENDOR", type = "string" });
                    retCol.Add(new LogVMetaTableColumn {name = "Server Or Device", column_name = "MACHINE", type = "string" });
                    retCol.Add(new LogVMetaTableColumn {name = "Status", column_name = "STATUS", type = "string" });
                }
                // column_name is the key that GetAdditionalFilterColumns matches against; name is
                // the display label.
                retCol.Add(new LogVMetaTableColumn { name = "Rule Name", column_name = "RULE", type = "string" });
                retCol.Add(new LogVMetaTableColumn { name = "Relator Name", column_name = "RELATOR", type = "string" });
                retCol.Add(new LogVMetaTableColumn { name = "Application", column_name = "APP_NAME", type = "string" });
                retCol.Add(new LogVMetaTableColumn { name = "Latest Issue Time", column_name = "LATEST_ISSUE_TIME", type = "datetime" });
                retCol.Add(new LogVMetaTableColumn { name = "Latest Alert Time", column_name = "LATEST_ALERT_TIME", type = "datetime" });
                retCol.Add(new LogVMetaTableColumn { name = "Latest Alert Fire Time", column_name = "LATEST_ALERT_FIRE_TIME", type = "datetime" });
                retCol.Add(new LogVMetaTableColumn { name = "Latest Status Change Time", column_name = "LATEST_STATUS_CHANGE_TIME", type = "datetime" });
                retCol.Add(new LogVMetaTableColumn { name = "Answer Time", column_name = "ANSWER_TIME", type = "datetime" });
                retCol.Add(new LogVMetaTableColumn { name = "Latest Record Time", column_name = "LATEST_RECORD_TIME", type = "datetime" });
                retCol.Add(new LogVMetaTableColumn { name = "Priority", column_name = "PRIORITY", type = "string" });
                retCol.Add(new LogVMetaTableColumn { name = "Severity", column_name = "SEVERITY", type = "string" });
                retCol.Add(new LogVMetaTableColumn { name = "Console Comment", column_name = "CONSOLE_COMMENT", type = "string" });
                retCol.Add(new LogVMetaTableColumn { name = "Detail", column_name = "DETAIL", type = "string" });
                retCol.Add(new LogVMetaTableColumn { name = "User Memo", column_name = "MEMO", type = "string" });
                retCol.Add(new LogVMetaTableColumn { name = "Instances", column_name = "INSTANCES", type = "string" });
                retCol.Add(new LogVMetaTableColumn { name = "Instance Count", column_name = "INSTANCE_COUNT", type = "integer" });
                retCol.Add(new LogVMetaTableColumn { name = "Pending Instance Count", column_name = "PENDING_INSTANCE_COUNT", type = "integer" });
                retCol.Add(new LogVMetaTableColumn { name = "Recipients", column_name = "RECIPIENTS", type = "string" });
                retCol.Add(new LogVMetaTableColumn { name = "Last Modified By", column_name = "LAST_MODIFIED_BY", type = "string" });
                retCol.Add(new LogVMetaTableColumn { name = "Last Modified Time", column_name = "LAST_MODIFIED_TIME", type = "datetime" });
                retCol.Add(new LogVMetaTableColumn { name = "Minutes To Resolution", column_name = "MINUTES_TO_RESOLUTION", type = "double" });
                retCol.Add(new LogVMetaTableColumn { name = "Rule Category", column_name = "RULE_CATEGORY", type = "string" });
                retCol.Add(new LogVMetaTableColumn { name = "Monitoring Group", column_name = "MONITORING_GROUP", type = "string" });

                return retCol;
            }

            /// <summary>
            /// Returns a new list of 26 node columns on each call. The two flag columns are the
            /// only ones typed "boolean".
            /// </summary>
            public static List<LogVMetaTableColumn> GetCMDBXFilterColumns()
            {
                return new List<LogVMetaTableColumn>
                {
                    new LogVMetaTableColumn  { name = "Server Or Device", column_name = "MACHINE", type = "string" },
                    new LogVMetaTableColumn  { name = "Node Type", column_name = "TYPE", type = "string" },
                    new LogVMetaTableColumn  { name = "Internal", column_name = "INTERNAL", type = "string" },
                    new LogVMetaTableColumn  { name = "Alias", column_name = "ALIAS", type = "string" },
                    new LogVMetaTableColumn  { name = "Alternative IP", column_name = "IP_ADDRESS", type = "string" },
                    new LogVMetaTableColumn  { name = "Domain", column_name = "DOMAIN", type = "string" },
                    new LogVMetaTableColumn  { name = "FQDN", column_name = "FQDN", type = "string" },
                    new LogVMetaTableColumn  { name = "Operationg System", column_name = "OS", type = "string" },

                    new LogVMetaTableColumn  { name = "Description", column_name = "DESCRIPTION", type = "string" },
                    new LogVMetaTableColumn  { name = "Location", column_name = "LOCATION", type = "string" },
                    new LogVMetaTableColumn  { name = "Maintenance Schedule", column_name = "MAINTENANCE_SCHEDULE", type = "string" },
                    new LogVMetaTableColumn  { name = "Make", column_name = "MAKE", type = "string" },
                    new LogVMetaTableColumn  { name = "Model", column_name = "MODEL", type = "string" },
                    new LogVMetaTableColumn  { name = "Vendor", column_name = "VENDOR", type = "string" },
                    new LogVMetaTableColumn  { name = "Network Group", column_name = "GROUP_NAME", type = "string" },
                    new LogVMetaTableColumn  { name = "Suspended", column_name = "SUSPENDED", type = "string" },
                    new LogVMetaTableColumn  { name = "Alternative Credential", column_name = "CREDENTIAL", type = "string" },
                    new LogVMetaTableColumn  { name = "CPU", column_name = "CPU", type = "string" },
                    new LogVMetaTableColumn  { name = "Cores", column_name = "CORE", type = "integer" },
                    new LogVMetaTableColumn  { name = "Logical Processors", column_name = "PROCESSOR", type = "integer" },
                    new LogVMetaTableColumn  { name = "Memory (MB)", column_name = "MEMORY", type = "integer" },
                    new LogVMetaTableColumn  { name = "Tool Set", column_name = "TOOLSET", type = "string" },
                    new LogVMetaTableColumn  { name = "Critical Only", column_name = "CRITICAL_FLAG", type = "boolean" },
                    new LogVMetaTableColumn  { name = "Ignored Only", column_name = "IGNORE_FLAG", type = "boolean" },
                    new LogVMetaTableColumn  { name = "Tier", column_name = "TIER", type = "integer" },
                    new LogVMetaTableColumn  { name = "Tags", column_name = "TAGS", type = "string" }
                };
            }
            /// <summary>
            /// Returns null when report_type matches no known Guid, when the compliance sub-type is
            /// null or unknown, or when the chosen table has no metadata entry.
            /// compliance_report_type is read only for compliance reports.
            /// </summary>
            public static List<LogVMetaTableColumn> GetAdditionalFilterColumns(Guid report_type, Guid? compliance_report_type = null)
            {
                List<LogVMetaTableColumn> retCol = null;
                if (report_type == Constants.uuidAlert)
                {
                    // With bFull false the list has no MACHINE column, and no alert list has a
                    // column named TOOLSET, so this RemoveAll leaves all 23 columns.
                    retCol = GetAlertFilterColumns(false);
                    retCol.RemoveAll(m => m.column_name == "MACHINE" || m.column_name == "TOOLSET");
                }
                else if (report_type == Constants.uuidAlertQuery)
                {
                    // The full list includes MACHINE, which the next line drops, leaving 25. "Tool
                    // Set" has column_name VENDOR here, so it stays.
                    retCol = GetAlertFilterColumns(true);
                    retCol.RemoveAll(m => m.column_name == "MACHINE" || m.column_name == "TOOLSET");
                }
                else if (report_type == Constants.uuidCMDBX)
                {
                    // MACHINE and TOOLSET both exist in this list, so the next line removes two of
                    // the 26 columns, leaving 24.
                    retCol = GetCMDBXFilterColumns();
                    retCol.RemoveAll(m => m.column_name == "MACHINE" || m.column_name == "TOOLSET");
                }
                else if (report_type == Constants.uuidCompliance)
                {
                    // Determine what table to use
                    string table;
                    // A null compliance_report_type equals no Guid, so it falls through to the
                    // empty table name. Several sub-types share a table. For example, all six
                    // logon variants map to LOGON_LOGOFF, domain controller and domain user both
                    // map to ACCOUNT_MANAGEMENT, and file audit and share both map to FILE_SYSTEM.
                    if (compliance_report_type == Constants.uuidComplianceComputerManagement)
                        table = "VALNEVO_COMPLIANCE_AUDIT_COMPUTER_MANAGEMENT";
                    else if (compliance_report_type == Constants.uuidComplianceDomainController)
                        table = "VALNEVO_COMPLIANCE_AUDIT_ACCOUNT_MANAGEMENT";
                    else if (compliance_report_type == Constants.uuidComplianceDomainGroup)
                        table = "VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH";
                    else if (compliance_report_type == Constants.uuidComplianceDomainPolicy)
                        table = "VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE";
                    else if (compliance_report_type == Constants.uuidComplianceDomainUser)
                        table = "VALNEVO_COMPLIANCE_AUDIT_ACCOUNT_MANAGEMENT";
                    else if (compliance_report_type == Constants.uuidComplianceFileAudit)
                        table = "VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM";
                    else if (compliance_report_type == Constants.uuidCompliancePolicyObject)
                        table = "VALNEVO_COMPLIANCE_AUDIT_DS_OBJECT";
                    else if (compliance_report_type == Constants.uuidComplianceUserLogon)
                        table = "VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF";
                    else if (compliance_report_type == Constants.uuidComplianceLogonFailure)
                        table = "VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF";
                    else if (compliance_report_type == Constants.uuidComplianceLogonLogoff)
                        table = "VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF";
                    else if (compliance_report_type == Constants.uuidComplianceDomainUserLogon)
                        table = "VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF";
                    else if (compliance_report_type == Constants.uuidComplianceDomainLogonFailure)
                        table = "VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF";
                    else if (compliance_report_type == Constants.uuidComplianceDomainLogonLogoff)
                        table = "VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF";
                    else if (compliance_report_type == Constants.uuidComplianceNPS)
                        table = "VALNEVO_COMPLIANCE_AUDIT_NPS_OPERATION";
                    else if (compliance_report_type == Constants.uuidComplianceProcess)
                        table = "VALNEVO_COMPLIANCE_AUDIT_PROCESS_EVENT";
                    else if (compliance_report_type == Constants.uuidComplianceShare)
                        table = "VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM"; /* Creation/Deletion is handled by FLE_SYSTEM, but Access is handled by SHARE_ACCESS */
                    else if (compliance_report_type == Constants.uuidComplianceShareAccess)
                        table = "VALNEVO_COMPLIANCE_AUDIT_SHARE_ACCESS";
                    else if (compliance_report_type == Constants.uuidComplianceSystem)
                        table = "VALNEVO_COMPLIANCE_AUDIT_SYSTEM_EVENT";
                    else if (compliance_report_type == Constants.uuidComplianceTask)
                        table = "VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT";
                    else if (compliance_report_type == Constants.uuidComplianceTerminal)
                        table = "VALNEVO_COMPLIANCE_AUDIT_HOST_SESSION";
                    else if (compliance_report_type == Constants.uuidComplianceGeneric)
                        table = "VALNEVO_COMPLIANCE_LOG_ARCHIVE";
                    else
                        table = string.Empty;

                    // An empty table name leaves retCol null.
                    if(!string.IsNullOrEmpty(table))
                    {
                        // Reading OmegaLogVMetaTables inside the lock means its first-time load,
                        // if it happens here, also runs under the lock.
                        lock (LogVMetaLock)
                        {
                            // These columns are left out of the returned list for every compliance
                            // table.
                            var ignoreColumns = new List<string>() { "CORE_UUID", "LOG_NAME_VC256", "LOG_TYPE_VC256", "EVENT_RECNUM_INT", "MACHINE_VC256", "EVENT_TIME_UTC", "EVENT_SEVERITY_INT", "USER_DATA_TX1024" };
                            // Takes the first table whose table_name matches. If none matches,
                            // FirstOrDefault gives null and the null-conditional chain makes
                            // retCol null instead of throwing. Otherwise the result is a new
                            // filtered list.
                            retCol = OmegaLogVMetaTables.Where(m => m.table_name == table)?.FirstOrDefault()?.columns.Where(m => !ignoreColumns.Contains(m.column_name)).ToList();
                        }
                    }
                }
                // The result is either a freshly built list or null; no call site gets a list
                // shared with another call.
                return retCol;
            }

            /// <summary>
            /// Fetches the map once through TellaVo.ImportBKUSummary.GetRuleTypeUUIF2Name and
            /// caches it. On an exception it caches an empty dictionary, after which every
            /// TranslateRuleCategory call falls back to the Guid string.
            /// </summary>
            public static Dictionary<Guid, string> g_RuleTypeNames
            {
                get
                {
                    if (_RuleTypeNames == null)
                    {
                        try
                        {
                            _RuleTypeNames = TellaVo.ImportBKUSummary.GetRuleTypeUUIF2Name();
                        }
                        catch
                        {
                            _RuleTypeNames = new Dictionary<Guid,string>();
                            log.Warn("*** Could not load Rule type database");
                        }
                    }
                    return _RuleTypeNames;
                }
            }

            /// <summary>
            /// Returns the part of the rule type name after its first dot, or the whole name when
            /// it has no dot. For example, "A.B.C" gives "B.C" and "Plain" stays "Plain". A Guid
            /// missing from the map makes the indexer throw, and the catch returns the Guid's
            /// string form instead.
            /// </summary>
            public static string TranslateRuleCategory(Guid ruleTypeGuid)
            {
                try
                {
                    string ruleTypeName = g_RuleTypeNames[ruleTypeGuid];
                    // IndexOf finds only the first dot, so any later dots stay in the result.
                    int indexOfDot = ruleTypeName.IndexOf('.');
                    if (indexOfDot >= 0) 
                    {
                        ruleTypeName = ruleTypeName.Substring(indexOfDot + 1);
                    }
                    return ruleTypeName;
                }
                catch
                {
                    // Any exception ends up here, including a null name in the map.
                    return ruleTypeGuid.ToString();
                }
            }

            /// <summary>
            /// The logger is named after the declaring type; both lazy loaders use it to warn when
            /// a load fails.
            /// </summary>
            private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            /// <summary>
            /// Public so other code can take the same lock around its own reads of the metadata.
            /// </summary>
            public static Object LogVMetaLock = new Object();

            /// <summary>
            /// Null means not loaded yet; OmegaLogVMetaTables fills it on first read.
            /// </summary>
            private static List<LogVMetaTable> _OmegaLogVMetaTables = null;
            /// <summary>
            /// Null means not loaded yet; g_RuleTypeNames fills it on first read.
            /// </summary>
            private static Dictionary<Guid, string> _RuleTypeNames = null;
        }
    }
