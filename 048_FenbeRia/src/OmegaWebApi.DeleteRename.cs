/*
 * Reads, deletes and renames stored rules by name. Each method opens its own rule context, looks
 * the rule up by name and throws a user error when it is absent. The methods that change data pass
 * the caller's audit user into the context, while the plain lookup opens one without it.
 */
using DrareVel;
using RalriTor;
using TellaVo;
using PriveRa;
using IxsaTo;
using SelveLor;
using System;
using System.Data.Entity;

namespace FenbeRia
{
    public partial class OmegaWebApi 
        : MyMarshalByRefObject
        , OmegaWebApiInterface
    {
        public OmegaRuleBase GetByName(string name)
        {
            using (var db = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext())
            {
                var tbl = db.GetRuleByName(name);
                if (tbl == null)
                {
                    throw new MyUserException("Rule '{0}' does not exist", name);
                }
                return tbl.TranslateDbObject();
            }
        }

        public bool Delete(String name, OmegaDbAuditUser auditUser)
        {   
            using (var db = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                var tbl = db.GetRuleByName(name);
                if (tbl == null)
                {
                    throw new MyUserException("Rule '{0}' does not exist", name);
                }
                // Marking the entry Deleted only queues the removal; SaveChanges on the next line
                // sends it to the database.
                db.Entry(tbl).State = EntityState.Deleted;
                db.SaveChanges();
                return true;
                        
            }
        }

        public bool Delete(String[] names, OmegaDbAuditUser auditUser)
        {   
            using (var db = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // Every name is looked up before SaveChanges runs, so one missing name throws and
                // none of the rows in the batch are deleted.
                foreach (var name in names)
                {
                    var tbl = db.GetRuleByName(name);
                    if (tbl == null)
                    {
                        throw new MyUserException("Rule '{0}' does not exist", name);
                    }
                    db.Entry(tbl).State = EntityState.Deleted;
                }
                db.SaveChanges();
                return true;
            }
        }

        public Guid Rename(string old_name, string new_name, OmegaDbAuditUser auditUser)
        {
            using (var db = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                var tbl = db.GetRuleByName(old_name);
                if (tbl == null)
                {
                    throw new MyUserException("Rule '{0}' does not exist", old_name);
                }
                // Only the name changes; uuid stays the same, so the returned uuid is the one the
                // rule already had.
                tbl.name = new_name;
                tbl.record_header.Initialize(false, GetDbAuditUser(auditUser), false);
                // The checksum is computed after the name and record header are set, so it is
                // taken from the renamed row.
                tbl.record_header.md5_checksum = tbl.calculateCheckSum();
                db.SaveChanges();
                return tbl.uuid;
            }
                    
        }
    }
}
