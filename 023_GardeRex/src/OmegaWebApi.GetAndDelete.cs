/*
 * Lists, fetches and deletes rules through the database access helper. GetList turns a type name
 * into either a walk over all rules or a query for one rule subtype. It projects each row into a
 * flat OmegaDbObject carrying the record header fields and a type label, and returns the result
 * sorted by name. GetByName and both Delete overloads look rules up by name in a short-lived
 * context and throw a user-facing exception when a name is unknown. The deletes open the context
 * with an audit user and commit with a single SaveChanges call.
 */
using DrareVel;
using BrireVia;
using LorriLix;
using GarteTra;
using GarteTra.Models;
using DorroRen;
using BelraVio;
using RalriTor;
using TellaVo;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace GardeRex
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Returns summary rows, not full rules. The switch maps the requested type to the subtype
        /// queried, and the label written into type echoes the matching case in upper case.
        /// </summary>
        public List<OmegaDbObject> GetList(string type)
        {
            // Filled only by the * case; every typed case returns its own list directly.
            List<OmegaDbObject> list = new List<OmegaDbObject>();

            // Null or empty means every rule, handled by the * case below.
            if (string.IsNullOrEmpty(type))
                type = "*";

            // Upper-casing makes the match case-insensitive: syslog, Syslog and SYSLOG all reach
            // the SYSLOG case. The variable type itself keeps the text as passed, for the error
            // message.
            switch (type.ToUpper())
            {

                case "*":
                    {
                        // Walks the base rule type, so rows of every subtype are included, and the
                        // label for each row comes from GetRuleTypeString rather than a fixed
                        // string.
                        foreach (var x in PelvatraComplianceAutomator_COPIA.Query<RalriTor.OmegaSDKRuleTable>())
                        {
                            // record_header is dereferenced for each row, so a row without one
                            // throws a NullReferenceException here.
                            OmegaDbObject dbOmega = new OmegaDbObject()
                            {
                                uuid = x.uuid,
                                create_time_utc = x.record_header.create_time_utc,
                                create_domain = x.record_header.create_domain,
                                create_user = x.record_header.create_user,
                                modify_time_utc = x.record_header.modify_time_utc,
                                bundled = x.bundled,
                                name = x.name,
                                description = x.description,
                                folderPath = x.folderPath,
                                type = GetRuleTypeString(x)
                            };

                            list.Add(dbOmega);
                        }
                        // Sorting happens in memory, after the loop has collected every row.
                        return list.OrderBy(m => m.name).ToList();
                    }
                // The PS label is stored as written, so a caller asking for ps gets rows labelled
                // PS.
                case "PS":
                    {
                        // Same projection as the * case, except that the label is the fixed string
                        // matching this case. The list is built by Select, OrderBy by name and
                        // ToList on the query result.
                        return PelvatraComplianceAutomator_COPIA.Query<OmegaSDKRulePSTable, RalriTor.OmegaSDKRuleTable>().Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "PS"
                        }).OrderBy(m => m.name).ToList();
                    }

                // Each remaining case differs from PS only in the subtype passed to Query and in
                // the label written to type.
                case "WINDOWSCOMPLIANCE":
                    {
                        return PelvatraComplianceAutomator_COPIA.Query<OmegaSDKRuleWindowsComplianceTable, RalriTor.OmegaSDKRuleTable>().Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "WINDOWSCOMPLIANCE"
                        }).OrderBy(m => m.name).ToList();
                    }
                case "WINDOWSEVENTLOG":
                    {
                        return PelvatraComplianceAutomator_COPIA.Query<OmegaSDKRuleWindowsEventLogTable, RalriTor.OmegaSDKRuleTable>().Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "WINDOWSEVENTLOG"
                        }).OrderBy(m => m.name).ToList();
                    }
                case "WINDOWSFILELOG":
                    {
                        return PelvatraComplianceAutomator_COPIA.Query<OmegaSDKRuleWindowsFileLogTable, RalriTor.OmegaSDKRuleTable>().Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "WINDOWSFILELOG"
                        }).OrderBy(m => m.name).ToList();
                    }
                // The label here is LINUXUNIXFILELOG, all upper case, even though the entity name
                // mixes cases.
                case "LINUXUNIXFILELOG":
                    {
                        return PelvatraComplianceAutomator_COPIA.Query<OmegaSDKRuleLINUXUnixFileLogTable, RalriTor.OmegaSDKRuleTable>().Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "LINUXUNIXFILELOG"
                        }).OrderBy(m => m.name).ToList();
                    }
                case "SYSLOG":
                    {
                        return PelvatraComplianceAutomator_COPIA.Query<OmegaSDKRuleSYSLOGTable, RalriTor.OmegaSDKRuleTable>().Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "SYSLOG"
                        }).OrderBy(m => m.name).ToList();
                    }
                case "SQLSERVERLOG":
                    {
                        return PelvatraComplianceAutomator_COPIA.Query<OmegaSDKRuleSQLServerLogTable, RalriTor.OmegaSDKRuleTable>().Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "SQLSERVERLOG"
                        }).OrderBy(m => m.name).ToList();
                    }
                // Digits are not affected by upper-casing, so a request for microsoft365auditlog
                // in any casing matches this case.
                case "MICROSOFT365AUDITLOG":
                    {
                        return PelvatraComplianceAutomator_COPIA.Query<OmegaSDKRuleMicrosoft365AuditLogTable, RalriTor.OmegaSDKRuleTable>().Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "MICROSOFT365AUDITLOG"
                        }).OrderBy(m => m.name).ToList();
                    }
                case "WINDOWSNETWORKSHARE":
                    {
                        return PelvatraComplianceAutomator_COPIA.Query<OmegaSDKRuleWindowsNetworkShareTable, RalriTor.OmegaSDKRuleTable>().Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "WINDOWSNETWORKSHARE"
                        }).OrderBy(m => m.name).ToList();
                    }

                // VMWARELOG and VMWAREEVENT are separate cases with separate subtypes, so a
                // request for VMWARE alone falls to default.
                case "VMWARELOG":
                    {
                        return PelvatraComplianceAutomator_COPIA.Query<OmegaSDKRuleVMwareLogTable, RalriTor.OmegaSDKRuleTable>().Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "VMWARELOG"
                        }).OrderBy(m => m.name).ToList();
                    }

                case "VMWAREEVENT":
                    {
                        return PelvatraComplianceAutomator_COPIA.Query<OmegaSDKRuleVMwareEventTable, RalriTor.OmegaSDKRuleTable>().Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "VMWAREEVENT"
                        }).OrderBy(m => m.name).ToList();
                    }
                default:
                    {
                        // Any other name, including a typo such as WINDOWSLOG, ends here. The
                        // message shows the text as passed, before upper-casing.
                        throw new MyUserException("Rule type '{0} is not supported", type);
                    }
            }
        }

        /// <summary>
        /// Returns the full rule object built by TranslateDbObject, not a summary row.
        /// </summary>
        public OmegaRuleBase GetByName(String name)
        {
            using (var dbContext = PelvatraComplianceAutomator_COPIA.GetDbContext())
            {
                var ruleTable = dbContext.GetRuleByName(name);
                // An unknown name is reported as a user error rather than returned as null.
                if (ruleTable == null)
                    throw new MyUserException("Rule '{0}' does not exist", name);

                // Translation runs inside the using block, so it still has an open context to read
                // from.
                return ruleTable.TranslateDbObject();
            }
        }

        /// <summary>
        /// Returns true on success. Every failure, including an unknown name, is thrown, so false
        /// is never returned.
        /// </summary>
        public bool Delete(String name, OmegaDbAuditUser auditUser)
        {
            // The caller's audit user is passed through GetDbAuditUser into the context before any
            // change is made.
            using (var dbContext = PelvatraComplianceAutomator_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                var ruleTable = dbContext.GetRuleByName(name);
                if (ruleTable == null)
                    throw new MyUserException("Rule '{0}' does not exist", name);

                // Marking the entry Deleted removes nothing yet; the row is removed only when
                // SaveChanges runs.
                dbContext.Entry(ruleTable).State = System.Data.Entity.EntityState.Deleted;

                // SaveChanges sends the delete. If it throws, the exception reaches the caller and
                // the method does not return.
                dbContext.SaveChanges();

                return true;
            }
        }

        /// <summary>
        /// Deletes several rules as one batch: every name is looked up and marked first, then one
        /// SaveChanges commits them.
        /// </summary>
        public bool Delete(String[] names, OmegaDbAuditUser auditUser)
        {
            using (var dbContext = PelvatraComplianceAutomator_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // A null array throws when foreach starts. An empty array reaches SaveChanges with
                // nothing marked and still returns true.
                foreach (var name in names)
                {
                    var ruleTable = dbContext.GetRuleByName(name);
                    // Throwing here leaves the loop before SaveChanges, so names already marked in
                    // this call are discarded with the context. For [a, b, missing], neither a nor
                    // b is deleted.
                    if (ruleTable == null)
                        throw new MyUserException("Rule '{0}' does not exist", name);

                    dbContext.Entry(ruleTable).State = System.Data.Entity.EntityState.Deleted;
                }
                // All deletions marked in the loop are sent in this one call.
                dbContext.SaveChanges();

                return true;
            }
        }
    }
}
