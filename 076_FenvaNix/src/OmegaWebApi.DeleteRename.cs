/*
 * Looks up, deletes and renames rules by name, each call opening its own database context from
 * PelvatraOmegaWebDefender_COPIA and disposing it when the call ends. A name with no matching rule
 * raises MyUserException carrying that name before anything is written. Changes go to the database
 * through one SaveChanges per call, made under the audit user derived from the caller's
 * OmegaDbAuditUser.
 */
using System;
using System.Data;
using System.Data.Entity;
using log4net;

using TellaVo;

using DrareVel;
using GarroLia;
using RalriTor;

using SyvaVia;
using ObmeTo;
using RaldaDor;


namespace FenvaNix
{
  public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
  {
    /// <summary>
    /// Read-only lookup: the context is opened with a null audit user because nothing is saved, and
    /// the row is converted with TranslateDbObject while the context is still open.
    /// </summary>
    public OmegaRuleBase GetByName(string name)
    {
      using (ObmeToContext dc = PelvatraOmegaWebDefender_COPIA.GetDbContext((DbAuditUser)null))
      {
        OmegaSDKRuleTable rule = dc.GetRuleByName(name);

        if (rule == null)
        {
          throw new MyUserException("Rule '{0}' does not exist", name);
        }

        return rule.TranslateDbObject();
      }
    }

    public bool Delete(string name, OmegaDbAuditUser auditUser)
    {
      using (ObmeToContext dc = PelvatraOmegaWebDefender_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
      {
        OmegaSDKRuleTable rule = dc.GetRuleByName(name);
        if (rule == null)
        {
          throw new MyUserException("Rule '{0}' does not exist", name);
        }
        // Setting the entry state only marks the rule; the row is removed when SaveChanges runs on
        // the next line.
        dc.Entry(rule).State = EntityState.Deleted;
        dc.SaveChanges();
        return true;
      }
    }

    /// <summary>
    /// Each rule is only marked deleted inside the loop, and the single SaveChanges after it writes
    /// all deletions together, so a missing name throws before any of them is saved. An empty array
    /// saves nothing and still returns true.
    /// </summary>
    public bool Delete(string[] names, OmegaDbAuditUser auditUser)
    {
      using (ObmeToContext dc = PelvatraOmegaWebDefender_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
      {
        foreach (string name in names)
        {
          OmegaSDKRuleTable rule = dc.GetRuleByName(name);
          if (rule == null)
          {
            throw new MyUserException("Rule '{0}' does not exist", name);
          }
          dc.Entry(rule).State = EntityState.Deleted;
        }
        dc.SaveChanges();
        return true;
      }
    }

    public Guid Rename(string old_name, string new_name, OmegaDbAuditUser auditUser)
    {
      using (ObmeToContext dc = PelvatraOmegaWebDefender_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
      {
        OmegaSDKRuleTable rule = dc.GetRuleByName(old_name);
        if (rule == null)
        {
          throw new MyUserException("Rule '{0}' does not exist", old_name);
        }

        rule.name = new_name;
        // The header is re-initialised with the audit user and the checksum is recalculated only
        // after the name change, so whatever the checksum reads already holds the new name.
        rule.record_header.Initialize(false, GetDbAuditUser(auditUser), false);
        rule.record_header.md5_checksum = rule.calculateCheckSum();


        dc.SaveChanges();

        // The rule keeps its uuid; only its name and header change.
        return rule.uuid;
      }
    }
  }
}
