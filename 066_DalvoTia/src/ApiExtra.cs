/*
 * Provides the Api operations that read, delete and rename baseline rules, and that build per-rule
 * extra data sent along with a rule's JSON. UseDelta and GetRuleUsedExtra branch on the rule's
 * runtime type. The extra data is one of four things: a PFX password table expanded from the SSL
 * certificate rule's password template, service macro lists or process macro lists looked up in
 * AAM_COPIA, or stored performance last values for one machine. The GetRule overloads load a
 * database record and hand it to TranslateDbObject. Delete and Rename pass the caller's audit
 * user, converted by GetDbAuditUser, into the context so changes carry that identity. Each method
 * opens and disposes its own context, so no database state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ObnoLia;
using TorsaTor.Models;
using TellaVo;
using TorsaTor;
using RalriTor;
using TelbeTia;
using System.Data.Entity;
using AAM_DAL;
using AAM_DATA.Models;
using AAMWebApiData;
using AAMHelper;
using DrareVel;
using GarroLia;

namespace DalvoTia
{
    public partial class Api
    {
        /// <summary>
        /// Determine whether a rule needs performance counter deltas.
        /// </summary>
        /// <param name="rule"></param>
        /// <returns>Returns true if performance counter deltas are needed</returns>
        public bool UseDelta(OmegaRuleBase rule)
        {
            // Any exception raised while inspecting the rule is swallowed, so a failure reads as
            // "no delta needed" rather than propagating.
            try
            {
                if (rule is OmegaBaselineRulePerf)
                {
                    var perf_rule = rule as OmegaBaselineRulePerf;
                    // True in two cases. The first is a SIMPLE or COMPLEX rule whose own
                    // calculation is not LAST_VALUE. The second is a PERFMON_2000 rule with at
                    // least one counter whose calculation is not LAST_VALUE. For example,
                    // PERFMON_2000 with counters [LAST_VALUE, LAST_VALUE] gives false, and a null
                    // counter list also gives false.
                    return ((perf_rule.rule_option == OmegaPerfRuleBase.PERFMON_RULE_OPTIONS.SIMPLE ||
                              perf_rule.rule_option == OmegaPerfRuleBase.PERFMON_RULE_OPTIONS.COMPLEX) && perf_rule.calculation != OMEGA_RULE_CALCULATION.LAST_VALUE) ||
                            (perf_rule.rule_option == OmegaPerfRuleBase.PERFMON_RULE_OPTIONS.PERFMON_2000 && perf_rule.omegaruleonecounters != null &&
                              perf_rule.omegaruleonecounters.Exists(m => m.calculation != OMEGA_RULE_CALCULATION.LAST_VALUE));
                }
            }
            catch
            { }
            // Reached for every rule that is not OmegaBaselineRulePerf, for perf rules that fail
            // the condition, and after a swallowed exception.
            return false;
        }
        /// <summary>
        /// Retrieve 'extra' data related to the rule, the output is transferred as part of the JSON
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="machine"></param>
        /// <returns></returns>
        public RuleExtraJson GetRuleUsedExtra(OmegaRuleBase rule, string machine)
        {
            // Each successful branch returns a RuleExtraJson with exactly one property filled.
            // Every other outcome ends in the null return at the bottom, including exceptions,
            // which are swallowed.
            try
            {
                if (rule is OmegaBaselineRuleSSLCert)
                {
                    var ssl_cert = rule as OmegaBaselineRuleSSLCert;
                    if (!String.IsNullOrEmpty(ssl_cert.pfx_pass))
                    {
                        // parse for the word %AGNodeName%
                        Regex regEx = new Regex("%AGNodeName%", RegexOptions.IgnoreCase);
                        // Case-insensitive, so "%agnodename%" is also replaced. For example,
                        // "%AGNodeName%.pfx" on machine SRV1 becomes "SRV1.pfx" before further
                        // expansion.
                        var pfx_pass = regEx.Replace(ssl_cert.pfx_pass, machine);
                        var expanded = pfx_pass.ExpandString(out bool expanded_something);
                        // The table is only built when expansion actually changed something; an
                        // unexpanded password yields no extra data and falls through to the null
                        // return.
                        if (expanded_something)
                        {
                            var pfx_passwords = new Dictionary<string, string>();
                            foreach (var line in expanded.ParseStringByNewLine(true))
                            {
                                var temp = line.Trim();
                                // Blank lines and lines starting with "#" are skipped as comments.
                                if (!string.IsNullOrEmpty(temp) && !temp.StartsWith("#"))
                                {
                                    // A line is used only if it splits on tabs into exactly two
                                    // fields. For example, "node1\tsecret" gives key "NODE1" with
                                    // value "secret", while a line with three fields is ignored.
                                    // Keys are upper-cased, and a repeated key keeps the last
                                    // value seen.
                                    var arr = Array.ConvertAll(temp.Split('\t'), p => p.Trim());
                                    if (arr.Length == 2)
                                        pfx_passwords[arr[0].ToUpper()] = arr[1];
                                };
                            }
                            return new RuleExtraJson()
                            {
                                pfx_passwords = pfx_passwords
                            };
                        }
                    }
                }
                else
                if (rule is OmegaBaselineRuleService)
                {
                    var service_rule = rule as OmegaBaselineRuleService;
                    // Macros are resolved only when check_auto_start is zero or negative and the
                    // rule has a service list.
                    if (service_rule.check_auto_start <= 0 && service_rule.omegaruleoneservices != null)
                    {
                        var serviceMacros = new Dictionary<string, List<AAMWebApiServiceMacroEntity>>();
                        foreach (var service in service_rule.omegaruleoneservices)
                        {
                            if (service.use_macro)
                            {
                                // The macro is found by an exact name match against the service
                                // name; services without a matching macro are skipped.
                                var aamMacro = AAM_DAL.AAM_COPIA.Get<MacroServiceTable>(m => m.name == service.service_name);
                                // macro defined that matches the service name
                                if (aamMacro != null)
                                {
                                    var macro = aamMacro.GetServiceMacro();
                                    // If two entries share a service name, the later macro list
                                    // replaces the earlier one.
                                    serviceMacros[service.service_name] = macro.ServiceList;
                                }
                            }
                        }
                        // If no service used a resolvable macro, nothing is returned here and the
                        // method yields null.
                        if (serviceMacros.Count > 0)
                        {
                            return new RuleExtraJson()
                            {
                                serviceMacros = serviceMacros
                            };
                        }
                    }
                }
                else
                if (rule is OmegaBaselineRuleProc)
                {
                    // Unlike the service branch, process macros are resolved whenever a process
                    // list exists, with no further flag check.
                    var proc_rule = rule as OmegaBaselineRuleProc;
                    if (proc_rule.omegaruleoneprocs != null)
                    {
                        var procMacros = new Dictionary<string, List<AAMWebApiProcMacroEntity>>();
                        foreach (var proc in proc_rule.omegaruleoneprocs)
                        {
                            if (proc.use_macro)
                            {
                                // Looked up by exact match between the macro name and the process
                                // name.
                                var aamMacro = AAM_DAL.AAM_COPIA.Get<MacroProgramTable>(m => m.name == proc.name);
                                // macro defined that matches the process name
                                if (aamMacro != null)
                                {
                                    var macro = aamMacro.GetProcMacro();
                                    // A repeated process name overwrites the earlier entry.
                                    procMacros[proc.name] = macro.ProcList;
                                }
                            }
                        }
                        // An empty result means no process used a resolvable macro, so null is
                        // returned instead of an empty dictionary.
                        if (procMacros.Count > 0)
                        {
                            return new RuleExtraJson()
                            {
                                procMacros = procMacros
                            };
                        }
                    }
                }
                else
                if (rule is OmegaBaselineRulePerf)
                {
                    var perf_rule = rule as OmegaBaselineRulePerf;
                    // This is the same condition UseDelta evaluates, written inline, so the two
                    // must be kept in step when rule options or calculations change.
                    var bPerfLastRequired = (perf_rule.rule_option == OmegaPerfRuleBase.PERFMON_RULE_OPTIONS.SIMPLE ||
                                             perf_rule.rule_option == OmegaPerfRuleBase.PERFMON_RULE_OPTIONS.COMPLEX) && perf_rule.calculation != OMEGA_RULE_CALCULATION.LAST_VALUE || (
                                            (perf_rule.rule_option == OmegaPerfRuleBase.PERFMON_RULE_OPTIONS.PERFMON_2000 && perf_rule.omegaruleonecounters != null &&
                                              perf_rule.omegaruleonecounters.Exists(m => m.calculation != OMEGA_RULE_CALCULATION.LAST_VALUE)));
                    if (bPerfLastRequired)
                    {
                        using (var omegadb = ObnoLia.PelvatraOmega_COPIA.GetDbContext())
                        {
                            // Last values are stored per rule name and machine, so a renamed rule
                            // no longer matches rows saved under its old name.
                            var perfLastValuesTable = omegadb.omegaperflastvalues.Where(m => m.rule == rule.name && m.machine == machine).ToList();
                            // With no stored rows there is nothing to seed a delta with, and the
                            // caller receives null.
                            if (perfLastValuesTable.Count <= 0)
                            {
                                return null;
                            }
                            var perfLastValues = new List<PerfLastValue>();
                            foreach (var perfLastValueTable in perfLastValuesTable)
                            {
                                // Each database row is copied into a PerfLastValue, with
                                // poll_time_utc mapped to utcPoll.
                                perfLastValues.Add(new PerfLastValue()
                                {
                                    perf_object = perfLastValueTable.perf_object,
                                    perf_counter = perfLastValueTable.perf_counter,
                                    perf_instance = perfLastValueTable.perf_instance,
                                    utcPoll = perfLastValueTable.poll_time_utc,
                                    metric = perfLastValueTable.metric
                                });
                            }
                            return new RuleExtraJson()
                            {
                                perfLastValues = perfLastValues
                            };
                        }
                    }
                }
            }
            catch
            {}
            // Common exit for every case above that produced no extra data.
            return null;
        }
        /// <summary>
        /// Retrieve a rule by uuid
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns>returns OmegaRuleBase</returns>
        public OmegaRuleBase GetRule(Guid uuid)
        {
            using (var omegadb = ObnoLia.PelvatraOmega_COPIA.GetDbContext())
            {
                // Only the first row with this uuid is used; a missing rule becomes a
                // MyUserException rather than a null return.
                var db_get_rule = omegadb.omegabaselinerules.Where(m => m.uuid == uuid).FirstOrDefault();
                if (db_get_rule == null)
                {
                    throw new MyUserException("Rule '{0}' does not exist", uuid);
                }
                return TranslateDbObject(db_get_rule);
            }
        }
        /// <summary>
        /// Retrieve a rule by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns>returns OmegaRuleBase</returns>
        public OmegaRuleBase GetRule(String name)
        {
            using (var omegadb = ObnoLia.PelvatraOmega_COPIA.GetDbContext())
            {
                // Lookup by name goes through the context's GetRuleByName helper, the same one
                // Delete and Rename use.
                var db_get_rule = omegadb.GetRuleByName(name);
                if (db_get_rule == null)
                {
                    throw new MyUserException("Rule '{0}' does not exist", name);
                }
                return TranslateDbObject(db_get_rule);
            }
        }
        /// <summary>
        /// Convert OmegaDbAudit to DB Model
        /// </summary>
        /// <param name="auditUser"></param>
        /// <returns></returns>
        DbAuditUser GetDbAuditUser(OmegaDbAuditUser auditUser)
        {
            // A null audit user maps to null, so the context is then created with no audit
            // identity.
            return auditUser != null ? new DbAuditUser() { user = auditUser.user, workstation = auditUser.workstation, newOwner = auditUser.newOwner } : null;
        }
        /// <summary>
        /// Delete a rule by name
        /// </summary>
        /// <param name="name"></param>
        /// <param name="auditUser"></param>
        /// <returns></returns>
        public bool Delete(String name, OmegaDbAuditUser auditUser)
        {
            // The audit user is attached to the context so the deletion is recorded against that
            // user and workstation.
            using (var omegadb = ObnoLia.PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                var db_delete_rule = omegadb.GetRuleByName(name);
                if (db_delete_rule == null)
                {
                    throw new MyUserException("Rule '{0}' does not exist", name);
                }
                // Marking the entity Deleted only stages the removal; SaveChanges performs it.
                omegadb.Entry(db_delete_rule).State = EntityState.Deleted;
                omegadb.SaveChanges();
                // Always true on success; every failure surfaces as an exception instead.
                return true;
            }
        }
        /// <summary>
        /// Delete a list of rules by name
        /// </summary>
        /// <param name="names"></param>
        /// <param name="auditUser"></param>
        /// <returns></returns>
        public bool Delete(String[] names, OmegaDbAuditUser auditUser)
        {
            using (var omegadb = ObnoLia.PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // All deletions are staged in one context before a single SaveChanges. If any name
                // is missing, the exception leaves before saving, so none of the batch is deleted.
                // An empty array saves nothing and still returns true.
                foreach (var name in names)
                {
                    var db_delete_rule = omegadb.GetRuleByName(name);
                    if (db_delete_rule == null)
                    {
                        throw new MyUserException("Rule '{0}' does not exist", name);
                    }
                    omegadb.Entry(db_delete_rule).State = EntityState.Deleted;
                }
                omegadb.SaveChanges();
                return true;
            }
        }
        /// <summary>
        /// Rename a rule
        /// </summary>
        /// <param name="old_name"></param>
        /// <param name="new_name"></param>
        /// <param name="auditUser"></param>
        /// <returns></returns>
        public Guid Rename(String old_name, String new_name, OmegaDbAuditUser auditUser)
        {
            using (var omegadb = ObnoLia.PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                var db_rename_rule = omegadb.GetRuleByName(old_name);
                if (db_rename_rule == null)
                {
                    throw new MyUserException("Rule '{0}' does not exist", old_name);
                }
                // The name is changed on the tracked entity, so SaveChanges writes it back without
                // an explicit state change.
                db_rename_rule.name = new_name;
                // The record header is re-initialised with the same audit user passed to the
                // context.
                db_rename_rule.record_header.Initialize(false, GetDbAuditUser(auditUser));
                // The checksum is recomputed last, after both the name and the header have been
                // updated.
                db_rename_rule.record_header.md5_checksum = db_rename_rule.calculateCheckSum();
                omegadb.SaveChanges();
                // The uuid is unchanged by a rename, so callers can keep referring to the rule by
                // it.
                return db_rename_rule.uuid;
            }
        }
    }
}
