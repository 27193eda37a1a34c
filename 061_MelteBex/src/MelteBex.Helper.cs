/*
 * Duplicates a stored rule definition under a new name and returns the identifier of the copy.
 * Copy opens one database context, loads the source rule by exact name, and picks a branch by the
 * runtime type of the loaded entity. Each branch builds a fresh entity of that same type carrying
 * new_name, fills shared members through CopyOmegaRuleBaseTable, copies the type's own members one
 * by one, rebuilds any child collection as new objects, and inserts the result through the same
 * context. The source identifier comes back through an out parameter and the copy's identifier as
 * the return value. An unsupported type or an insert result of zero or less ends in a
 * MyUserException.
 */
namespace MelteBex
{
    using TaltaDex;
    using PelvatraOmegaforSQLServer_DATA;
    using PelvatraOmegaforSQLServer_DATA.Models;
    using DrareVel;
    using BrireVia;
    using TellaVo;
    using QuaveDex;
    using log4net;
    using Newtonsoft.Json;
    using System;
    using System.Linq;
    using System.Xml.Serialization;
    using System.Data;
    using System.Security.Cryptography.X509Certificates;
    using RalriTor;

    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Returns the uuid that the new entity holds after insertion, and sets old_uuid to the
        /// source's uuid. The source is found by name, so old_name must equal the stored name under
        /// whatever comparison the query provider applies. auditUser goes through GetDbAuditUser
        /// twice: once to open the context and once for Add. Failures are raised as MyUserException
        /// in three cases: no source found, a rule type with no branch, or a non-positive insert
        /// result. new_name is applied as given.
        /// </summary>
        public Guid Copy(string old_name, string new_name, OmegaDbAuditUser auditUser, out Guid old_uuid)
        {
            // The context lives only for this call. The lookup and the insert share it, and the
            // using block disposes it on every exit, including each throw further down.
            using (var dbcontext = PelvatraOmegaforSQLServer_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // Loads the source rule through the shared context by comparing name with
                // old_name. The third argument is passed as false, and its effect belongs to Get.
                // The result is typed as the base rule table, so the chain below tests which
                // concrete type it really is.
                var omegaRuleTable = PelvatraOmegaforSQLServer_COPIA.Get<OmegaSDKRuleTable>(dbcontext, m => m.name == old_name, false);

                // A null result means no rule matched old_name. Nothing is built or inserted, and
                // the exception carries the missing name as its argument.
                if (omegaRuleTable == null)
                    throw new MyUserException("Could not find rule definition ({0})", old_name);

                // Set before any branch runs. The source uuid is only reported back to the caller;
                // it is never assigned to the copy, which receives only the name and the copied
                // members.
                old_uuid = omegaRuleTable.uuid;

                // Every branch that does not throw assigns both locals, which is what lets the
                // compiler accept their use after the chain. A newly added branch must set both or
                // the method will not compile.
                int result;
                Guid new_uuid;

                // The type tests run top to bottom and the first match wins, so a type that passes
                // an earlier test never reaches a later branch. Each branch constructs a new
                // instance of the matched type instead of cloning the source. As a result, only
                // members assigned in that branch or by CopyOmegaRuleBaseTable reach the copy; any
                // other member keeps the value a freshly constructed instance starts with.
                if (omegaRuleTable is OmegaSDKRuleServiceTable)
                {
                    // Only name is set in the initializer, taken from new_name. Everything else
                    // about the copy is filled in by the lines that follow.
                    OmegaSDKRuleServiceTable destOmegaRuleTable = new OmegaSDKRuleServiceTable { name = new_name };

                    // Runs before the type-specific assignments. If the helper and a later line
                    // both set the same member, the later line's value is the one the copy keeps.
                    // The helper receives the source typed as the base table.
                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    // The cast cannot produce null here because the is test guarding this branch
                    // already succeeded. Every branch below repeats this pattern for its own type.
                    OmegaSDKRuleServiceTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleServiceTable;

                    // Each member from here to ignore_disabled is copied by direct assignment from
                    // the source. Nothing is transformed, so the copy holds the exact values the
                    // source had when it was loaded in this context.
                    destOmegaRuleTable.stalled = src_omegaRuleTable.stalled;
                    destOmegaRuleTable.installed = src_omegaRuleTable.installed;
                    destOmegaRuleTable.not_installed = src_omegaRuleTable.not_installed;
                    destOmegaRuleTable.running = src_omegaRuleTable.running;
                    destOmegaRuleTable.stopped = src_omegaRuleTable.stopped;
                    destOmegaRuleTable.paused = src_omegaRuleTable.paused;
                    destOmegaRuleTable.start_pending = src_omegaRuleTable.start_pending;
                    destOmegaRuleTable.stop_pending = src_omegaRuleTable.stop_pending;
                    destOmegaRuleTable.continue_pending = src_omegaRuleTable.continue_pending;
                    destOmegaRuleTable.pause_pending = src_omegaRuleTable.pause_pending;
                    destOmegaRuleTable.method = src_omegaRuleTable.method;
                    destOmegaRuleTable.action = src_omegaRuleTable.action;
                    destOmegaRuleTable.fire_even_corrected = src_omegaRuleTable.fire_even_corrected;
                    destOmegaRuleTable.fire_individual = src_omegaRuleTable.fire_individual;
                    destOmegaRuleTable.fina = src_omegaRuleTable.fina;
                    destOmegaRuleTable.ignore_disabled = src_omegaRuleTable.ignore_disabled;

                    // If the source's service collection is null, the copy's collection is not
                    // touched here and keeps whatever the new instance started with. An empty
                    // source collection still produces a new, empty list.
                    if (src_omegaRuleTable.omegasdkruleoneservices != null)
                    {
                        // A fresh list is created so the copy never shares a collection object
                        // with the source entity.
                        destOmegaRuleTable.omegasdkruleoneservices = new System.Collections.Generic.List<OmegaSDKRuleOneServiceTable>();

                        // Children are added in ascending display_name order. OrderBy is stable,
                        // so children with equal display_name keep their source order. For
                        // example, source children named B, A, C are added as A, B, C. ToList
                        // fixes the sorted sequence before the loop starts adding to the other
                        // list.
                        foreach (var item in src_omegaRuleTable.omegasdkruleoneservices.OrderBy(m => m.display_name).ToList())
                        {
                            // Each child is a new object with only display_name, service_name,
                            // use_regexp and use_macro taken from the source. Its own identifier
                            // and any link back to a parent rule are not set here, so those come
                            // from the new object itself and from how Add handles the entity
                            // graph.
                            destOmegaRuleTable.omegasdkruleoneservices.Add(new OmegaSDKRuleOneServiceTable
                            {
                                display_name = item.display_name,
                                service_name = item.service_name,
                                use_regexp = item.use_regexp,
                                use_macro = item.use_macro,
                            });
                        }
                    }

                    // Add receives the whole new entity, child list included, in the same context
                    // that loaded the source, with the audit user resolved again from auditUser.
                    // Its integer result is stored and checked only once, after the branch chain
                    // ends.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    // Read only after Add returns, so the value is whatever uuid the entity holds
                    // once the insert step has finished.
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRulePerfTable)
                {
                    // Same construction pattern as the service branch, applied to the perf rule
                    // type: a new instance with only the name set, then the base helper, then the
                    // type's own members.
                    OmegaSDKRulePerfTable destOmegaRuleTable = new OmegaSDKRulePerfTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRulePerfTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRulePerfTable;
                    // rule_option and method come first. Next come the perf_object, perf_counter
                    // and instance selection members, then algorithm, calculation, delta_interval
                    // and scale, then compare, value_1, value_2 and the five level members. All
                    // are direct assignments, so the copy matches the source value for value.
                    destOmegaRuleTable.rule_option = src_omegaRuleTable.rule_option;
                    destOmegaRuleTable.method = src_omegaRuleTable.method;

                    destOmegaRuleTable.perf_object = src_omegaRuleTable.perf_object;
                    destOmegaRuleTable.perf_counter = src_omegaRuleTable.perf_counter;
                    destOmegaRuleTable.perf_instance_include = src_omegaRuleTable.perf_instance_include;
                    destOmegaRuleTable.perf_instance = src_omegaRuleTable.perf_instance;
                    destOmegaRuleTable.instance_use_regexp = src_omegaRuleTable.instance_use_regexp;

                    destOmegaRuleTable.algorithm = src_omegaRuleTable.algorithm;
                    destOmegaRuleTable.calculation = src_omegaRuleTable.calculation;
                    destOmegaRuleTable.delta_interval = src_omegaRuleTable.delta_interval;
                    destOmegaRuleTable.scale = src_omegaRuleTable.scale;

                    destOmegaRuleTable.compare = src_omegaRuleTable.compare;
                    destOmegaRuleTable.value_1 = src_omegaRuleTable.value_1;
                    destOmegaRuleTable.value_2 = src_omegaRuleTable.value_2;
                    destOmegaRuleTable.acceptable_operation = src_omegaRuleTable.acceptable_operation;
                    destOmegaRuleTable.approaching_limit = src_omegaRuleTable.approaching_limit;
                    destOmegaRuleTable.at_limit = src_omegaRuleTable.at_limit;
                    destOmegaRuleTable.exceed_limit = src_omegaRuleTable.exceed_limit;
                    destOmegaRuleTable.major_overload = src_omegaRuleTable.major_overload;

                    // The members from continue_check to the volume label matching options finish
                    // the scalar part of this type. The counter children are handled separately
                    // below.
                    destOmegaRuleTable.continue_check = src_omegaRuleTable.continue_check;
                    destOmegaRuleTable.subrule_logic = src_omegaRuleTable.subrule_logic;
                    destOmegaRuleTable.fire_individual = src_omegaRuleTable.fire_individual;
                    destOmegaRuleTable.fina = src_omegaRuleTable.fina;
                    destOmegaRuleTable.match_instance = src_omegaRuleTable.match_instance;
                    destOmegaRuleTable.save_prd_only = src_omegaRuleTable.save_prd_only;
                    destOmegaRuleTable.volume_label_condition = src_omegaRuleTable.volume_label_condition;
                    destOmegaRuleTable.volume_label_value = src_omegaRuleTable.volume_label_value;
                    destOmegaRuleTable.volume_label_match_case = src_omegaRuleTable.volume_label_match_case;
                    destOmegaRuleTable.volume_label_match_whole_word = src_omegaRuleTable.volume_label_match_whole_word;

                    // As with the service children, a null counter collection is skipped entirely,
                    // while an empty one yields a new, empty list on the copy.
                    if (src_omegaRuleTable.omegasdkruleonecounters != null)
                    {
                        destOmegaRuleTable.omegasdkruleonecounters = new System.Collections.Generic.List<OmegaSDKRuleOneCounterTable>();

                        // Counters are added in ascending rank. Source ranks 3, 1, 2 arrive in the
                        // new list as 1, 2, 3, and counters with equal rank keep their source
                        // order because OrderBy is stable.
                        foreach (var item in src_omegaRuleTable.omegasdkruleonecounters.OrderBy(m => m.rank).ToList())
                        {
                            // rank itself is copied too, so the copy's counters carry the source's
                            // rank values unchanged rather than being renumbered by sort position.
                            // For example, ranks 2 and 5 stay 2 and 5. Only the sixteen members
                            // listed are taken from each source counter; the child's own
                            // identifier and parent link are not set here.
                            destOmegaRuleTable.omegasdkruleonecounters.Add(new OmegaSDKRuleOneCounterTable
                            {
                                rank = item.rank,
                                subrule_type = item.subrule_type,
                                formula = item.formula,
                                perf_object = item.perf_object,
                                perf_counter = item.perf_counter,
                                perf_instance_include = item.perf_instance_include,
                                perf_instance = item.perf_instance,
                                instance_use_regexp = item.instance_use_regexp,
                                algorithm = item.algorithm,
                                calculation = item.calculation,
                                delta_interval = item.delta_interval,
                                scale = item.scale,
                                compare = item.compare,
                                value_1 = item.value_1,
                                value_2 = item.value_2,
                                var_name = item.var_name,
                            });
                        }
                    }

                    // Inserts the perf rule together with its counter list. The returned count
                    // joins the single check after the chain.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRulePSTable)
                {
                    // For the PS rule type, the own members are timeout, broken_if_timeout and
                    // script, and a parameter collection is rebuilt below.
                    OmegaSDKRulePSTable destOmegaRuleTable = new OmegaSDKRulePSTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRulePSTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRulePSTable;

                    destOmegaRuleTable.timeout = src_omegaRuleTable.timeout;
                    destOmegaRuleTable.broken_if_timeout = src_omegaRuleTable.broken_if_timeout;
                    destOmegaRuleTable.script = src_omegaRuleTable.script;

                    // Unlike the service and counter children, parameters are copied without
                    // sorting. The new list follows whatever order the source collection
                    // enumerates in. A null collection is skipped, and an empty one yields an
                    // empty list.
                    if (src_omegaRuleTable.omegasdkrulepsparams != null)
                    {
                        destOmegaRuleTable.omegasdkrulepsparams = new System.Collections.Generic.List<OmegaSDKRulePSParamTable>();

                        foreach (var item in src_omegaRuleTable.omegasdkrulepsparams)
                        {
                            // Each parameter is rebuilt with only name, value and type, using
                            // property assignments instead of an object initializer; the two forms
                            // have the same effect. No identifier or parent link is copied.
                            OmegaSDKRulePSParamTable dest_item = new OmegaSDKRulePSParamTable();
                            dest_item.name = item.name;
                            dest_item.value = item.value;
                            dest_item.type = item.type;
                            destOmegaRuleTable.omegasdkrulepsparams.Add(dest_item);
                        }
                    }

                    // Inserts the PS rule along with its parameter list, in the same context and
                    // under the same audit user as every other branch.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleSQLQueryTable)
                {
                    // The SQL query type has no child collection, so its copy consists only of
                    // scalar members. The statement text, timeout, database name and instance name
                    // are copied first.
                    OmegaSDKRuleSQLQueryTable destOmegaRuleTable = new OmegaSDKRuleSQLQueryTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleSQLQueryTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleSQLQueryTable;
                    destOmegaRuleTable.StatementToExecute = src_omegaRuleTable.StatementToExecute;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLDatabaseName = src_omegaRuleTable.SQLDatabaseName;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;

                    // The remaining options are copied directly: the check, execute and comparison
                    // settings, the break flags, the result display options, Object, Counter and
                    // Instance, the attachment settings, and the ignore flags for new, removed,
                    // changed and empty results. Any member of this type not named here stays at
                    // its initial value.
                    destOmegaRuleTable.CheckOption = src_omegaRuleTable.CheckOption;
                    destOmegaRuleTable.ComparisonColumn = src_omegaRuleTable.ComparisonColumn;
                    destOmegaRuleTable.ExecuteOption = src_omegaRuleTable.ExecuteOption;
                    destOmegaRuleTable.PerfColumn = src_omegaRuleTable.PerfColumn;
                    destOmegaRuleTable.RuleCondition = src_omegaRuleTable.RuleCondition;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.IncludeCompleteQueryResult = src_omegaRuleTable.IncludeCompleteQueryResult;
                    destOmegaRuleTable.SaveFirstRow = src_omegaRuleTable.SaveFirstRow;
                    destOmegaRuleTable.ShowQueryInResult = src_omegaRuleTable.ShowQueryInResult;
                    destOmegaRuleTable.ShowResultInTabularFormat = src_omegaRuleTable.ShowResultInTabularFormat;
                    destOmegaRuleTable.Object = src_omegaRuleTable.Object;
                    destOmegaRuleTable.Counter = src_omegaRuleTable.Counter;
                    destOmegaRuleTable.Instance = src_omegaRuleTable.Instance;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;
                    destOmegaRuleTable.AttachCSV = src_omegaRuleTable.AttachCSV;
                    destOmegaRuleTable.AttachFileName = src_omegaRuleTable.AttachFileName;
                    destOmegaRuleTable.AttachLimitMB = src_omegaRuleTable.AttachLimitMB;
                    destOmegaRuleTable.IgnoreNewRow = src_omegaRuleTable.IgnoreNewRow;
                    destOmegaRuleTable.IgnoreRemovedRow = src_omegaRuleTable.IgnoreRemovedRow;
                    destOmegaRuleTable.IgnoreChangedRow = src_omegaRuleTable.IgnoreChangedRow;
                    destOmegaRuleTable.IgnoreEmptyResult = src_omegaRuleTable.IgnoreEmptyResult;

                    // Inserts the query rule. There are no children, so the entity passed to Add
                    // carries only the values assigned above.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleSQLLogonTable)
                {
                    // The SQL logon type copies just three members beyond the base helper:
                    // instance name, timeout and ExcludeSpecificInstances.
                    OmegaSDKRuleSQLLogonTable destOmegaRuleTable = new OmegaSDKRuleSQLLogonTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleSQLLogonTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleSQLLogonTable;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // As in every branch, a failed insert is not detected until the shared result
                    // check after the chain.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleSQLJobTable)
                {
                    // The SQL job type carries the longest member list among the SQL-based
                    // branches, but like them it has no child collection.
                    OmegaSDKRuleSQLJobTable destOmegaRuleTable = new OmegaSDKRuleSQLJobTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleSQLJobTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleSQLJobTable;
                    // Members are copied one to one. LastRunTimeType is copied together with its
                    // value and unit, and JobRunningHours together with JobRunningMinutes, so each
                    // pair reaches the copy unchanged: 2 hours and 15 minutes stay 2 and 15, with
                    // no normalisation. RuleBrakingCondition is copied under that exact member
                    // name.
                    destOmegaRuleTable.SQLJobName = src_omegaRuleTable.SQLJobName;
                    destOmegaRuleTable.CheckFailedJobs = src_omegaRuleTable.CheckFailedJobs;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.CheckCancelledJobs = src_omegaRuleTable.CheckCancelledJobs;
                    destOmegaRuleTable.CheckUnknownJobs = src_omegaRuleTable.CheckUnknownJobs;
                    destOmegaRuleTable.CheckSucceededJobs = src_omegaRuleTable.CheckSucceededJobs;
                    destOmegaRuleTable.CheckProgressingJobs = src_omegaRuleTable.CheckProgressingJobs;
                    destOmegaRuleTable.IgnoreJobLastRunTime = src_omegaRuleTable.IgnoreJobLastRunTime;
                    destOmegaRuleTable.LastRunTimeType = src_omegaRuleTable.LastRunTimeType;
                    destOmegaRuleTable.LastRunTimeTypeValue = src_omegaRuleTable.LastRunTimeTypeValue;
                    destOmegaRuleTable.LastRunTimeTypeUnit = src_omegaRuleTable.LastRunTimeTypeUnit;
                    destOmegaRuleTable.CheckJobIsRunning = src_omegaRuleTable.CheckJobIsRunning;
                    destOmegaRuleTable.JobRunningHours = src_omegaRuleTable.JobRunningHours;
                    destOmegaRuleTable.JobRunningMinutes = src_omegaRuleTable.JobRunningMinutes;
                    destOmegaRuleTable.SaveSLA = src_omegaRuleTable.SaveSLA;
                    destOmegaRuleTable.ExcludeDisabledJobs = src_omegaRuleTable.ExcludeDisabledJobs;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.RuleBrakingCondition = src_omegaRuleTable.RuleBrakingCondition;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the job rule with the members copied above.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleConcurrentUserTable)
                {
                    // This branch, and the lock, database size, transaction log size and
                    // fragmentation branches, all copy a common group of members: low, medium,
                    // critical, the two break flags, timeout, database and instance names,
                    // DatabaseOption, ExcludeSumOfDB, SaveIndividualPerfData, SavePredictorOnly
                    // and ExcludeSpecificInstances. They stay separate branches because each must
                    // construct its own concrete type.
                    OmegaSDKRuleConcurrentUserTable destOmegaRuleTable = new OmegaSDKRuleConcurrentUserTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleConcurrentUserTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleConcurrentUserTable;
                    destOmegaRuleTable.low = src_omegaRuleTable.low;
                    destOmegaRuleTable.medium = src_omegaRuleTable.medium;
                    destOmegaRuleTable.critical = src_omegaRuleTable.critical;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLDatabaseName = src_omegaRuleTable.SQLDatabaseName;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.DatabaseOption = src_omegaRuleTable.DatabaseOption;
                    // This type copies a member named CheckIndividualDBSpace, whereas the lock and
                    // size branches copy CheckIndividualDB. Each line must use the member name
                    // that exists on its own type.
                    destOmegaRuleTable.CheckIndividualDBSpace = src_omegaRuleTable.CheckIndividualDBSpace;
                    destOmegaRuleTable.ExcludeSumOfDB = src_omegaRuleTable.ExcludeSumOfDB;
                    destOmegaRuleTable.SaveIndividualPerfData = src_omegaRuleTable.SaveIndividualPerfData;
                    destOmegaRuleTable.SavePredictorOnly = src_omegaRuleTable.SavePredictorOnly;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the concurrent user rule.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleSQLLockTable)
                {
                    // Lock rule branch. It follows the shared group described for the concurrent
                    // user branch, using CheckIndividualDB and adding one extra member.
                    OmegaSDKRuleSQLLockTable destOmegaRuleTable = new OmegaSDKRuleSQLLockTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleSQLLockTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleSQLLockTable;
                    destOmegaRuleTable.low = src_omegaRuleTable.low;
                    destOmegaRuleTable.medium = src_omegaRuleTable.medium;
                    destOmegaRuleTable.critical = src_omegaRuleTable.critical;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLDatabaseName = src_omegaRuleTable.SQLDatabaseName;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.DatabaseOption = src_omegaRuleTable.DatabaseOption;
                    destOmegaRuleTable.CheckIndividualDB = src_omegaRuleTable.CheckIndividualDB;
                    destOmegaRuleTable.ExcludeSumOfDB = src_omegaRuleTable.ExcludeSumOfDB;
                    destOmegaRuleTable.SaveIndividualPerfData = src_omegaRuleTable.SaveIndividualPerfData;
                    destOmegaRuleTable.SavePredictorOnly = src_omegaRuleTable.SavePredictorOnly;
                    // ExclsiveLocks is the member this type adds on top of the shared group, and
                    // it is copied under that exact name.
                    destOmegaRuleTable.ExclsiveLocks = src_omegaRuleTable.ExclsiveLocks;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the lock rule.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleSQLDeadlockTable)
                {
                    // The deadlock type copies only the connection settings, the break flags,
                    // DatabaseOption and ExcludeSpecificInstances. It has no level members.
                    OmegaSDKRuleSQLDeadlockTable destOmegaRuleTable = new OmegaSDKRuleSQLDeadlockTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleSQLDeadlockTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleSQLDeadlockTable;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLDatabaseName = src_omegaRuleTable.SQLDatabaseName;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.DatabaseOption = src_omegaRuleTable.DatabaseOption;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the deadlock rule.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleDatabaseBackupTable)
                {
                    // The backup type adds a days, hours and minutes trio plus a database
                    // exclusion list to the usual connection and break members.
                    OmegaSDKRuleDatabaseBackupTable destOmegaRuleTable = new OmegaSDKRuleDatabaseBackupTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleDatabaseBackupTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleDatabaseBackupTable;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLDatabaseName = src_omegaRuleTable.SQLDatabaseName;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    // The three parts are copied as separate values and never combined here. A
                    // source holding 1, 2 and 30 gives a copy holding 1, 2 and 30, not a single
                    // total.
                    destOmegaRuleTable.BackupDays = src_omegaRuleTable.BackupDays;
                    destOmegaRuleTable.BackupHours = src_omegaRuleTable.BackupHours;
                    destOmegaRuleTable.BackupMinutes = src_omegaRuleTable.BackupMinutes;
                    // ExcludeSpecifiedDb, ending in a lowercase b, belongs to this type and to the
                    // integrity check type. The size and log branches use ExcludeSpecifiedDB
                    // instead, and each line must match its own type.
                    destOmegaRuleTable.ExcludeSpecifiedDb = src_omegaRuleTable.ExcludeSpecifiedDb;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the backup rule.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleDatabaseIntegrityCheckTable)
                {
                    // The integrity check branch mirrors the backup branch member for member, with
                    // CheckDays, CheckHours and CheckMinutes in place of the backup trio.
                    OmegaSDKRuleDatabaseIntegrityCheckTable destOmegaRuleTable = new OmegaSDKRuleDatabaseIntegrityCheckTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleDatabaseIntegrityCheckTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleDatabaseIntegrityCheckTable;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLDatabaseName = src_omegaRuleTable.SQLDatabaseName;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.CheckDays = src_omegaRuleTable.CheckDays;
                    destOmegaRuleTable.CheckHours = src_omegaRuleTable.CheckHours;
                    destOmegaRuleTable.CheckMinutes = src_omegaRuleTable.CheckMinutes;
                    destOmegaRuleTable.ExcludeSpecifiedDb = src_omegaRuleTable.ExcludeSpecifiedDb;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the integrity check rule.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleSQLProcessorUsageTable)
                {
                    // The processor usage type copies the connection and break members, the
                    // IncludeDBs and ExcludeDBs lists, the three level members, SavePredictorOnly
                    // and ExcludeSpecificInstances. It has no database name.
                    OmegaSDKRuleSQLProcessorUsageTable destOmegaRuleTable = new OmegaSDKRuleSQLProcessorUsageTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleSQLProcessorUsageTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleSQLProcessorUsageTable;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.IncludeDBs = src_omegaRuleTable.IncludeDBs;
                    destOmegaRuleTable.ExcludeDBs = src_omegaRuleTable.ExcludeDBs;
                    destOmegaRuleTable.low = src_omegaRuleTable.low;
                    destOmegaRuleTable.medium = src_omegaRuleTable.medium;
                    destOmegaRuleTable.critical = src_omegaRuleTable.critical;
                    destOmegaRuleTable.SavePredictorOnly = src_omegaRuleTable.SavePredictorOnly;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the processor usage rule.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleSQLIOUsageTable)
                {
                    // Same member list as the processor usage branch; only the concrete type being
                    // constructed differs.
                    OmegaSDKRuleSQLIOUsageTable destOmegaRuleTable = new OmegaSDKRuleSQLIOUsageTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleSQLIOUsageTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleSQLIOUsageTable;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.IncludeDBs = src_omegaRuleTable.IncludeDBs;
                    destOmegaRuleTable.ExcludeDBs = src_omegaRuleTable.ExcludeDBs;
                    destOmegaRuleTable.low = src_omegaRuleTable.low;
                    destOmegaRuleTable.medium = src_omegaRuleTable.medium;
                    destOmegaRuleTable.critical = src_omegaRuleTable.critical;
                    destOmegaRuleTable.SavePredictorOnly = src_omegaRuleTable.SavePredictorOnly;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the IO usage rule.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleDatabaseSizeTable)
                {
                    // The database size type copies the shared group with CheckIndividualDB, then
                    // a set of size-specific options.
                    OmegaSDKRuleDatabaseSizeTable destOmegaRuleTable = new OmegaSDKRuleDatabaseSizeTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleDatabaseSizeTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleDatabaseSizeTable;
                    destOmegaRuleTable.low = src_omegaRuleTable.low;
                    destOmegaRuleTable.medium = src_omegaRuleTable.medium;
                    destOmegaRuleTable.critical = src_omegaRuleTable.critical;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLDatabaseName = src_omegaRuleTable.SQLDatabaseName;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.DatabaseOption = src_omegaRuleTable.DatabaseOption;
                    destOmegaRuleTable.CheckIndividualDB = src_omegaRuleTable.CheckIndividualDB;
                    destOmegaRuleTable.ExcludeSumOfDB = src_omegaRuleTable.ExcludeSumOfDB;
                    destOmegaRuleTable.SaveIndividualPerfData = src_omegaRuleTable.SaveIndividualPerfData;
                    destOmegaRuleTable.SavePredictorOnly = src_omegaRuleTable.SavePredictorOnly;
                    // Unit, SkipRecalculation, ExcludeLog, ExcludeSpecifiedDB and
                    // FireAlertForEachDB follow the shared group. The transaction log size branch
                    // below copies exactly the same list.
                    destOmegaRuleTable.Unit = src_omegaRuleTable.Unit;
                    destOmegaRuleTable.SkipRecalculation = src_omegaRuleTable.SkipRecalculation;
                    destOmegaRuleTable.ExcludeLog = src_omegaRuleTable.ExcludeLog;
                    destOmegaRuleTable.ExcludeSpecifiedDB = src_omegaRuleTable.ExcludeSpecifiedDB;
                    destOmegaRuleTable.FireAlertForEachDB = src_omegaRuleTable.FireAlertForEachDB;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the database size rule.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleTransactionLogSizeTable)
                {
                    // The transaction log size branch repeats the database size member list on its
                    // own type. A member added to one of these two types needs its own line here
                    // as well.
                    OmegaSDKRuleTransactionLogSizeTable destOmegaRuleTable = new OmegaSDKRuleTransactionLogSizeTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleTransactionLogSizeTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleTransactionLogSizeTable;
                    destOmegaRuleTable.low = src_omegaRuleTable.low;
                    destOmegaRuleTable.medium = src_omegaRuleTable.medium;
                    destOmegaRuleTable.critical = src_omegaRuleTable.critical;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLDatabaseName = src_omegaRuleTable.SQLDatabaseName;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.DatabaseOption = src_omegaRuleTable.DatabaseOption;
                    destOmegaRuleTable.CheckIndividualDB = src_omegaRuleTable.CheckIndividualDB;
                    destOmegaRuleTable.ExcludeSumOfDB = src_omegaRuleTable.ExcludeSumOfDB;
                    destOmegaRuleTable.SaveIndividualPerfData = src_omegaRuleTable.SaveIndividualPerfData;
                    destOmegaRuleTable.SavePredictorOnly = src_omegaRuleTable.SavePredictorOnly;
                    destOmegaRuleTable.Unit = src_omegaRuleTable.Unit;
                    destOmegaRuleTable.SkipRecalculation = src_omegaRuleTable.SkipRecalculation;
                    destOmegaRuleTable.ExcludeLog = src_omegaRuleTable.ExcludeLog;
                    destOmegaRuleTable.ExcludeSpecifiedDB = src_omegaRuleTable.ExcludeSpecifiedDB;
                    destOmegaRuleTable.FireAlertForEachDB = src_omegaRuleTable.FireAlertForEachDB;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the transaction log size rule.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleQueryBlockedProcessTable)
                {
                    // The blocked process type copies the connection and break members, the
                    // database name and WaitTime.
                    OmegaSDKRuleQueryBlockedProcessTable destOmegaRuleTable = new OmegaSDKRuleQueryBlockedProcessTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleQueryBlockedProcessTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleQueryBlockedProcessTable;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.SQLDatabaseName = src_omegaRuleTable.SQLDatabaseName;
                    destOmegaRuleTable.WaitTime = src_omegaRuleTable.WaitTime;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the blocked process rule.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleQueryRunawayProcessTable)
                {
                    // The runaway process type carries both a CPU break flag and a time break
                    // flag. Their thresholds are copied alongside them.
                    OmegaSDKRuleQueryRunawayProcessTable destOmegaRuleTable = new OmegaSDKRuleQueryRunawayProcessTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleQueryRunawayProcessTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleQueryRunawayProcessTable;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.SQLDatabaseName = src_omegaRuleTable.SQLDatabaseName;
                    destOmegaRuleTable.BreakRuleWhenCPUExceedsThreshold = src_omegaRuleTable.BreakRuleWhenCPUExceedsThreshold;
                    destOmegaRuleTable.BreakRuleWhenTimeExceedsThreshold = src_omegaRuleTable.BreakRuleWhenTimeExceedsThreshold;
                    // CPUThreshold, RunAwayThreshold and RunAwayThresholdUnit are copied together,
                    // so within this branch a threshold value never reaches the copy without its
                    // unit.
                    destOmegaRuleTable.CPUThreshold = src_omegaRuleTable.CPUThreshold;
                    destOmegaRuleTable.RunAwayThreshold = src_omegaRuleTable.RunAwayThreshold;
                    destOmegaRuleTable.RunAwayThresholdUnit = src_omegaRuleTable.RunAwayThresholdUnit;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the runaway process rule.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleRunawayQueryTable)
                {
                    // The runaway query type copies a subset of the runaway process members: no
                    // database name, no CPU flag and no CPUThreshold, but the same
                    // RunAwayThreshold and unit.
                    OmegaSDKRuleRunawayQueryTable destOmegaRuleTable = new OmegaSDKRuleRunawayQueryTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleRunawayQueryTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleRunawayQueryTable;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.RunAwayThreshold = src_omegaRuleTable.RunAwayThreshold;
                    destOmegaRuleTable.RunAwayThresholdUnit = src_omegaRuleTable.RunAwayThresholdUnit;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the runaway query rule.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleInProcessRunawayQueryTable)
                {
                    // The in-process runaway query type matches the runaway query branch and adds
                    // ExcludeSystemQueries.
                    OmegaSDKRuleInProcessRunawayQueryTable destOmegaRuleTable = new OmegaSDKRuleInProcessRunawayQueryTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleInProcessRunawayQueryTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleInProcessRunawayQueryTable;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.RunAwayThreshold = src_omegaRuleTable.RunAwayThreshold;
                    destOmegaRuleTable.RunAwayThresholdUnit = src_omegaRuleTable.RunAwayThresholdUnit;
                    destOmegaRuleTable.ExcludeSystemQueries = src_omegaRuleTable.ExcludeSystemQueries;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the in-process runaway query rule.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleBlockedQueryTable)
                {
                    // The blocked query type copies only the connection and break members and
                    // ExcludeSpecificInstances, the shortest list besides the logon and security
                    // branches.
                    OmegaSDKRuleBlockedQueryTable destOmegaRuleTable = new OmegaSDKRuleBlockedQueryTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleBlockedQueryTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleBlockedQueryTable;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the blocked query rule.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleSlowRunningTriggerTable)
                {
                    // The slow running trigger type copies the same list as the processor usage
                    // branch plus Unit.
                    OmegaSDKRuleSlowRunningTriggerTable destOmegaRuleTable = new OmegaSDKRuleSlowRunningTriggerTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleSlowRunningTriggerTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleSlowRunningTriggerTable;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.IncludeDBs = src_omegaRuleTable.IncludeDBs;
                    destOmegaRuleTable.ExcludeDBs = src_omegaRuleTable.ExcludeDBs;
                    destOmegaRuleTable.low = src_omegaRuleTable.low;
                    destOmegaRuleTable.medium = src_omegaRuleTable.medium;
                    destOmegaRuleTable.critical = src_omegaRuleTable.critical;
                    destOmegaRuleTable.SavePredictorOnly = src_omegaRuleTable.SavePredictorOnly;
                    destOmegaRuleTable.Unit = src_omegaRuleTable.Unit;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the slow running trigger rule.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleSlowRunningProcedureTable)
                {
                    // The slow running procedure branch copies the same members as the trigger
                    // branch above; only the constructed type differs.
                    OmegaSDKRuleSlowRunningProcedureTable destOmegaRuleTable = new OmegaSDKRuleSlowRunningProcedureTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleSlowRunningProcedureTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleSlowRunningProcedureTable;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.IncludeDBs = src_omegaRuleTable.IncludeDBs;
                    destOmegaRuleTable.ExcludeDBs = src_omegaRuleTable.ExcludeDBs;
                    destOmegaRuleTable.low = src_omegaRuleTable.low;
                    destOmegaRuleTable.medium = src_omegaRuleTable.medium;
                    destOmegaRuleTable.critical = src_omegaRuleTable.critical;
                    destOmegaRuleTable.SavePredictorOnly = src_omegaRuleTable.SavePredictorOnly;
                    destOmegaRuleTable.Unit = src_omegaRuleTable.Unit;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the slow running procedure rule.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleAverageFragmentationInPercentTable)
                {
                    // The fragmentation type follows the shared group with CheckIndividualDBSpace,
                    // like the concurrent user branch, then adds PageCount and ScanLevel.
                    OmegaSDKRuleAverageFragmentationInPercentTable destOmegaRuleTable = new OmegaSDKRuleAverageFragmentationInPercentTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleAverageFragmentationInPercentTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleAverageFragmentationInPercentTable;
                    destOmegaRuleTable.low = src_omegaRuleTable.low;
                    destOmegaRuleTable.medium = src_omegaRuleTable.medium;
                    destOmegaRuleTable.critical = src_omegaRuleTable.critical;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLDatabaseName = src_omegaRuleTable.SQLDatabaseName;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.DatabaseOption = src_omegaRuleTable.DatabaseOption;
                    destOmegaRuleTable.CheckIndividualDBSpace = src_omegaRuleTable.CheckIndividualDBSpace;
                    destOmegaRuleTable.ExcludeSumOfDB = src_omegaRuleTable.ExcludeSumOfDB;
                    destOmegaRuleTable.SaveIndividualPerfData = src_omegaRuleTable.SaveIndividualPerfData;
                    destOmegaRuleTable.SavePredictorOnly = src_omegaRuleTable.SavePredictorOnly;
                    destOmegaRuleTable.PageCount = src_omegaRuleTable.PageCount;
                    destOmegaRuleTable.ScanLevel = src_omegaRuleTable.ScanLevel;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the fragmentation rule.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleOfflineDatabaseTable)
                {
                    // The offline database type copies the same members as the deadlock branch, on
                    // its own type.
                    OmegaSDKRuleOfflineDatabaseTable destOmegaRuleTable = new OmegaSDKRuleOfflineDatabaseTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleOfflineDatabaseTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleOfflineDatabaseTable;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLDatabaseName = src_omegaRuleTable.SQLDatabaseName;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.DatabaseOption = src_omegaRuleTable.DatabaseOption;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the offline database rule.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleSecurityTable)
                {
                    // The security type copies the instance name, timeout, instance exclusions and
                    // the two break flags, in a different order from most branches. Order does not
                    // matter here because each line is an independent assignment.
                    OmegaSDKRuleSecurityTable destOmegaRuleTable = new OmegaSDKRuleSecurityTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleSecurityTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleSecurityTable;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;

                    // Inserts the security rule.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else if (omegaRuleTable is OmegaSDKRuleLongRunningOpenTransactionsTable)
                {
                    // The long running open transactions type copies the same list as the slow
                    // running trigger and procedure branches.
                    OmegaSDKRuleLongRunningOpenTransactionsTable destOmegaRuleTable = new OmegaSDKRuleLongRunningOpenTransactionsTable { name = new_name };

                    destOmegaRuleTable.CopyOmegaRuleBaseTable(omegaRuleTable);

                    OmegaSDKRuleLongRunningOpenTransactionsTable src_omegaRuleTable = omegaRuleTable as OmegaSDKRuleLongRunningOpenTransactionsTable;
                    destOmegaRuleTable.BreakRuleWhenSQLServerNotAvailable = src_omegaRuleTable.BreakRuleWhenSQLServerNotAvailable;
                    destOmegaRuleTable.BreakRuleWhenAnyErrorOccured = src_omegaRuleTable.BreakRuleWhenAnyErrorOccured;
                    destOmegaRuleTable.SQLTimeout = src_omegaRuleTable.SQLTimeout;
                    destOmegaRuleTable.SQLServerInstanceName = src_omegaRuleTable.SQLServerInstanceName;
                    destOmegaRuleTable.IncludeDBs = src_omegaRuleTable.IncludeDBs;
                    destOmegaRuleTable.ExcludeDBs = src_omegaRuleTable.ExcludeDBs;
                    destOmegaRuleTable.low = src_omegaRuleTable.low;
                    destOmegaRuleTable.medium = src_omegaRuleTable.medium;
                    destOmegaRuleTable.critical = src_omegaRuleTable.critical;
                    destOmegaRuleTable.SavePredictorOnly = src_omegaRuleTable.SavePredictorOnly;
                    destOmegaRuleTable.Unit = src_omegaRuleTable.Unit;
                    destOmegaRuleTable.ExcludeSpecificInstances = src_omegaRuleTable.ExcludeSpecificInstances;

                    // Inserts the long running open transactions rule. This is the last type with
                    // a branch.
                    result = PelvatraOmegaforSQLServer_COPIA.Add(dbcontext, destOmegaRuleTable, GetDbAuditUser(auditUser));
                    new_uuid = destOmegaRuleTable.uuid;
                }
                else
                {
                    // Any type not matched above lands here before anything is built or inserted,
                    // and the context is still disposed by the using block. Supporting another
                    // rule type means adding a branch before this else that assigns both result
                    // and new_uuid.
                    throw new MyUserException("Not implemented");
                }

                // Checked once, for whichever branch ran. If Add returns 1, the method returns the
                // new uuid. If it returns 0 or a negative value, the exception is raised instead,
                // so the caller never receives a uuid for an insert the code treats as failed.
                if (result <= 0)
                    throw new MyUserException("Failed to insert record");

                // Returned from inside the using block, so new_uuid is evaluated first and the
                // context is disposed afterwards.
                return new_uuid;

            }
        }
    }
}
