/*
 * Saves five kinds of rule definition to the database and returns the rule's uuid. Each kind has
 * its own private method, which inserts a new row or rewrites the existing row with the same name.
 * Every method opens a database context for the audit user and looks the name up. It rejects a
 * duplicate when insert is true and a subtype mismatch when a row is found, then either copies the
 * incoming fields onto that row through an Update callback or builds a new row for Add. A write
 * result of zero or less raises MyUserException, and the service and PS variants also rebuild a
 * child collection of rows.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Security.Principal;
using System.Xml.Serialization;
using TellaVo;
using DrareVel;
using BrireVia;
using RalriTor;
using GarroLia;
using WellaFen.Models;
using PelvatraOmegaforOracleMarshal;
using JalreTec;
using Newtonsoft.Json;


namespace DrateVo
{
    [Serializable]
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {

        /// <summary>
        /// Writes a service rule and returns its uuid. The insert flag only forbids an existing
        /// name; with insert false a missing name is not an error, so control reaches the insert
        /// branch. Example: insert false and the name absent adds a new row and returns row.uuid;
        /// insert false and the name held by a service rule updates that row and returns its
        /// existing uuid; insert true and the name present throws the duplicate error.
        /// </summary>
        private Guid SaveServiceRule(OmegaBaselineRuleService rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // The context lives only for this call and is disposed on every exit, including each
            // MyUserException thrown below. GetDbAuditUser converts the audit user once for the
            // context and again for each write call.
            using (var context = SolraNix.PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable oldRule;
                try
                {
                    // The lookup is typed as the base rule table, so it can return a rule of
                    // another subtype with this name. An exception from it leaves through the bare
                    // rethrow with its stack trace intact.
                    oldRule = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // The duplicate test runs before the subtype test, so an insert whose name is
                // taken by any kind of rule reports a duplicate, not a type mismatch.
                if (insert)
                {
                    if (oldRule != null)
                    {
                        throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                    }
                }
                if (oldRule != null)
                {
                    // A name held by another rule subtype is not turned into a service rule; the
                    // caller gets an error instead of an overwrite across types.
                    if (!(oldRule is OmegaSDKRuleServiceTable))
                        throw new MyUserException("Rule type does not match existing record");
                    // Update gets the context, a callback that copies the incoming values onto the
                    // matched row rc, and a predicate matching rows whose name equals rule.name.
                    // Every field is overwritten unconditionally, so a caller must send the whole
                    // rule, not only the fields it changed. A count of zero or less is treated as
                    // failure.
                    if (SolraNix.PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleServiceTable, OmegaSDKRuleTable>(context,
                        (ctx, rc) =>
                        {
                            // Base fields are copied first through AssignOmegaRuleBaseTable, then
                            // the service state flags and options one by one.
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.stalled = rule.stalled;
                            rc.installed = rule.installed;
                            rc.not_installed = rule.not_installed;
                            rc.running = rule.running;
                            rc.stopped = rule.stopped;
                            rc.paused = rule.paused;
                            rc.start_pending = rule.start_pending;
                            rc.stop_pending = rule.stop_pending;
                            rc.continue_pending = rule.continue_pending;
                            rc.pause_pending = rule.pause_pending;
                            rc.method = rule.method;
                            rc.action = rule.action;
                            rc.fire_even_corrected = rule.fire_even_corrected;
                            rc.fire_individual = rule.fire_individual;
                            rc.fina = rule.fina;
                            rc.ignore_disabled = rule.ignore_disabled;


                            // A null incoming list sets the navigation property to null without
                            // marking the current child rows Deleted. Any non-null list, even an
                            // empty one, deletes the current children and then rebuilds the list.
                            if (rule.omegaruleoneservices == null)
                                rc.omegasdkruleoneservices = null;
                            else
                            {
                                // The loop walks a ToList copy because setting an entry's state to
                                // Deleted can change the navigation collection, which would break
                                // enumeration of the live collection.
                                if (rc.omegasdkruleoneservices != null)
                                    foreach (OmegaSDKRuleOneServiceTable p in rc.omegasdkruleoneservices.ToList())
                                        context.Entry(p).State = System.Data.Entity.EntityState.Deleted;

                                // Children are rebuilt rather than matched to existing ones.
                                // Example: two stored entries and three incoming ones end as two
                                // entries marked Deleted plus three new objects in a fresh list,
                                // each copying display_name, service_name, use_regexp and
                                // use_macro.
                                rc.omegasdkruleoneservices = new List<OmegaSDKRuleOneServiceTable>();
                                foreach (OmegaRuleOneService p in rule.omegaruleoneservices)
                                {
                                    OmegaSDKRuleOneServiceTable t = new OmegaSDKRuleOneServiceTable();
                                    t.display_name = p.display_name;
                                    t.service_name = p.service_name;
                                    t.use_regexp = p.use_regexp;
                                    t.use_macro = p.use_macro;
                                    rc.omegasdkruleoneservices.Add(t);
                                }
                            }
                        },
                        m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    // The existing uuid is returned, so the rule keeps the same identifier across
                    // updates.
                    return oldRule.uuid;
                }
                else
                {
                    // Reached when no rule has this name, whatever the insert flag. The service
                    // fields are set in the initializer and the base fields by
                    // AssignOmegaRuleBaseTable afterwards, the reverse of the order in the update
                    // callback.
                    OmegaSDKRuleServiceTable row = new OmegaSDKRuleServiceTable
                    {
                        name = rule.name,
                        stalled = rule.stalled,
                        installed = rule.installed,
                        not_installed = rule.not_installed,
                        running = rule.running,
                        stopped = rule.stopped,
                        paused = rule.paused,
                        start_pending = rule.start_pending,
                        stop_pending = rule.stop_pending,
                        continue_pending = rule.continue_pending,
                        pause_pending = rule.pause_pending,
                        method = rule.method,
                        action = rule.action,
                        fire_even_corrected = rule.fire_even_corrected,
                        fire_individual = rule.fire_individual,
                        fina = rule.fina,
                        ignore_disabled = rule.ignore_disabled
                    };
                    row.AssignOmegaRuleBaseTable(rule);
                    // Same null-versus-list handling as the update branch, with no earlier
                    // children to delete.
                    if (rule.omegaruleoneservices == null)
                        row.omegasdkruleoneservices = null;
                    else
                    {
                        row.omegasdkruleoneservices = new List<OmegaSDKRuleOneServiceTable>();
                        foreach (OmegaRuleOneService p in rule.omegaruleoneservices)
                        {
                            OmegaSDKRuleOneServiceTable t = new OmegaSDKRuleOneServiceTable();
                            t.display_name = p.display_name;
                            t.service_name = p.service_name;
                            t.use_regexp = p.use_regexp;
                            t.use_macro = p.use_macro;
                            row.omegasdkruleoneservices.Add(t);
                        }
                    }
                    // Add receives the new row with its children attached; a result of zero or
                    // less raises MyUserException.
                    if (SolraNix.PelvatraOmegaforOracle_COPIA.Add(context, row, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    // row.uuid is read after Add returns, so the value returned is the one the row
                    // carries once Add has run.
                    return row.uuid;
                }
            }
        }


        /// <summary>
        /// Same insert-or-update flow as SaveServiceRule, for PS rules. Their own data are a
        /// timeout, the broken_if_timeout flag, a script, a title, the hide_script flag and a list
        /// of parameters.
        /// </summary>
        private Guid SavePSRule(OmegaBaselineRulePS rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var context = SolraNix.PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable oldRule;
                try
                {
                    oldRule = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                if (insert)
                {
                    if (oldRule != null)
                    {
                        throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                    }
                }
                if (oldRule != null)
                {
                    // Only an existing PS rule can be rewritten here; any other subtype with this
                    // name is rejected.
                    if (!(oldRule is OmegaSDKRulePSTable))
                        throw new MyUserException("Rule type does not match existing record");
                    if (SolraNix.PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRulePSTable, OmegaSDKRuleTable>(context,
                        (ctx, rc) =>
                        {
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.timeout = rule.timeout;
                            rc.broken_if_timeout = rule.broken_if_timeout;
                            rc.script = rule.script;
                            rc.title = rule.title;
#pragma warning disable 612, 618
                            rc.hide_script = rule.hide_script;
#pragma warning restore 612, 618

                            // Unlike the service rule, current parameter rows are marked Deleted
                            // before the null check. A null parameters list therefore removes them
                            // and leaves the navigation null, while an empty list removes them and
                            // leaves an empty list. The ToList copy keeps the loop off the live
                            // collection.
                            if (rc.omegasdkrulepsparams != null)
                                foreach (OmegaSDKRulePSParamTable p in rc.omegasdkrulepsparams.ToList())
                                    context.Entry(p).State = System.Data.Entity.EntityState.Deleted;
                            if (rule.parameters == null)
                                rc.omegasdkrulepsparams = null;
                            else
                            {
                                // Each incoming parameter becomes a new row with its name, value
                                // and type, added in iteration order.
                                rc.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();
                                foreach (OmegaRulePSParam p in rule.parameters)
                                {
                                    OmegaSDKRulePSParamTable t = new OmegaSDKRulePSParamTable();
                                    t.name = p.name;
                                    t.value = p.value;
                                    t.type = p.type;
                                    rc.omegasdkrulepsparams.Add(t);
                                }
                            }
                        },
                        m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    return oldRule.uuid;
                }
                else
                {
#pragma warning disable 612, 618
                    OmegaSDKRulePSTable row = new OmegaSDKRulePSTable
                    {
                        name = rule.name,
                        timeout = rule.timeout,
                        broken_if_timeout = rule.broken_if_timeout,
                        script = rule.script,
                        title = rule.title,
                        hide_script = rule.hide_script
                    };
#pragma warning restore 612, 618
                    row.AssignOmegaRuleBaseTable(rule);
                    if (rule.parameters == null)
                        row.omegasdkrulepsparams = null;
                    else
                    {
                        row.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();
                        foreach (OmegaRulePSParam p in rule.parameters)
                        {
                            OmegaSDKRulePSParamTable t = new OmegaSDKRulePSParamTable();
                            t.name = p.name;
                            t.value = p.value;
                            t.type = p.type;
                            row.omegasdkrulepsparams.Add(t);
                        }
                    }
                    // A result of zero or less from Add raises MyUserException.
                    if (SolraNix.PelvatraOmegaforOracle_COPIA.Add(context, row, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    return row.uuid;
                }
            }
        }

        /// <summary>
        /// Same flow for data file rules, which have no child collection. Beyond the base fields,
        /// only the low, medium and critical values and the two break flags are stored.
        /// </summary>
        private Guid SaveDataFileRule(OmegaSDKRuleDataFile rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var context = SolraNix.PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable oldRule;
                try
                {
                    oldRule = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                if (insert)
                {
                    if (oldRule != null)
                    {
                        throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                    }
                }
                if (oldRule != null)
                {
                    if (!(oldRule is OmegaSDKRuleDataFileTable))
                        throw new MyUserException("Rule type does not match existing record");
                    if (SolraNix.PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleDataFileTable, OmegaSDKRuleTable>(context,
                        (ctx, rc) =>
                        {
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.low = rule.low;
                            rc.medium = rule.medium;
                            rc.critical = rule.critical;
#pragma warning disable 612, 618
                            // The obsolete BreakRuleWhenOracleNotAvailable is still copied, so an
                            // update keeps the value the caller sends.
                            rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
#pragma warning restore 612, 618
                            rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                        },
                        m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    return oldRule.uuid;
                }
                else
                {
                    // Only name is set in the initializer; the base fields follow, then the data
                    // file values, in the same order as the update callback.
                    OmegaSDKRuleDataFileTable row = new OmegaSDKRuleDataFileTable
                    {
                        name = rule.name,
                    };
                    row.AssignOmegaRuleBaseTable(rule);
                    row.low = rule.low;
                    row.medium = rule.medium;
                    row.critical = rule.critical;
#pragma warning disable 612, 618
                    row.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
#pragma warning restore 612, 618
                    row.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    if (SolraNix.PelvatraOmegaforOracle_COPIA.Add(context, row, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    return row.uuid;
                }
            }
        }

        /// <summary>
        /// Same flow for the by-file-name size rule. It adds DataFileName and the ExcludeSpecified,
        /// SkipOfflineTablespaces and AggregateByTablespace flags to the data file values.
        /// </summary>
        private Guid SaveDataFileSizeByFileNameRule(OmegaSDKRuleDataFileSizeByFileName rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var context = SolraNix.PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable oldRule;
                try
                {
                    oldRule = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                if (insert)
                {
                    if (oldRule != null)
                    {
                        throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                    }
                }
                if (oldRule != null)
                {
                    if (!(oldRule is OmegaSDKRuleDataFileSizeByFileNameTable))
                        throw new MyUserException("Rule type does not match existing record");
                    if (SolraNix.PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleDataFileSizeByFileNameTable, OmegaSDKRuleTable>(context,
                        (ctx, rc) =>
                        {
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.low = rule.low;
                            rc.medium = rule.medium;
                            rc.critical = rule.critical;

                            // These four values are overwritten on each update along with the
                            // rest, so a null DataFileName in the request replaces the stored one
                            // with null.
                            rc.DataFileName = rule.DataFileName;
                            rc.ExcludeSpecified = rule.ExcludeSpecified;
                            rc.SkipOfflineTablespaces = rule.SkipOfflineTablespaces;
                            rc.AggregateByTablespace = rule.AggregateByTablespace;
#pragma warning disable 612, 618
                            rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
#pragma warning restore 612, 618
                            rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                        },
                        m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    return oldRule.uuid;
                }
                else
                {
                    // New row: name first, then base fields, then the same values the update
                    // callback copies.
                    OmegaSDKRuleDataFileSizeByFileNameTable row = new OmegaSDKRuleDataFileSizeByFileNameTable
                    {
                        name = rule.name,
                    };
                    row.AssignOmegaRuleBaseTable(rule);
                    row.low = rule.low;
                    row.medium = rule.medium;
                    row.critical = rule.critical;

                    row.DataFileName = rule.DataFileName;
                    row.ExcludeSpecified = rule.ExcludeSpecified;
                    row.SkipOfflineTablespaces = rule.SkipOfflineTablespaces;
                    row.AggregateByTablespace = rule.AggregateByTablespace;
#pragma warning disable 612, 618
                    row.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
#pragma warning restore 612, 618
                    row.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    if (SolraNix.PelvatraOmegaforOracle_COPIA.Add(context, row, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    return row.uuid;
                }
            }
        }

        /// <summary>
        /// Mirrors SaveDataFileSizeByFileNameRule with TableSpaceName in place of DataFileName; the
        /// three option flags and the level values are handled the same way.
        /// </summary>
        private Guid SaveDataFileSizeByTablespaceRule(OmegaSDKRuleDataFileSizeByTablespace rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var context = SolraNix.PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable oldRule;
                try
                {
                    oldRule = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                if (insert)
                {
                    if (oldRule != null)
                    {
                        throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                    }
                }
                if (oldRule != null)
                {
                    // Any rule with this name that fails this type test raises the mismatch error
                    // before anything is written.
                    if (!(oldRule is OmegaSDKRuleDataFileSizeByTablespaceTable))
                        throw new MyUserException("Rule type does not match existing record");
                    if (SolraNix.PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleDataFileSizeByTablespaceTable, OmegaSDKRuleTable>(context,
                        (ctx, rc) =>
                        {
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.low = rule.low;
                            rc.medium = rule.medium;
                            rc.critical = rule.critical;
                            rc.TableSpaceName = rule.TableSpaceName;
                            rc.ExcludeSpecified = rule.ExcludeSpecified;
                            rc.SkipOfflineTablespaces = rule.SkipOfflineTablespaces;
                            rc.AggregateByTablespace = rule.AggregateByTablespace;
#pragma warning disable 612, 618
                            rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
#pragma warning restore 612, 618
                            rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                        },
                        m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    // Existing uuid returned; the new-row branch below returns the uuid of the
                    // added row instead.
                    return oldRule.uuid;
                }
                else
                {
                    OmegaSDKRuleDataFileSizeByTablespaceTable row = new OmegaSDKRuleDataFileSizeByTablespaceTable
                    {
                        name = rule.name,
                    };
                    row.AssignOmegaRuleBaseTable(rule);
                    row.low = rule.low;
                    row.medium = rule.medium;
                    row.critical = rule.critical;
                    row.TableSpaceName = rule.TableSpaceName;
                    row.ExcludeSpecified = rule.ExcludeSpecified;
                    row.SkipOfflineTablespaces = rule.SkipOfflineTablespaces;
                    row.AggregateByTablespace = rule.AggregateByTablespace;
#pragma warning disable 612, 618
                    row.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
#pragma warning restore 612, 618
                    row.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    if (SolraNix.PelvatraOmegaforOracle_COPIA.Add(context, row, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    return row.uuid;
                }
            }
        }
    }
}
