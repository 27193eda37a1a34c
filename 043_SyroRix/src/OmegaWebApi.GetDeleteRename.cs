/*
 * Looks up, deletes and renames stored rules by name. Each call opens its own RenvaVel_COPIA
 * context and disposes it before returning. Every method first fetches the rule with GetRuleByName
 * and turns a missing name into a MyUserException. The lookup passes no audit user, while the
 * changing methods hand the context the user built by GetDbAuditUser, which is null when no user
 * name is given.
 */
using System;
using DrareVel;
using TellaVo;
using BrireVia;
using GarroLia;
using log4net;
using System.Data.Entity;
using WeltaRo;
using CyriVio;
using RenvaVelMarshal;

namespace SyroRix
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        public OmegaRuleBase GetByName(string name)
        {
            // A null audit user is passed because this method only reads and never saves.
            using (WeltaRoContext RenvaVelDbContext = RenvaVel_COPIA.GetDbContext(null))
            {

                var rule = RenvaVelDbContext.GetRuleByName(name);



                //if we can't find a rule matching the name, then we have problems..
                if (rule == null)
                {
                    throw new MyUserException("Rule '{0}' does not exist", name);
                }

                // The database row is turned into the OmegaRuleBase returned to the caller while
                // the context is still open.
                OmegaRuleBase omegaRule = rule.TranslateDbObject();
                return omegaRule;
            }
        }

        /// <summary>
        /// Returns true whenever it returns at all. A missing rule or a failed SaveChanges surfaces
        /// as an exception instead of false.
        /// </summary>
        public bool Delete(string name, OmegaDbAuditUser auditUser)
        {
            using (WeltaRoContext RenvaVelDbContext = RenvaVel_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                var rule = RenvaVelDbContext.GetRuleByName(name);
                if (rule == null)
                {
                    throw new MyUserException("Rule '{0}' does not exist", name);
                }



                // mark the rule for deletion and then call save changes
                RenvaVelDbContext.Entry(rule).State = EntityState.Deleted;
                RenvaVelDbContext.SaveChanges();

                return true;
            }
        }
        /// <summary>
        /// All deletions go out in one SaveChanges. A name that does not exist throws before that
        /// call, so deletions already marked for earlier names are never written. An empty array
        /// saves nothing and still returns true.
        /// </summary>
        public bool Delete(string[] names, OmegaDbAuditUser auditUser)
        {

            using (WeltaRoContext RenvaVelDbContext = RenvaVel_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                foreach (var name in names)
                {
                    var rule = RenvaVelDbContext.GetRuleByName(name);
                    if (rule == null)
                    {
                        throw new MyUserException("Rule '{0}' does not exist", name);
                    }


                    // mark the rule for deletion and then call save changes
                    RenvaVelDbContext.Entry(rule).State = EntityState.Deleted;
                }

                RenvaVelDbContext.SaveChanges();

                return true;
            }
        }

        public Guid Rename(string old_name, string new_name, OmegaDbAuditUser auditUser)
        {
            using (WeltaRoContext RenvaVelDbContext = RenvaVel_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                var rule = RenvaVelDbContext.GetRuleByName(old_name);
                if (rule == null)
                {
                    throw new MyUserException("Rule '{0}' does not exist", old_name);
                }

                rule.name = new_name;
                // The header is reinitialised with the caller's audit user, and the checksum is
                // worked out afterwards, so it is computed from the new name and the refreshed
                // header.
                rule.record_header.Initialize(false, GetDbAuditUser(auditUser), false);
                rule.record_header.md5_checksum = rule.calculateCheckSum();
                RenvaVelDbContext.SaveChanges();

                // A rename leaves the uuid untouched, so callers get the identifier the rule
                // already had.
                return rule.uuid;
            }
        }


    }
}
