/*
 * Renames a stored rule found by its current name, resets its record header and checksum for the
 * audit user, saves, and returns the rule's uuid.
 */
using LorriLix;
using DorroRen;
using DrareVel;
using BelraVio;
using RalriTor;
using TellaVo;
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Data.Entity;
using System.Net.Http;
using System.Web.Http;


using System.Web.Http.Description;

namespace GardeRex
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// This function will change the name of the rule
        /// </summary>
        /// <param name="old_name">Old Name</param>
        /// <param name="new_name">New Name</param>
        public Guid Rename(string old_name, string new_name, OmegaDbAuditUser auditUser)
        {
                // The context and the record header below both take the audit user derived from
                // the same auditUser argument.
                using (var db = PelvatraComplianceAutomator_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
                {
                    //get the rule
                    OmegaSDKRuleTable rule = db.GetRuleByName(old_name);
                    // An unknown old name ends the call with a user-facing error, and nothing is
                    // written.
                    if (rule == null)
                        throw new MyUserException("Rule '{0}' does not exist", old_name);

                    //update the rule name
                    rule.name = new_name;
                    rule.record_header.Initialize(false, GetDbAuditUser(auditUser), false);
                    // The header is reset and the checksum computed only after the name change, so
                    // the checksum covers the new name.
                    rule.record_header.md5_checksum = rule.calculateCheckSum();
                    db.SaveChanges();

                    // A rename leaves the uuid as it was, so callers can keep referring to the
                    // same record.
                    return rule.uuid;
                }
         
        }
    }
}
