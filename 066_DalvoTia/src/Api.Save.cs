/*
 * Persists rule definitions through one entry point that routes each rule object to a save method
 * for its kind, and moves rules between folder groups. Each save method opens its own context,
 * looks the rule up by name, and then either updates the matched row through
 * PelvatraOmega_COPIA.Update or builds a new table entity and adds it, returning the rule's uuid.
 * The insert flag only forbids an existing name; when it is false, a missing rule is still
 * created, so the call behaves as an upsert. MoveGroup edits one tracked entity and saves it,
 * while RenameGroup rewrites many rows with one raw SQL UPDATE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Data.SqlClient;
using System.Data.Entity.Core.EntityClient;
using DrareVel;
using TellaVo;
using ObnoLia;
using TorsaTor;
using TorsaTor.Models;
using RalriTor;
using AAMHelper;
using BrireVia;
using TelbeTia;
using AAMWebApiData;

namespace DalvoTia
{
    // SDK Rules API wrapper
    public partial class Api
    {
        
        #region Unix Rules

        /// <summary>
        /// Saves Unix Rule type
        /// </summary>
        /// <returns>UUID of rule</returns>
        Guid SaveUnixRule(OmegaBaselineRuleUnix rule, Boolean insert, OmegaDbAuditUser auditUser)
        {

            // The context is disposed when the method returns or throws, so the lookup and the
            // update or add for this rule all run against this one context.
            using (TorsaTorContext context = PelvatraOmega_COPIA.GetDbContext(this.GetDbAuditUser(auditUser)))
            {  


            // Query to see if we have the rule already
            OmegaBaselineRuleTable db_rule = null;
            // The lookup uses the name only, so names act as the key across every rule kind; a
            // null result selects the insert branch below.
            db_rule = context.GetRuleByName(rule.name);

            // With insert true, an existing name is an error; with insert false and no match, the
            // code falls through to create the rule anyway.
            if (insert && db_rule != null)
                throw new MyUserException("Duplicated rule name '{0}'", rule.name);

            if (db_rule != null)
            {
                // Rule exists, check to see if we need to do an insert or an update
                // if a type change is attempted, current behavior is to through an
                // error. If we don't expect the rule to exist it's an error too.
                if (!(db_rule is OmegaRuleUnixTable))
                    throw new MyUserException("Rule type does not match existing record");

                // Attempt the update
                if (PelvatraOmega_COPIA.Update<OmegaRuleUnixTable, OmegaBaselineRuleTable>(
                    context,
                    (TorsaTorContext ctx, OmegaRuleUnixTable rc) =>
                    {
                        // Shared base fields are applied first, then the Unix fields; name is not
                        // reassigned because the name predicate passed to Update below selects the
                        // row.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.category = rule.category;
                        rc.timeout = rule.timeout;
                        rc.retry = rule.retry;
                        rc.fina = rule.fina;
                        rc.sla_instance = rule.sla_instance;
                        rc.script = rule.script;
                        rc.title = rule.title;
                        rc.hide_script = rule.hide_script;

                        // We basically delete all and start fresh
                        if (rc.omegaruleunixparams != null)
                        {
                            // ToList takes a snapshot, so marking entries Deleted does not change
                            // the collection being enumerated. Old parameter rows are removed
                            // rather than matched, so saving the same three parameters again
                            // deletes three rows and adds three new ones.
                            foreach (OmegaRuleUnixParamTable param in rc.omegaruleunixparams.ToList())
                                context.Entry(param).State = System.Data.Entity.EntityState.Deleted;
                        }

                        // A null parameter list leaves the rule with no parameter rows, while an
                        // empty list gives an empty collection; in both cases the old rows were
                        // already marked deleted above.
                        if (rule.parameters == null)
                            rc.omegaruleunixparams = null;
                        else
                        {
                            rc.omegaruleunixparams = new List<OmegaRuleUnixParamTable>();
                            foreach(var p in rule.parameters)
                            {
                                OmegaRuleUnixParamTable prc = new OmegaRuleUnixParamTable();
                                prc.name = p.name;
                                prc.value = p.value;
                                prc.type = p.type;
                                rc.omegaruleunixparams.Add(prc);
                            }
                        }

                    },
                    m => m.name == rule.name, 
                    this.GetDbAuditUser(auditUser),
                    false) <= 0)
                {
                    // A result of zero or less from Update is reported as a failure instead of
                    // returning the uuid.
                    throw new MyUserException("Failed to update rule definition");
                }

                // The uuid comes from the row found before the update; the update lambda never
                // assigns it.
                return db_rule.uuid;
            }
            else
            {
                // Insert path: the entity is built from the same fields the update copies, and the
                // parameter rows are attached as children of rc before Add.
                OmegaRuleUnixTable rc = new OmegaRuleUnixTable
                {
                    name = rule.name,
                    category = rule.category,
                    timeout = rule.timeout,
                    retry = rule.retry,
                    fina = rule.fina,
                    sla_instance = rule.sla_instance,
                    script = rule.script,
                    title = rule.title,
                    hide_script = rule.hide_script                
                };

                rc.AssignOmegaRuleBaseTable(rule);

                if (rule.parameters == null)
                    rc.omegaruleunixparams = null;
                else
                {
                    rc.omegaruleunixparams = new List<OmegaRuleUnixParamTable>();
                    foreach (var p in rule.parameters)
                    {
                        OmegaRuleUnixParamTable prc = new OmegaRuleUnixParamTable();
                        prc.name = p.name;
                        prc.value = p.value;
                        prc.type = p.type;
                        rc.omegaruleunixparams.Add(prc);
                    }
                }

                // Add's count is checked the same way as Update's; the uuid is read from rc after
                // Add returns.
                if (PelvatraOmega_COPIA.Add<OmegaRuleUnixTable>(context, rc, this.GetDbAuditUser(auditUser)) <= 0)
                    throw new MyUserException("Failed to insert new rule definition");

                return rc.uuid;
            }

            }
        }

        #endregion

        #region Save Wrappers

        /// <summary>
        /// The runtime type is tested in a fixed order and the first match wins. A null rule
        /// matches no test and reaches the Not implemented exception, as does any rule that is none
        /// of the listed types and derives from none of them.
        /// </summary>
        public Guid Save(OmegaRuleBase rule, Boolean insert, OmegaDbAuditUser auditUser)
        {
            if (rule is OmegaBaselineRuleSLA)
                return this.SaveSLARule(rule as OmegaBaselineRuleSLA, insert, auditUser);
            if (rule is OmegaBaselineRuleAS400Status)
                return this.SaveAS400StatusRule(rule as OmegaBaselineRuleAS400Status, insert, auditUser);
            if (rule is OmegaBaselineRuleAS400Perf)
                return this.SaveAS400PerfRule(rule as OmegaBaselineRuleAS400Perf, insert, auditUser);
            if (rule is OmegaBaselineRuleAS400Text)
                return this.SaveAS400TextRule(rule as OmegaBaselineRuleAS400Text, insert, auditUser);
            if (rule is OmegaBaselineRuleAS400MsgQ)
                return this.SaveAS400MsgQRule(rule as OmegaBaselineRuleAS400MsgQ, insert, auditUser);
            if (rule is OmegaBaselineRuleWUS)
                return this.SaveWUSRule(rule as OmegaBaselineRuleWUS, insert, auditUser);
            if (rule is OmegaBaselineRulePrinter)
                return this.SavePrinterRule(rule as OmegaBaselineRulePrinter, insert, auditUser);
            if (rule is OmegaBaselineRuleReg)
                return this.SaveRegRule(rule as OmegaBaselineRuleReg, insert, auditUser);
            if (rule is OmegaBaselineRuleConnect)
                return this.SaveConnectRule(rule as OmegaBaselineRuleConnect, insert, auditUser);
            if (rule is OmegaBaselineRuleFile)
                return this.SaveFileRule(rule as OmegaBaselineRuleFile, insert, auditUser);
            if (rule is OmegaBaselineRuleCommand)
                return this.SaveCommandRule(rule as OmegaBaselineRuleCommand, insert, auditUser);
            if (rule is OmegaBaselineRuleSSLCert)
                return this.SaveSSLCertRule(rule as OmegaBaselineRuleSSLCert, insert, auditUser);
            if (rule is OmegaBaselineRuleDown)
                return this.SaveDownRule(rule as OmegaBaselineRuleDown, insert, auditUser);
            if (rule is OmegaBaselineRuleService)
                return this.SaveServiceRule(rule as OmegaBaselineRuleService, insert, auditUser);
            if (rule is OmegaBaselineRuleProc)
                return this.SaveProcRule(rule as OmegaBaselineRuleProc, insert, auditUser);
            if (rule is OmegaBaselineRulePerf)
                return this.SavePerfRule(rule as OmegaBaselineRulePerf, insert, auditUser);
            if (rule is OmegaBaselineRulePS)
                return this.SavePSRule(rule as OmegaBaselineRulePS, insert, auditUser);
            if (rule is OmegaBaselineRuleWMI)
                return this.SaveWMIRule(rule as OmegaBaselineRuleWMI, insert, auditUser);
            if (rule is OmegaBaselineRuleUnix)
                return this.SaveUnixRule(rule as OmegaBaselineRuleUnix, insert, auditUser);

            throw new MyUserException("Not implemented");
        }

        #endregion

        /// <summary>
        /// Moves one rule to another folder group and returns its uuid; throws when no rule has the
        /// given name.
        /// </summary>
        public Guid MoveGroup(string name, string group, OmegaDbAuditUser auditUser)
        {
            using (TorsaTorContext context = PelvatraOmega_COPIA.GetDbContext(this.GetDbAuditUser(auditUser)))
            {
                OmegaBaselineRuleTable rule = context.GetRuleByName(name);
                if (rule == null)
                    throw new MyUserException("Could not find Rule definition ({0})", name);

                // A group that counts as an empty folder path is stored as null, and a null group
                // also ends up null through the else branch, so both forms mean no folder.
                if (group != null && group.IsEmptyFolderPath())
                {
                    rule.folderPath = null;
                }
                else
                {
                    rule.folderPath = group;
                }

                // The record header is refreshed with the audit user, and the checksum is
                // recomputed after folderPath is set, before SaveChanges writes the tracked
                // entity.
                rule.record_header.Initialize(false, this.GetDbAuditUser(auditUser), false);
                rule.record_header.md5_checksum = rule.calculateCheckSum();

                context.SaveChanges();

                return rule.uuid;
            }

        }

        /// <summary>
        /// Renames a folder group with one SQL UPDATE, limited to rules whose name starts with
        /// prefix; the command runs directly against the database, so no SaveChanges call follows
        /// it.
        /// </summary>
        public void RenameGroup(string old_group, string new_group, string prefix, OmegaDbAuditUser auditUser)
        {

            using (TorsaTorContext context = PelvatraOmega_COPIA.GetDbContext(this.GetDbAuditUser(auditUser)))
            {
                string command = "";

                // We just blanket update the db with a direct sql command
                if (old_group == null || old_group.IsEmptyFolderPath())    // Empty to value
                {
                    // Moves rules that have no folder, an empty folder or the '_Default' folder
                    // into new_group; @p1 and @p2 are still passed below but are not referenced by
                    // this command.
                    command = string.Format("UPDATE {0} SET FOLDER_PATH=@p0 WHERE (FOLDER_PATH IS NULL OR FOLDER_PATH = '' OR FOLDER_PATH = '_Default') AND NAME LIKE @p3",
                        OmegaBaselineRuleTable.TableName);
                }
                else
                {
                    if (string.IsNullOrEmpty(new_group))
                    {
                        // Clearing case: the old group and every subfolder under it, matched by
                        // @p2 as old_group followed by a backslash and any text, lose their
                        // folder.
                        command = string.Format("UPDATE {0} SET FOLDER_PATH = null WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) AND NAME LIKE @p3",
                            OmegaBaselineRuleTable.TableName);
                    }
                    else
                    {
                        // STUFF replaces the first LEN(@p1) characters, the old group prefix, with
                        // the new group. For example, with old_group 'Ops\Web' (7 characters) and
                        // new_group 'Infra', 'Ops\Web' becomes 'Infra' and 'Ops\Web\Api' becomes
                        // 'Infra\Api'.
                        command = string.Format("UPDATE {0} SET FOLDER_PATH = STUFF(FOLDER_PATH, 1, LEN(@p1), @p0) WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) AND NAME LIKE @p3",
                            OmegaBaselineRuleTable.TableName);
                    }
                }

                // Arguments bind by position to @p0 through @p3: new_group, old_group, old_group
                // plus a backslash and percent sign for subfolders, and prefix plus a percent
                // sign. A null prefix yields just '%', which matches every non-null name.
                context.Database.ExecuteSqlCommand(command, new_group, old_group, old_group + "\\%", prefix + "%");
                return;
            }
        }
    }
}
