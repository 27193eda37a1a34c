/*
 * Exposes a rule database to a host through a marshal-by-reference object. One of the three
 * InitializeCOPIA* methods prepares the storage backend (SQL Server, SQL Server Compact or
 * SQLite). After that, Search, CheckDatabase, PrimeEFInternalViewCache and GetCommonRuleSubFolders
 * each work through FenteZo_COPIA, and all but CheckDatabase open their own short-lived context.
 * Initialize(host) stores the DomainHost that receives progress messages, important log lines,
 * benchmark timings and audit logs. Search turns a user pattern into either a case-insensitive
 * regex or an exact name comparison, then maps each matching rule to an OmegaDbObject whose type
 * label comes from GetRuleTypeString.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Security.Principal;
using System.Configuration.Install;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Reflection.Emit;
using System.Data.Entity;

using DrareVel;
using TellaVo;
using DraleTo;
using RalriTor;
using System.CodeDom;

using FenraBex;
using FenraBex.Models;
using CyneTec;
using System.Data.Entity.Core.Objects;
using BrireVia;
using EvdeNix;
using Constants = EvdeNix.Constants;
using System.Runtime.Remoting.Messaging;
using GarroLia;

namespace SyviLio
{
    [Serializable]
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Set by Initialize and null until then; while null, audit logs and progress messages are
        /// silently dropped and the logger gets no important-message callback.
        /// </summary>
        private DomainHost _host;

        /// <summary>
        /// Reaches the engine as the fnExternalSaveAuditLogs delegate built in GetDbAuditUser, so
        /// audit records written during a database operation are forwarded to the host with this
        /// object passed as the source.
        /// </summary>
        public void ExternalSaveAuditLogs(List<DbAuditLog> logs, Guid batchId, DbAuditUser auditUser)
        {
            if( _host != null)
            {
                _host.SaveAuditLogs(this, logs, batchId, auditUser);
            }
        }

        public void Initialize(DomainHost host)
        {
			_host = host;
			// BenchmarkTest._default_callback is static, so this routes timings from every
			// BenchmarkTest without its own callback to the host, not just timings from this
			// object; a null host throws here.
			BenchmarkTest._default_callback = host.fnlogBM;
		}

		public void ConfigureLogger(string path, string engineName, bool bUnicodeLog)
		{
			// If this runs before Initialize, the important-message callback passed in is null.
			Utilities.ConfigureSDKLogger(path, engineName, _host?.logImportant, false, bUnicodeLog, 5, "5MB");
		}


        /// <summary>
        /// Given as the progress callback to FenteZo_COPIA.Initialize by all three InitializeCOPIA*
        /// methods; each message is logged at informational level.
        /// </summary>
        private void updateProgressMessage(string message)
        {
            if ( _host != null )
            {
                _host.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, message);
            }
        }

        public List<OmegaDbObject> Search(string pattern, bool bPartial)
        {
            List<OmegaDbObject> allDBObjects = new List<OmegaDbObject>();

            // Partial matching wraps plain text only: "host" becomes "*host*", while "ho?t",
            // "*host" and "regex:..." are left as typed; an empty pattern is not wrapped and is
            // rejected below.
            if (bPartial && !string.IsNullOrEmpty(pattern) && (!pattern.Contains("*") && !pattern.Contains("?") && !pattern.StartsWith("regex:", StringComparison.OrdinalIgnoreCase)))
            {
                pattern = "*" + pattern + "*";
            }

            Regex re = null;

            // A lone "*" would match every rule, so it is refused together with an empty pattern.
            if (string.IsNullOrEmpty(pattern) || pattern == "*")
            {
                throw new MyUserException("Search pattern is not specified");
            }
            else if (pattern.StartsWith("regex:", StringComparison.OrdinalIgnoreCase))
            {
                // Drops the six-character prefix and any leading spaces, so "regex: ^Host" becomes
                // "^Host"; a malformed expression makes the Regex constructor throw
                // ArgumentException.
                pattern = pattern.Substring(6).TrimStart(' ');
                re = new Regex(pattern, RegexOptions.IgnoreCase);
            }
            else if (pattern.IndexOf('*') >= 0 || pattern.IndexOf('?') >= 0)
            {
                // Wildcard patterns are converted by IsLikeRegEx; a pattern with no wildcard and
                // no prefix leaves re null and falls through to the exact comparison below.
                re = Utilities.IsLikeRegEx(pattern, false, false, false);
            }

            using (var context = FenteZo_COPIA.GetDbContext())
            {
                // Only names are loaded and they are sorted, so the results come back in name
                // order.
                var rule_names = context.omegasdkrules.OrderBy(m => m.name).Select( m => m.name).ToList();

                foreach (var rule_name in rule_names)
                {
                    bool bfound = false;

                    if( re != null )
                    {
                        if( re.IsMatch(rule_name))
                        {
                            bfound = true;
                        }
                    }
                    else
                    {
                        // The ignoreCase argument is true, so "HostRule" equals "hostrule".
                        if( String.Compare(rule_name, pattern, true) == 0 )
                        {
                            bfound = true;
                        }
                    }

                    if (bfound)
                    {
                        // Each match is loaded again in full by name; if GetRuleTypeString throws
                        // for an unknown rule, the whole search fails and no partial list is
                        // returned.
                        var x = context.GetRuleByName(rule_name);

                        OmegaDbObject dbObject = new OmegaDbObject
                        {
                            uuid = x.uuid,
                            create_time_utc = x.record_header.create_time_utc,
                            modify_time_utc = x.record_header.modify_time_utc,
                            name = x.name,
                            description = x.description,
                            folderPath = x.folderPath,
                            type = GetRuleTypeString(x)
                        };

                        allDBObjects.Add(dbObject);
                    }
                }

                return allDBObjects;
            }
        }

        private GarroLia.DbAuditUser GetDbAuditUser(OmegaDbAuditUser auditUser)
        {
            // Returns null when there is no audit user or its user name is empty, so no audit
            // callback is attached in that case.
            return (auditUser == null || string.IsNullOrEmpty(auditUser.user)) ? null : new GarroLia.DbAuditUser
            {
                user = auditUser.user,
                workstation = auditUser.workstation,
                newOwner = auditUser.newOwner,
                fnExternalSaveAuditLogs = new ExternalSaveAuditLogs(ExternalSaveAuditLogs)
            };
        }
		public void InitializeCOPIASqlServer(string sqlserver, string database, SQLMILogonOption? sqlmi, string logon, string password, bool trust_server_certificate, bool encrypt, bool bSqlLog, bool bDisableEDMX)
		{
			// A static flag, set before initialization so the chosen backend starts with it; it
			// applies process-wide, not just to this object.
			DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;

			// When sqlmi is null, a null description is passed and the JSON builder receives no
			// SQL MI logon option.
			string configuration = FenteZo_COPIA.GetSqlServerJson(sqlserver, database, sqlmi?.GetEnumDescription(), logon, password, trust_server_certificate, encrypt, bSqlLog);

			if (!FenteZo_COPIA.Initialize(CyneTec.MitaBexType.SQLServer, configuration, string.Empty, updateProgressMessage))
			{
				throw new MyUserException("Failed to initialize COPIA library");
			}
		}

        public void InitializeCOPIASce(string path, bool bSqlLog, bool bDisableEDMX)
        {
            DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;

            string configuration = FenteZo_COPIA.GetSqlServerCompactJson(path, bSqlLog);

            if ( !FenteZo_COPIA.Initialize(CyneTec.MitaBexType.SQLServerCompact, configuration, string.Empty, updateProgressMessage) )
            {
                throw new MyUserException("Failed to initialize COPIA library");
            }
        }

		public void InitializeCOPIASqlite(string path, bool bSqlLog, bool bDisableEDMX)
		{
			DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;

			string configuration = FenteZo_COPIA.GetSqliteJson(path, bSqlLog);

			if (!FenteZo_COPIA.Initialize(CyneTec.MitaBexType.SQLite, configuration, string.Empty, updateProgressMessage))
			{
				throw new MyUserException("Failed to initialize COPIA library");
			}
		}



        public void CheckDatabase()
        {
            if ( !FenteZo_COPIA.CheckDatabase() )
            {
                throw new MyUserException("Database integrity checking failed");
            }
        }

        /// <summary>
        /// The query runs only for its effect on the context; the row it fetches is discarded and
        /// nothing is returned.
        /// </summary>
        private void InternalPrimeEFType<T>(FenraBexContext context) where T : OmegaSDKRuleTable
        {
            var first = context.omegasdkrules.OfType<T>().FirstOrDefault();
        }

        public void PrimeEFInternalViewCache()
        {
            using (var context = FenteZo_COPIA.GetDbContext())
            {
                using (BenchmarkTest t = new BenchmarkTest("Pelvatra Omega for VMware: PrimeEFInternalViewCache"))
                {
                    // IsSubclassOf also matches indirect subclasses, but only types declared in
                    // the assembly of OmegaSDKRuleTable are found.
                    var types = typeof(OmegaSDKRuleTable).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList();
                    // The private generic method is looked up by its name string, so renaming
                    // InternalPrimeEFType makes GetMethod return null and the loop below throw.
                    var method = typeof(OmegaWebApi).GetMethod("InternalPrimeEFType", BindingFlags.NonPublic | BindingFlags.Instance);

                    foreach (var type in types)
                    {
                        // These two rule tables are left out of the priming pass.
                        if (type == typeof(OmegaSDKRuleServiceTable) || type == typeof(OmegaSDKRulePerfTable))
                        {
                            continue;
                        }

                        // Closes the generic method over each subclass so one OfType<T> query runs
                        // per rule table on the shared context; any exception inside arrives
                        // wrapped in TargetInvocationException.
                        method.MakeGenericMethod(type).Invoke(this, new[] { context });
                    }
                }
            }
        }

        /// <summary>
        /// The checks run top to bottom and the first matching class wins. The three VMware table
        /// families are split further by their rule_type uuid: for example, a VMware status table
        /// whose rule_type equals Constants.uuidClusterStatus yields "CLUSTERSTATUS". A uuid that
        /// matches none of a family's values throws MyUserException.
        /// </summary>
        private string GetRuleTypeString(OmegaSDKRuleTable rule)
        {
            if (rule is OmegaSDKRulePSTable)
            {
                return "PS";
            }
            if (rule is OmegaSDKRuleVMwarePerformanceTable)
            {
                if (rule.rule_type == Constants.uuidHostPerformance)
                {
                    return "HOSTPERFORMANCE";
                }
                else if (rule.rule_type == Constants.uuidVMPerformance)
                {
                    return "VMPERFORMANCE";
                }
                else if (rule.rule_type == Constants.uuidResourcePoolPerformance)
                {
                    return "RESOURCEPOOLPERFORMANCE";
                }
                else if (rule.rule_type == Constants.uuidClusterPerformance)
                {
                    return "CLUSTERPERFORMANCE";
                }
                else if (rule.rule_type == Constants.uuidDatacenterPerformance)
                {
                    return "DATACENTERPERFORMANCE";
                }
                else
                {
                    throw new MyUserException("Unknown Rule Type: {0}", rule.rule_type);
                }
            }
            if (rule is OmegaSDKRuleVMwareSummaryTable)
            {
                if (rule.rule_type == Constants.uuidHostSummary)
                {
                    return "HOSTSUMMARY";
                }
                else if (rule.rule_type == Constants.uuidVMSummary)
                {
                    return "VMSUMMARY";
                }
                else if (rule.rule_type == Constants.uuidResourcePoolSummary)
                {
                    return "RESOURCEPOOLSUMMARY";
                }
                else if (rule.rule_type == Constants.uuidClusterSummary)
                {
                    return "CLUSTERSUMMARY";
                }
                else
                {
                    throw new MyUserException("Unknown Rule Type: {0}", rule.rule_type);
                }
            }
            if (rule is OmegaSDKRuleVMwareStatusTable)
            {
                if (rule.rule_type == Constants.uuidVMStatus)
                {
                    return "VMSTATUS";
                }
                else if (rule.rule_type == Constants.uuidDatacenterStatus)
                {
                    return "DATACENTERSTATUS";
                }
                else if (rule.rule_type == Constants.uuidClusterStatus)
                {
                    return "CLUSTERSTATUS";
                }
                else if (rule.rule_type == Constants.uuidResourcePoolStatus)
                {
                    return "RESOURCEPOOLSTATUS";
                }
                else
                {
                    throw new MyUserException("Unknown Rule Type: {0}", rule.rule_type);
                }
            }
            if (rule is OmegaSDKRuleHostStatusTable)
            {
                return "HOSTSTATUS";
            }
            if (rule is OmegaSDKRuleHardwareStatusTable)
            {
                return "HARDWARESTATUS";
            }
            if (rule is OmegaSDKRuleSnapshotTable)
            {
                return "SNAPSHOT";
            }
            if (rule is OmegaSDKRuleVersionAndPatchTable)
            {
                return "VERSIONANDPATCH";
            }
            if (rule is OmegaSDKRulevCenterIdleSessionTable)
            {
                return "VCENTERIDLESESSION";
            }
            if (rule is OmegaSDKRuleGuestToolTable)
            {
                return "GUESTTOOL";
            }
            if (rule is OmegaSDKRuleDatastoreVolumeTable)
            {
                return "DATASTOREVOLUME";
            }
            if (rule is OmegaSDKRuleDatastoreVisibilityTable)
            {
                return "DATASTOREVISIBILITY";
            }


            // An unrecognized class throws a plain Exception here, unlike the unknown-uuid cases
            // above, which throw MyUserException.
            throw new Exception("Unknown Rule type: " + rule.GetType().ToString());
        }

        /// <summary>
        /// Only the type "PS", in any letter case, returns folders: the distinct non-empty
        /// folderPath values of PS rules. Any other type gives an empty list, and a null type
        /// throws when ToUpper is called.
        /// </summary>
        public List<String> GetCommonRuleSubFolders(string type)
        {
                List<OmegaDbObject> ruleDescriptions = new List<OmegaDbObject>();

                using (var context = FenteZo_COPIA.GetDbContext())
                {
                    string _type = type.ToUpper();

                    if (_type == "PS")
                    {
                        return context.omegasdkrules.OfType<OmegaSDKRulePSTable>().Where(m => string.IsNullOrEmpty(m.folderPath) == false).Select(m => m.folderPath).Distinct().ToList();
                    }
                    else
                    {
                        return new List<String>();
                    }
                }
            }
    }
}
