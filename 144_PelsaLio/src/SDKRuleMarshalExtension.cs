/*
 * Converts stored rule rows into the rule objects the rest of the program uses, and looks a stored
 * rule up by its name. TranslateDbObject tests the row against each known table type in turn. For
 * the first match, it copies that type's fields onto a new rule object of the matching kind,
 * including ordered child lists for the service, performance and script kinds. GetRuleByName first
 * reads the raw discriminator text for a name with a SQL query. It then maps that text to a table
 * type with DetermineRuleType and runs the generic InternalGetRuleByNameAndType for that type
 * through reflection. A typical caller passes the row returned by GetRuleByName straight into
 * TranslateDbObject.
 */
using RalriTor;
using TellaVo;
using PelvatraOmegaforSQLServer_DATA;
using PelvatraOmegaforSQLServer_DATA.Models;
using QuaveDex;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;

namespace PelsaLio
{
    /// <summary>
    /// This class contains conversion functions between the OmegaSDKRule classes and the OmegaRule classes
    /// </summary>

    public static class SDKRuleMarshalExtension
    {
        /// <summary>
        /// Builds the rule object that matches the concrete table type of the given row. Each
        /// branch follows the same steps: create the target, copy the shared base data, copy the
        /// kind-specific fields one by one, set the supported node types, and return at once. So at
        /// most one branch runs per call. Adding a new rule kind means adding a branch here;
        /// otherwise rows of that kind reach the exception at the end.
        /// </summary>
        public static OmegaRuleBase TranslateDbObject(this OmegaSDKRuleTable rule)
        {
            // A null row gives a null result rather than an exception, so callers that pass the
            // result of GetRuleByName for an unknown name get null back.
            if (rule == null)
                return null;

            // The checks use "is", so a row whose type derives from one of the tested table types
            // is taken by the first branch that matches. Any new derived table type must therefore
            // be tested before its base type.
            if (rule is OmegaSDKRuleServiceTable)
            {
                // The service table row becomes a baseline service rule.
                var ret = new OmegaBaselineRuleService();
                // The shared base data is copied before the kind-specific fields. Any field that
                // both steps write ends up with the value assigned below.
                ret.AssignOmegaRuleBaseData(rule);
                // The preceding "is" test guarantees this "as" cast is not null, so the field
                // reads below need no further check.
                OmegaSDKRuleServiceTable r = rule as OmegaSDKRuleServiceTable;
                ret.stalled = r.stalled;
                ret.installed = r.installed;
                ret.not_installed = r.not_installed;
                ret.running = r.running;
                ret.stopped = r.stopped;
                ret.paused = r.paused;
                ret.start_pending = r.start_pending;
                ret.stop_pending = r.stop_pending;
                ret.continue_pending = r.continue_pending;
                ret.pause_pending = r.pause_pending;
                ret.method = r.method;
                ret.action = r.action;
                ret.fire_even_corrected = r.fire_even_corrected;
                ret.fire_individual = r.fire_individual;
                ret.fina = r.fina;
                ret.ignore_disabled = r.ignore_disabled;
                // When the child collection is null, no list is assigned and the target keeps
                // whatever its constructor gave it. An empty collection still produces a new,
                // empty list.
                if (r.omegasdkruleoneservices != null)
                {
                    ret.omegaruleoneservices = new List<OmegaRuleOneService>();
                    // Children are copied in display_name order rather than stored order. For
                    // example, entries named "Zeta" and "Alpha" come out as Alpha, then Zeta.
                    // ToList takes the sorted snapshot before the loop starts adding to the new
                    // list.
                    foreach (var q in r.omegasdkruleoneservices.OrderBy(m => m.display_name).ToList())
                    {
                        // Each child becomes a new object, and only display_name, service_name,
                        // use_regexp and use_macro are carried over.
                        ret.omegaruleoneservices.Add(new OmegaRuleOneService() { display_name = q.display_name, service_name = q.service_name, use_regexp = q.use_regexp, use_macro = q.use_macro });
                    }
                }
                // Only the service, performance and script branches set product. The SQL-specific
                // branches below leave it as the target type sets it.
                ret.product = Marshal.GetProductName();
                // A fresh list is built on every call, so a caller that changes one rule's node
                // types does not affect any other rule.
                ret.supported_node_types = new List<string>() { "windows", "cluster node" };
                return ret;
            }

            // The performance table row becomes a baseline performance rule. It carries both
            // top-level counter settings and an ordered list of sub-counters.
            if (rule is OmegaSDKRulePerfTable)
            {
                var ret = new OmegaBaselineRulePerf();
                ret.AssignOmegaRuleBaseData(rule);
                OmegaSDKRulePerfTable r = rule as OmegaSDKRulePerfTable;
                ret.rule_option = r.rule_option;
                ret.method = r.method;
                ret.perf_object = r.perf_object;
                ret.perf_counter = r.perf_counter;
                ret.perf_instance_include = r.perf_instance_include;
                ret.perf_instance = r.perf_instance;
                ret.instance_use_regexp = r.instance_use_regexp;
                ret.algorithm = r.algorithm;
                ret.calculation = r.calculation;
                ret.delta_interval = r.delta_interval;
                ret.scale = r.scale;
                ret.compare = r.compare;
                ret.value_1 = r.value_1;
                ret.value_2 = r.value_2;
                ret.acceptable_operation = r.acceptable_operation;
                ret.approaching_limit = r.approaching_limit;
                ret.at_limit = r.at_limit;
                ret.exceed_limit = r.exceed_limit;
                ret.major_overload = r.major_overload;
                ret.continue_check = r.continue_check;
                ret.subrule_logic = r.subrule_logic;
                ret.fire_individual = r.fire_individual;
                ret.fina = r.fina;
                ret.match_instance = r.match_instance;
                ret.save_prd_only = r.save_prd_only;
                ret.volume_label_condition = r.volume_label_condition;
                ret.volume_label_value = r.volume_label_value;
                ret.volume_label_match_case = r.volume_label_match_case;
                ret.volume_label_match_whole_word = r.volume_label_match_whole_word;

                // The sub-counter list follows the same null rule as the service children: null
                // leaves the target list unassigned, while empty gives an empty list.
                if (r.omegasdkruleonecounters != null)
                {
                    ret.omegaruleonecounters = new List<OmegaRuleOneCounter>();
                    // Sub-counters are ordered by rank, not by name. Ranks 3, 1 and 2 therefore
                    // come out in the order 1, 2, 3. This order is the only place rank is used,
                    // because rank is not among the copied fields.
                    foreach (var q in r.omegasdkruleonecounters.OrderBy(m => m.rank).ToList())
                    {
                        // Each sub-counter is copied field by field, including formula and
                        // var_name, into a new object. The result holds no reference to the stored
                        // child rows.
                        ret.omegaruleonecounters.Add(new OmegaRuleOneCounter()
                        {
                            subrule_type = q.subrule_type,
                            formula = q.formula,
                            perf_object = q.perf_object,
                            perf_counter = q.perf_counter,
                            perf_instance_include = q.perf_instance_include,
                            perf_instance = q.perf_instance,
                            instance_use_regexp = q.instance_use_regexp,
                            algorithm = q.algorithm,
                            calculation = q.calculation,
                            delta_interval = q.delta_interval,
                            scale = q.scale,
                            compare = q.compare,
                            value_1 = q.value_1,
                            value_2 = q.value_2,
                            var_name = q.var_name
                        });
                    }
                }
                ret.product = Marshal.GetProductName();
                ret.supported_node_types = new List<string>() { "windows", "cluster node" };
                return ret;
            }

            // The script table row becomes a baseline script rule with its parameters.
            if (rule is OmegaSDKRulePSTable)
            {
                var ret = new OmegaBaselineRulePS();
                ret.AssignOmegaRuleBaseData(rule);
                OmegaSDKRulePSTable r = rule as OmegaSDKRulePSTable;
                ret.timeout = r.timeout;
                ret.broken_if_timeout = r.broken_if_timeout;
                ret.script = r.script;
                ret.title = r.title;
                ret.hide_script = r.hide_script;
                ret.pre_script = r.pre_script;

                // The parameter list keeps the same null-versus-empty behaviour as the other child
                // lists.
                if (r.omegasdkrulepsparams != null)
                {
                    ret.parameters = new List<OmegaRulePSParam>();
                    // Parameters are sorted by name. For example, "b" and "a" come out as a, then
                    // b. Only name, value and type are copied.
                    foreach (var q in r.omegasdkrulepsparams.OrderBy(m => m.name).ToList())
                    {
                        ret.parameters.Add(new OmegaRulePSParam()
                        {
                            name = q.name,
                            value = q.value,
                            type = q.type
                        });
                    }
                }
                ret.product = Marshal.GetProductName();
                // Unlike the service and performance kinds, the script kind also lists "unix" and
                // "sqlmi" as node types.
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }

            // From here on, each branch maps a SQL-specific table type to its rule class. None of
            // these branches call Marshal.GetProductName.
            if (rule is OmegaSDKRuleSQLQueryTable) 
            {
                // The query rule carries the statement, its execution and comparison options, the
                // result display settings, the attachment settings and the row-change ignore
                // flags.
                var ret = new OmegaSDKRuleSQLQuery();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleSQLQueryTable;
                ret.StatementToExecute = r.StatementToExecute;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLDatabaseName = r.SQLDatabaseName;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.CheckOption = r.CheckOption;
                ret.ComparisonColumn = r.ComparisonColumn;
                ret.ExecuteOption = r.ExecuteOption;
                ret.PerfColumn = r.PerfColumn;
                ret.RuleCondition = r.RuleCondition;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.IncludeCompleteQueryResult = r.IncludeCompleteQueryResult;
                ret.SaveFirstRow = r.SaveFirstRow;
                ret.ShowQueryInResult = r.ShowQueryInResult;
                ret.ShowResultInTabularFormat = r.ShowResultInTabularFormat;
                ret.Object = r.Object;
                ret.Counter = r.Counter;
                ret.Instance = r.Instance;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.AttachCSV = r.AttachCSV;
                ret.AttachFileName = r.AttachFileName;
                ret.AttachLimitMB = r.AttachLimitMB;
                ret.IgnoreNewRow = r.IgnoreNewRow;
                ret.IgnoreRemovedRow = r.IgnoreRemovedRow;
                ret.IgnoreChangedRow = r.IgnoreChangedRow;
                ret.IgnoreEmptyResult = r.IgnoreEmptyResult;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // The logon rule copies only the instance name, the timeout and the instance exclusion
            // list beyond the base data.
            if (rule is OmegaSDKRuleSQLLogonTable) 
            {
                var ret = new OmegaSDKRuleSQLLogon();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleSQLLogonTable;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.SQLTimeout = r.SQLTimeout;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // The job rule copies the job name, the per-status check flags, the last-run and
            // running-time limits, and the break conditions.
            if (rule is OmegaSDKRuleSQLJobTable) 
            {
                var ret = new OmegaSDKRuleSQLJob();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleSQLJobTable;
                ret.SQLJobName = r.SQLJobName;
                ret.CheckFailedJobs = r.CheckFailedJobs;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.SQLTimeout = r.SQLTimeout;
                ret.CheckCancelledJobs = r.CheckCancelledJobs;
                ret.CheckUnknownJobs = r.CheckUnknownJobs;
                ret.CheckSucceededJobs = r.CheckSucceededJobs;
                ret.CheckProgressingJobs = r.CheckProgressingJobs;
                ret.IgnoreJobLastRunTime = r.IgnoreJobLastRunTime;
                ret.LastRunTimeType = r.LastRunTimeType;
                ret.LastRunTimeTypeValue = r.LastRunTimeTypeValue;
                ret.LastRunTimeTypeUnit = r.LastRunTimeTypeUnit;
                ret.CheckJobIsRunning = r.CheckJobIsRunning;
                ret.JobRunningHours = r.JobRunningHours;
                ret.JobRunningMinutes = r.JobRunningMinutes;
                ret.SaveSLA = r.SaveSLA;
                ret.ExcludeDisabledJobs = r.ExcludeDisabledJobs;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.RuleBrakingCondition = r.RuleBrakingCondition;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                // This node type list leaves out "sqlmi", as does the backup branch. Most other
                // SQL branches include it.
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix" };
                return ret;
            }
            // The concurrent-user rule copies the three threshold levels (low, medium, critical)
            // with the database options. Its per-database flag is CheckIndividualDBSpace, not
            // CheckIndividualDB.
            if (rule is OmegaSDKRuleConcurrentUserTable) 
            {
                var ret = new OmegaSDKRuleConcurrentUser();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleConcurrentUserTable;
                ret.low = r.low;
                ret.medium = r.medium;
                ret.critical = r.critical;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLDatabaseName = r.SQLDatabaseName;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.DatabaseOption = r.DatabaseOption;
                ret.CheckIndividualDBSpace = r.CheckIndividualDBSpace;
                ret.ExcludeSumOfDB = r.ExcludeSumOfDB;
                ret.SaveIndividualPerfData = r.SaveIndividualPerfData;
                ret.SavePredictorOnly = r.SavePredictorOnly;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // The lock rule copies the same threshold and database options as the concurrent-user
            // branch. It uses CheckIndividualDB and adds ExclsiveLocks.
            if (rule is OmegaSDKRuleSQLLockTable) 
            {
                var ret = new OmegaSDKRuleSQLLock();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleSQLLockTable;
                ret.low = r.low;
                ret.medium = r.medium;
                ret.critical = r.critical;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLDatabaseName = r.SQLDatabaseName;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.DatabaseOption = r.DatabaseOption;
                ret.CheckIndividualDB = r.CheckIndividualDB;
                ret.ExcludeSumOfDB = r.ExcludeSumOfDB;
                ret.SaveIndividualPerfData = r.SaveIndividualPerfData;
                ret.SavePredictorOnly = r.SavePredictorOnly;
                // The property name is used exactly as spelled on both types.
                ret.ExclsiveLocks = r.ExclsiveLocks;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // The deadlock rule copies only connection, break and database options, with no
            // thresholds.
            if (rule is OmegaSDKRuleSQLDeadlockTable) 
            {
                var ret = new OmegaSDKRuleSQLDeadlock();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleSQLDeadlockTable;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLDatabaseName = r.SQLDatabaseName;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.DatabaseOption = r.DatabaseOption;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // The backup rule copies a maximum backup age split into days, hours and minutes, plus
            // the databases to exclude.
            if (rule is OmegaSDKRuleDatabaseBackupTable) 
            {
                var ret = new OmegaSDKRuleDatabaseBackup();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleDatabaseBackupTable;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLDatabaseName = r.SQLDatabaseName;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.BackupDays = r.BackupDays;
                ret.BackupHours = r.BackupHours;
                ret.BackupMinutes = r.BackupMinutes;
                ret.ExcludeSpecifiedDb = r.ExcludeSpecifiedDb;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                // "sqlmi" is left out here. The integrity-check branch below has the same day,
                // hour and minute fields but includes "sqlmi".
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix" };
                return ret;
            }
            // The integrity-check rule copies a check age split into days, hours and minutes, plus
            // the databases to exclude.
            if (rule is OmegaSDKRuleDatabaseIntegrityCheckTable) 
            {
                var ret = new OmegaSDKRuleDatabaseIntegrityCheck();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleDatabaseIntegrityCheckTable;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLDatabaseName = r.SQLDatabaseName;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.CheckDays = r.CheckDays;
                ret.CheckHours = r.CheckHours;
                ret.CheckMinutes = r.CheckMinutes;
                ret.ExcludeSpecifiedDb = r.ExcludeSpecifiedDb;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // The processor-usage rule takes include and exclude database lists instead of a
            // single database name and option.
            if (rule is OmegaSDKRuleSQLProcessorUsageTable) 
            {
                var ret = new OmegaSDKRuleSQLProcessorUsage();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleSQLProcessorUsageTable;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.IncludeDBs = r.IncludeDBs;
                ret.ExcludeDBs = r.ExcludeDBs;
                ret.low = r.low;
                ret.medium = r.medium;
                ret.critical = r.critical;
                ret.SavePredictorOnly = r.SavePredictorOnly;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // The I/O-usage branch copies exactly the same set of fields as the processor-usage
            // branch above.
            if (rule is OmegaSDKRuleSQLIOUsageTable) 
            {
                var ret = new OmegaSDKRuleSQLIOUsage();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleSQLIOUsageTable;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.IncludeDBs = r.IncludeDBs;
                ret.ExcludeDBs = r.ExcludeDBs;
                ret.low = r.low;
                ret.medium = r.medium;
                ret.critical = r.critical;
                ret.SavePredictorOnly = r.SavePredictorOnly;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // The database-size rule adds Unit, SkipRecalculation, ExcludeLog, ExcludeSpecifiedDB
            // and FireAlertForEachDB to the shared threshold options.
            if (rule is OmegaSDKRuleDatabaseSizeTable)
            {
                var ret = new OmegaSDKRuleDatabaseSize();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleDatabaseSizeTable;
                ret.low = r.low;
                ret.medium = r.medium;
                ret.critical = r.critical;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLDatabaseName = r.SQLDatabaseName;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.DatabaseOption = r.DatabaseOption;
                ret.CheckIndividualDB = r.CheckIndividualDB;
                ret.ExcludeSumOfDB = r.ExcludeSumOfDB;
                ret.SaveIndividualPerfData = r.SaveIndividualPerfData;
                ret.SavePredictorOnly = r.SavePredictorOnly;
                ret.Unit = r.Unit;
                ret.SkipRecalculation = r.SkipRecalculation;
                ret.ExcludeLog = r.ExcludeLog;
                ret.ExcludeSpecifiedDB = r.ExcludeSpecifiedDB;
                ret.FireAlertForEachDB = r.FireAlertForEachDB;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // The transaction-log-size branch copies the same field list as the database-size
            // branch, onto a different target type.
            if (rule is OmegaSDKRuleTransactionLogSizeTable)
            {
                var ret = new OmegaSDKRuleTransactionLogSize();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleTransactionLogSizeTable;
                ret.low = r.low;
                ret.medium = r.medium;
                ret.critical = r.critical;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLDatabaseName = r.SQLDatabaseName;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.DatabaseOption = r.DatabaseOption;
                ret.CheckIndividualDB = r.CheckIndividualDB;
                ret.ExcludeSumOfDB = r.ExcludeSumOfDB;
                ret.SaveIndividualPerfData = r.SaveIndividualPerfData;
                ret.SavePredictorOnly = r.SavePredictorOnly;
                ret.Unit = r.Unit;
                ret.SkipRecalculation = r.SkipRecalculation;
                ret.ExcludeLog = r.ExcludeLog;
                ret.ExcludeSpecifiedDB = r.ExcludeSpecifiedDB;
                ret.FireAlertForEachDB = r.FireAlertForEachDB;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // The blocked-process rule adds WaitTime to the connection and database settings.
            if (rule is OmegaSDKRuleQueryBlockedProcessTable)
            {
                var ret = new OmegaSDKRuleQueryBlockedProcess();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleQueryBlockedProcessTable;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.SQLDatabaseName = r.SQLDatabaseName;
                ret.WaitTime = r.WaitTime;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // The runaway-process rule has two separate break switches, one for CPU and one for
            // elapsed time. Each switch has its own threshold, and the time threshold has a unit.
            if (rule is OmegaSDKRuleQueryRunawayProcessTable)
            {
                var ret = new OmegaSDKRuleQueryRunawayProcess();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleQueryRunawayProcessTable;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.SQLDatabaseName = r.SQLDatabaseName;
                ret.BreakRuleWhenCPUExceedsThreshold = r.BreakRuleWhenCPUExceedsThreshold;
                ret.BreakRuleWhenTimeExceedsThreshold = r.BreakRuleWhenTimeExceedsThreshold;
                ret.CPUThreshold = r.CPUThreshold;
                ret.RunAwayThreshold = r.RunAwayThreshold;
                ret.RunAwayThresholdUnit = r.RunAwayThresholdUnit;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // The runaway-query rule keeps only the time threshold and its unit, with no database
            // name.
            if (rule is OmegaSDKRuleRunawayQueryTable)
            {
                var ret = new OmegaSDKRuleRunawayQuery();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleRunawayQueryTable;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.RunAwayThreshold = r.RunAwayThreshold;
                ret.RunAwayThresholdUnit = r.RunAwayThresholdUnit;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // This branch matches the runaway-query branch except for the extra
            // ExcludeSystemQueries flag.
            if (rule is OmegaSDKRuleInProcessRunawayQueryTable)
            {
                var ret = new OmegaSDKRuleInProcessRunawayQuery();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleInProcessRunawayQueryTable;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.RunAwayThreshold = r.RunAwayThreshold;
                ret.RunAwayThresholdUnit = r.RunAwayThresholdUnit;
                ret.ExcludeSystemQueries = r.ExcludeSystemQueries;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // The blocked-query rule copies only the connection and break settings.
            if (rule is OmegaSDKRuleBlockedQueryTable)
            {
                var ret = new OmegaSDKRuleBlockedQuery();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleBlockedQueryTable;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // The slow-trigger rule copies include and exclude database lists, the three threshold
            // levels and a Unit.
            if (rule is OmegaSDKRuleSlowRunningTriggerTable)
            {
                var ret = new OmegaSDKRuleSlowRunningTrigger();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleSlowRunningTriggerTable;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.IncludeDBs = r.IncludeDBs;
                ret.ExcludeDBs = r.ExcludeDBs;
                ret.low = r.low;
                ret.medium = r.medium;
                ret.critical = r.critical;
                ret.SavePredictorOnly = r.SavePredictorOnly;
                ret.Unit = r.Unit;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // The slow-procedure branch copies the same field list as the slow-trigger branch.
            if (rule is OmegaSDKRuleSlowRunningProcedureTable)
            {
                var ret = new OmegaSDKRuleSlowRunningProcedure();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleSlowRunningProcedureTable;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.IncludeDBs = r.IncludeDBs;
                ret.ExcludeDBs = r.ExcludeDBs;
                ret.low = r.low;
                ret.medium = r.medium;
                ret.critical = r.critical;
                ret.SavePredictorOnly = r.SavePredictorOnly;
                ret.Unit = r.Unit;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // The fragmentation rule uses CheckIndividualDBSpace, as the concurrent-user branch
            // does, and adds PageCount and ScanLevel.
            if (rule is OmegaSDKRuleAverageFragmentationInPercentTable)
            {
                var ret = new OmegaSDKRuleAverageFragmentationInPercent();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleAverageFragmentationInPercentTable;
                ret.low = r.low;
                ret.medium = r.medium;
                ret.critical = r.critical;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLDatabaseName = r.SQLDatabaseName;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.DatabaseOption = r.DatabaseOption;
                ret.CheckIndividualDBSpace = r.CheckIndividualDBSpace;
                ret.ExcludeSumOfDB = r.ExcludeSumOfDB;
                ret.SaveIndividualPerfData = r.SaveIndividualPerfData;
                ret.SavePredictorOnly = r.SavePredictorOnly;
                ret.PageCount = r.PageCount;
                ret.ScanLevel = r.ScanLevel;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // The offline-database rule copies the connection, break and database options without
            // thresholds.
            if (rule is OmegaSDKRuleOfflineDatabaseTable)
            {
                var ret = new OmegaSDKRuleOfflineDatabase();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleOfflineDatabaseTable;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLDatabaseName = r.SQLDatabaseName;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.DatabaseOption = r.DatabaseOption;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // The security rule copies only instance, timeout, exclusion and break settings.
            if (rule is OmegaSDKRuleSecurityTable)
            {
                var ret = new OmegaSDKRuleSecurity();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleSecurityTable;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.SQLTimeout = r.SQLTimeout;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // The open-transaction rule copies the same field list as the slow-running branches.
            if (rule is OmegaSDKRuleLongRunningOpenTransactionsTable)
            {
                var ret = new OmegaSDKRuleLongRunningOpenTransactions();
                ret.AssignOmegaRuleBaseData(rule);
                var r = rule as OmegaSDKRuleLongRunningOpenTransactionsTable;
                ret.BreakRuleWhenSQLServerNotAvailable = r.BreakRuleWhenSQLServerNotAvailable;
                ret.BreakRuleWhenAnyErrorOccured = r.BreakRuleWhenAnyErrorOccured;
                ret.SQLTimeout = r.SQLTimeout;
                ret.SQLServerInstanceName = r.SQLServerInstanceName;
                ret.IncludeDBs = r.IncludeDBs;
                ret.ExcludeDBs = r.ExcludeDBs;
                ret.low = r.low;
                ret.medium = r.medium;
                ret.critical = r.critical;
                ret.SavePredictorOnly = r.SavePredictorOnly;
                ret.Unit = r.Unit;
                ret.ExcludeSpecificInstances = r.ExcludeSpecificInstances;
                ret.supported_node_types = new List<string>() { "windows", "cluster node", "unix", "sqlmi" };
                return ret;
            }
            // Any non-null row whose type matches none of the branches above ends here, including
            // a row of the base table type itself.
            throw new Exception("Not implemented");
        }

        /// <summary>
        /// This function queries the first OmegaSDKRule of the given rule type
        /// that has the given name
        /// </summary>
        private static OmegaSDKRuleTable InternalGetRuleByNameAndType<T>(PelvatraOmegaforSQLServer_DATA.PelvatraOmegaforSQLServer_DataContext context, string name)
            where T : OmegaSDKRuleTable
        {
            // OfType<T> limits the query to rows of entity type T before the name filter is
            // applied. FirstOrDefault returns null when nothing matches. No ordering is applied,
            // so if several rows of that type share the name, the one returned is whichever the
            // database yields first.
            return context.omegasdkrules.OfType<T>().Where(m => m.name == name).FirstOrDefault();
        }

        /// <summary>
        /// This function determines the rule type given the discriminator text
        /// </summary>
        private static Type DetermineRuleType(string discriminator)
        {
            // The type is chosen by name: the discriminator plus "table", compared
            // case-insensitively, against every subclass of OmegaSDKRuleTable in the data
            // context's assembly. For example, a discriminator of "OmegaSDKRuleSQLJob" matches the
            // type OmegaSDKRuleSQLJobTable. IsSubclassOf leaves out the base type itself but
            // includes indirect subclasses. Every call scans the whole assembly with GetTypes.
            var r = typeof(PelvatraOmegaforSQLServer_DATA.PelvatraOmegaforSQLServer_DataContext)
                .Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList()
                .Where(m => string.Compare(m.Name, discriminator + "table", true) == 0).FirstOrDefault();
            // When the first assembly has a match, the second scan is skipped.
            if (r != null)
            {
                return r;
            }

            // The second scan looks in the assembly that defines OmegaSDKRuleTable. If that
            // assembly is the same as the data context's assembly, this scan repeats the first one
            // and finds nothing new.
            r = typeof(OmegaSDKRuleTable)
                .Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList()
                .Where(m => string.Compare(m.Name, discriminator + "table", true) == 0).FirstOrDefault();
            if (r != null)
            {
                return r;
            }

            // With no match in either assembly, the base type is returned. The later query then
            // filters only on the base type and name.
            return typeof(OmegaSDKRuleTable);
        }

        /// <summary>
        /// This function reads the discriminator of the rule with the given name and
        /// queries the rule as the matching OmegaSDKRule class
        /// </summary>
        public static OmegaSDKRuleTable GetRuleByName(this PelvatraOmegaforSQLServer_DATA.PelvatraOmegaforSQLServer_DataContext context, string name)
        {
            // The discriminator is read with a raw SQL query before any typed query runs, so the
            // concrete type is known in advance. The table name is written into the text with
            // string.Format, while the rule name is passed separately as the @p0 parameter. Only
            // the first row's value is used.
            var discriminator = context.Database.SqlQuery<string>(
                string.Format("select [DISCRIMINATOR] from {0} where NAME = @p0", "VALNEVO_OMEGA_SQLSERVER_RULE"), name).FirstOrDefault();

            // Null covers both a missing row and a row whose discriminator column is NULL. Either
            // way the method returns null without running the typed query.
            if (discriminator == null)      // then there is no rule with that name
            {
                return null;
            }

            // The text is resolved to a table type here, falling back to the base type when no
            // class name matches.
            Type t = DetermineRuleType(discriminator);

            // The generic query has to be closed over a type known only at run time, so it is
            // looked up by its name string and invoked through reflection. Renaming or making
            // InternalGetRuleByNameAndType public would make GetMethod find nothing, and the call
            // would then fail at run time. The static method needs no target, so null is passed,
            // and the "as" cast turns a not-found result into null.
            return (typeof(SDKRuleMarshalExtension).GetMethod("InternalGetRuleByNameAndType", BindingFlags.Static | BindingFlags.NonPublic)
                .MakeGenericMethod(t).Invoke(null, new object[] { context, name })) as OmegaSDKRuleTable;
        }
    }
}
