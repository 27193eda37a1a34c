/*
 * Looks up, deletes and renames rule rows by name, and each call opens its own database context
 * from PelvatraOmegaforSNMP_COPIA and disposes it when done. Every method first resolves the row
 * with GetRuleByName and throws MyUserException when nothing matches, so a missing name never
 * reaches SaveChanges. The writing methods pass the converted audit user to the context, while the
 * read-only lookup passes null.
 */
using DrareVel;
using RalriTor;
using TellaVo;
using SynoRa;
using GarraTo;
using PelriMex;
using PeltaZo;
using log4net;
using System;
using BrireVia;
using System.Data.Entity;
using GarroLia;

namespace VelroVex
{
    [Serializable()]
    public partial class OmegaWebApi : MyMarshalByRefObject, TellaVo.OmegaWebApiInterface
    {
        public OmegaRuleBase GetByName(string name)
        {
            using (SynoRaContext ctx = PelvatraOmegaforSNMP_COPIA.GetDbContext((DbAuditUser)null))
            {
                OmegaSDKRuleTable rule = ctx.GetRuleByName(name);

                if (rule == null)
                {
                    throw new MyUserException("Rule '{0}' does not exist", name);
                }

                // The entity is translated to the API type while the context is still open.
                return rule.TranslateDbObject();
            }
        }

        public bool Delete(string name, OmegaDbAuditUser auditUser)
        {
            using (SynoRaContext ctx = PelvatraOmegaforSNMP_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable rule = ctx.GetRuleByName(name);
                if (rule == null)
                {
                    throw new MyUserException("Rule '{0}' does not exist", name);
                }
                // Marking the entry Deleted and then calling SaveChanges removes the row, so the
                // method either returns true or throws.
                ctx.Entry(rule).State = EntityState.Deleted;
                ctx.SaveChanges();
                return true;
            }
        }

        public bool Delete(string[] names, OmegaDbAuditUser auditUser)
        {
            using (SynoRaContext ctx = PelvatraOmegaforSNMP_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // Deletions are only marked inside the loop and written by one SaveChanges after
                // it, so a missing name throws before anything is saved and none of the earlier
                // names are deleted. An empty array saves nothing and still returns true.
                foreach (string name in names)
                {
                    OmegaSDKRuleTable rule = ctx.GetRuleByName(name);
                    if (rule == null)
                    {
                        throw new MyUserException("Rule '{0}' does not exist", name);
                    }
                    ctx.Entry(rule).State = EntityState.Deleted;
                }
                ctx.SaveChanges();
                return true;
            }
        }

        public Guid Rename(string old_name, string new_name, OmegaDbAuditUser auditUser)
        {
            using (SynoRaContext ctx = PelvatraOmegaforSNMP_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable rule = ctx.GetRuleByName(old_name);
                if (rule == null)
                {
                    throw new MyUserException("Rule '{0}' does not exist", old_name);
                }
                rule.name = new_name;
                // The checksum is computed last, after both the name and the record header have
                // changed.
                rule.record_header.Initialize(false, GetDbAuditUser(auditUser), false);
                rule.record_header.md5_checksum = rule.calculateCheckSum();

                ctx.SaveChanges();
                return rule.uuid;
            }
        }

    }
}
