/*
 * Five save routines, one each for SQL deadlock, database backup, database integrity check, SQL
 * processor usage and SQL IO usage rules, store a rule definition under its name and return the
 * stored record's uuid. Each routine opens one data context for the audited user and looks up any
 * rule with that name. It rejects a duplicate in insert mode or a rule of a different kind. It
 * then either updates the matched record through a field-setting lambda or builds and adds a new
 * typed record. With insert false and no match, a routine inserts rather than failing. Every
 * failure surfaces as a MyUserException.
 */
using System;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;

using log4net;

using DrareVel;
using RalriTor;
using BrireVia;
using TellaVo;
using QuaveDex;
using PelsaLio;
using PelvatraOmegaforSQLServer_DATA;
using PelvatraOmegaforSQLServer_DATA.Models;
using TaltaDex;

namespace MelteBex
{
   public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
   {
      /// <summary>
      /// Beyond the base fields, deadlock rules store only the two break flags, the timeout, the
      /// database and instance names, the database option and the instance exclusions.
      /// </summary>
      private Guid SaveSQLDeadlockRule(OmegaSDKRuleSQLDeadlock rule, bool insert, OmegaDbAuditUser auditUser)
      {
         using (PelvatraOmegaforSQLServer_DataContext ctx = PelvatraOmegaforSQLServer_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
         {
            // A null result from the lookup means no rule of any kind uses this name, which
            // selects the insert branch.
            OmegaSDKRuleTable drx = null;

            try
            {
               drx = ctx.GetRuleByName(rule.name);
            }
            catch
            {
               throw;
            }

            // Insert mode rejects any existing name, whatever kind of rule was found.
            if (insert && drx != null)
               throw new MyUserException("Duplicated rule name '{0}'", rule.name);
            
            if (drx != null)
            {
               // The name lookup spans all rule kinds, so a match of another kind stops the save
               // instead of being overwritten.
               if (drx is OmegaSDKRuleSQLDeadlockTable == false)
                  throw new MyUserException("Rule type does not match existing record");            

               // The lambda runs for each record picked by the name filter and copies the
               // request's fields onto it. Its field list must match the insert branch below, or
               // updated and newly created rules would store different settings.
               if (ctx.Update<OmegaSDKRuleSQLDeadlockTable, OmegaSDKRuleTable>(
                  (PelvatraOmegaforSQLServer_DataContext ctx_chk, OmegaSDKRuleSQLDeadlockTable rc_chk) =>
                  {
                     rc_chk.AssignOmegaRuleBaseTable(rule);
                     rc_chk.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
                     rc_chk.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                     rc_chk.SQLTimeout = rule.SQLTimeout;
                     rc_chk.SQLDatabaseName = rule.SQLDatabaseName;
                     rc_chk.SQLServerInstanceName = rule.SQLServerInstanceName;
                     rc_chk.DatabaseOption = rule.DatabaseOption;
                     rc_chk.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
                  },
                  m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                  throw new MyUserException("Failed to update rule definition");

               // Returns the uuid read by the lookup. The update's result serves only as a success
               // check.
               return drx.uuid;
            }
            else
            {
               // This path is reached both in insert mode and when a non-insert save finds no rule
               // with this name.
               OmegaSDKRuleSQLDeadlockTable drc = new OmegaSDKRuleSQLDeadlockTable() { name = rule.name };

               drc.AssignOmegaRuleBaseTable(rule);
               drc.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
               drc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
               drc.SQLTimeout = rule.SQLTimeout;
               drc.SQLDatabaseName = rule.SQLDatabaseName;
               drc.SQLServerInstanceName = rule.SQLServerInstanceName;
               drc.DatabaseOption = rule.DatabaseOption;
               drc.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;

               // A result of zero or less is treated as failure. The uuid is read from the new
               // record only after Add succeeds.
               if (ctx.Add<OmegaSDKRuleSQLDeadlockTable>(drc, GetDbAuditUser(auditUser)) <= 0)
                  throw new MyUserException("Failed to insert new rule definition");

               return drc.uuid;
            }
         }
      }

      /// <summary>
      /// Backup rules add BackupDays, BackupHours, BackupMinutes and ExcludeSpecifiedDb to the
      /// common fields, and unlike the deadlock routine they store no DatabaseOption.
      /// </summary>
      private Guid SaveDatabaseBackupRule(OmegaSDKRuleDatabaseBackup rule, bool insert, OmegaDbAuditUser auditUser)
      {
         using (PelvatraOmegaforSQLServer_DataContext ctx = PelvatraOmegaforSQLServer_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
         {
            OmegaSDKRuleTable drx = null;

            try
            {
               drx = ctx.GetRuleByName(rule.name);
            }
            catch
            {
               throw;
            }

            // As in every routine here, a name already in use blocks an insert-mode save.
            if (insert && drx != null)
               throw new MyUserException("Duplicated rule name '{0}'", rule.name);

            if (drx != null)
            {
               // A same-named rule of another kind is refused, because its stored record is not a
               // backup record.
               if (drx is OmegaSDKRuleDatabaseBackupTable == false)
                  throw new MyUserException("Rule type does not match existing record");

               if (ctx.Update<OmegaSDKRuleDatabaseBackupTable, OmegaSDKRuleTable>(
                  (PelvatraOmegaforSQLServer_DataContext ctx_chk, OmegaSDKRuleDatabaseBackupTable rc_chk) =>
                  {
                     rc_chk.AssignOmegaRuleBaseTable(rule);
                     rc_chk.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
                     rc_chk.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                     rc_chk.SQLTimeout = rule.SQLTimeout;
                     rc_chk.SQLDatabaseName = rule.SQLDatabaseName;
                     rc_chk.SQLServerInstanceName = rule.SQLServerInstanceName;
                     // The three interval parts are copied as separate fields, and nothing here
                     // combines or range-checks them. For example, a request with BackupMinutes 90
                     // is stored as 90, not as 1 hour and 30 minutes.
                     rc_chk.BackupDays = rule.BackupDays;
                     rc_chk.BackupHours = rule.BackupHours;
                     rc_chk.BackupMinutes = rule.BackupMinutes;
                     rc_chk.ExcludeSpecifiedDb = rule.ExcludeSpecifiedDb;
                     rc_chk.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
                  },
                  m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                  throw new MyUserException("Failed to update rule definition");

               // The returned uuid belongs to the record found by name before the update ran.
               return drx.uuid;
            }
            else
            {
               // The insert copies the same fields as the update lambda, with the name set once in
               // the initializer.
               OmegaSDKRuleDatabaseBackupTable drc = new OmegaSDKRuleDatabaseBackupTable() { name = rule.name };

               drc.AssignOmegaRuleBaseTable(rule);
               drc.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
               drc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
               drc.SQLTimeout = rule.SQLTimeout;
               drc.SQLDatabaseName = rule.SQLDatabaseName;
               drc.SQLServerInstanceName = rule.SQLServerInstanceName;
               drc.BackupDays = rule.BackupDays;
               drc.BackupHours = rule.BackupHours;
               drc.BackupMinutes = rule.BackupMinutes;
               drc.ExcludeSpecifiedDb = rule.ExcludeSpecifiedDb;
               drc.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;

               // Add returning zero or less aborts the save, so no uuid is returned for an unsaved
               // record.
               if (ctx.Add<OmegaSDKRuleDatabaseBackupTable>(drc, GetDbAuditUser(auditUser)) <= 0)
                  throw new MyUserException("Failed to insert new rule definition");

               return drc.uuid;
            }
         }
      }

      /// <summary>
      /// Integrity-check rules mirror the backup routine, with CheckDays, CheckHours and
      /// CheckMinutes in place of the backup interval fields.
      /// </summary>
      private Guid SaveDatabaseIntegrityCheckRule(OmegaSDKRuleDatabaseIntegrityCheck rule, bool insert, OmegaDbAuditUser auditUser)
      {
         using (PelvatraOmegaforSQLServer_DataContext ctx = PelvatraOmegaforSQLServer_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
         {
            OmegaSDKRuleTable drx = null;

            try
            {
               drx = ctx.GetRuleByName(rule.name);
            }
            catch
            {
               throw;
            }

            // Insert mode rejects an existing name before any type check takes place.
            if (insert && drx != null)
               throw new MyUserException("Duplicated rule name '{0}'", rule.name);

            if (drx != null)
            {
               // The type test runs only after a match is found, so a mismatch can only occur on a
               // non-insert save.
               if (drx is OmegaSDKRuleDatabaseIntegrityCheckTable == false)
                  throw new MyUserException("Rule type does not match existing record");

               if (ctx.Update<OmegaSDKRuleDatabaseIntegrityCheckTable, OmegaSDKRuleTable>(
                  (PelvatraOmegaforSQLServer_DataContext ctx_chk, OmegaSDKRuleDatabaseIntegrityCheckTable rc_chk) =>
                  {
                     rc_chk.AssignOmegaRuleBaseTable(rule);
                     rc_chk.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
                     rc_chk.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                     rc_chk.SQLTimeout = rule.SQLTimeout;
                     rc_chk.SQLDatabaseName = rule.SQLDatabaseName;
                     rc_chk.SQLServerInstanceName = rule.SQLServerInstanceName;
                     // The check interval parts are stored as given, each in its own field, just
                     // as the backup parts are.
                     rc_chk.CheckDays = rule.CheckDays;
                     rc_chk.CheckHours = rule.CheckHours;
                     rc_chk.CheckMinutes = rule.CheckMinutes;
                     rc_chk.ExcludeSpecifiedDb = rule.ExcludeSpecifiedDb;
                     rc_chk.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
                  },
                  m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                  throw new MyUserException("Failed to update rule definition");

               // Success returns the uuid from the earlier lookup.
               return drx.uuid;
            }
            else
            {
               // Reached when no rule of any kind has this name. The new record takes the
               // request's name and the same field set as the update.
               OmegaSDKRuleDatabaseIntegrityCheckTable drc = new OmegaSDKRuleDatabaseIntegrityCheckTable() { name = rule.name };

               drc.AssignOmegaRuleBaseTable(rule);
               drc.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
               drc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
               drc.SQLTimeout = rule.SQLTimeout;
               drc.SQLDatabaseName = rule.SQLDatabaseName;
               drc.SQLServerInstanceName = rule.SQLServerInstanceName;
               drc.CheckDays = rule.CheckDays;
               drc.CheckHours = rule.CheckHours;
               drc.CheckMinutes = rule.CheckMinutes;
               drc.ExcludeSpecifiedDb = rule.ExcludeSpecifiedDb;
               drc.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;

               // A non-positive result from Add is reported as a failed insert.
               if (ctx.Add<OmegaSDKRuleDatabaseIntegrityCheckTable>(drc, GetDbAuditUser(auditUser)) <= 0)
                  throw new MyUserException("Failed to insert new rule definition");

               return drc.uuid;
            }
         }
      }

      /// <summary>
      /// Processor-usage rules store the low, medium and critical thresholds, IncludeDBs,
      /// ExcludeDBs and SavePredictorOnly. They store no SQLDatabaseName or DatabaseOption, unlike
      /// the routines above.
      /// </summary>
      private Guid SaveSQLProcessorUsageRule(OmegaSDKRuleSQLProcessorUsage rule, bool insert, OmegaDbAuditUser auditUser)
      {
         using (PelvatraOmegaforSQLServer_DataContext ctx = PelvatraOmegaforSQLServer_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
         {
            OmegaSDKRuleTable drx = null;

            try
            {
               drx = ctx.GetRuleByName(rule.name);
            }
            catch
            {
               throw;
            }

            // A duplicate name in insert mode is rejected before any write.
            if (insert && drx != null)
               throw new MyUserException("Duplicated rule name '{0}'", rule.name);

            if (drx != null)
            {
               // A same-named rule of another kind causes a type-mismatch error rather than an
               // overwrite.
               if (drx is OmegaSDKRuleSQLProcessorUsageTable == false)
                  throw new MyUserException("Rule type does not match existing record");

               if (ctx.Update<OmegaSDKRuleSQLProcessorUsageTable, OmegaSDKRuleTable>(
                  (PelvatraOmegaforSQLServer_DataContext ctx_chk, OmegaSDKRuleSQLProcessorUsageTable rc_chk) =>
                  {
                     rc_chk.AssignOmegaRuleBaseTable(rule);
                     rc_chk.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
                     rc_chk.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                     rc_chk.SQLTimeout = rule.SQLTimeout;
                     rc_chk.SQLServerInstanceName = rule.SQLServerInstanceName;
                     // The database include and exclude settings replace the single database name
                     // used by the earlier rule kinds.
                     rc_chk.IncludeDBs = rule.IncludeDBs;
                     rc_chk.ExcludeDBs = rule.ExcludeDBs;
                     rc_chk.low = rule.low;
                     rc_chk.medium = rule.medium;
                     rc_chk.critical = rule.critical;
                     rc_chk.SavePredictorOnly = rule.SavePredictorOnly;
                     rc_chk.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
                  },
                  m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                  throw new MyUserException("Failed to update rule definition");

               // Returns the uuid read by the lookup once the update reports at least one changed
               // record.
               return drx.uuid;
            }
            else
            {
               // Builds a new processor-usage record with the same field set as the update lambda.
               OmegaSDKRuleSQLProcessorUsageTable drc = new OmegaSDKRuleSQLProcessorUsageTable() { name = rule.name };

               drc.AssignOmegaRuleBaseTable(rule);
               drc.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
               drc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
               drc.SQLTimeout = rule.SQLTimeout;
               drc.SQLServerInstanceName = rule.SQLServerInstanceName;
               drc.IncludeDBs = rule.IncludeDBs;
               drc.ExcludeDBs = rule.ExcludeDBs;
               drc.low = rule.low;
               drc.medium = rule.medium;
               drc.critical = rule.critical;
               drc.SavePredictorOnly = rule.SavePredictorOnly;
               drc.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;

               // Add must report a positive result, or the save fails with an insert error.
               if (ctx.Add<OmegaSDKRuleSQLProcessorUsageTable>(drc, GetDbAuditUser(auditUser)) <= 0)
                  throw new MyUserException("Failed to insert new rule definition");

               return drc.uuid;
            }
         }
      }

      /// <summary>
      /// IO-usage rules copy exactly the same fields as the processor-usage routine, and only the
      /// record type differs.
      /// </summary>
      private Guid SaveSQLIOUsageRule(OmegaSDKRuleSQLIOUsage rule, bool insert, OmegaDbAuditUser auditUser)
      {
         using (PelvatraOmegaforSQLServer_DataContext ctx = PelvatraOmegaforSQLServer_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
         {
            OmegaSDKRuleTable drx = null;

            try
            {
               drx = ctx.GetRuleByName(rule.name);
            }
            catch
            {
               throw;
            }

            // A name already stored under any rule kind blocks an insert-mode save.
            if (insert && drx != null)
               throw new MyUserException("Duplicated rule name '{0}'", rule.name);

            if (drx != null)
            {
               // Only an existing IO-usage record may be updated through this routine.
               if (drx is OmegaSDKRuleSQLIOUsageTable == false)
                  throw new MyUserException("Rule type does not match existing record");

               if (ctx.Update<OmegaSDKRuleSQLIOUsageTable, OmegaSDKRuleTable>(
                  (PelvatraOmegaforSQLServer_DataContext ctx_chk, OmegaSDKRuleSQLIOUsageTable rc_chk) =>
                  {
                     rc_chk.AssignOmegaRuleBaseTable(rule);
                     rc_chk.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
                     rc_chk.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                     rc_chk.SQLTimeout = rule.SQLTimeout;
                     rc_chk.SQLServerInstanceName = rule.SQLServerInstanceName;
                     rc_chk.IncludeDBs = rule.IncludeDBs;
                     rc_chk.ExcludeDBs = rule.ExcludeDBs;
                     // The three thresholds are copied as given, with no ordering check between
                     // low, medium and critical in this routine.
                     rc_chk.low = rule.low;
                     rc_chk.medium = rule.medium;
                     rc_chk.critical = rule.critical;
                     rc_chk.SavePredictorOnly = rule.SavePredictorOnly;
                     rc_chk.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
                  },
                  m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                  throw new MyUserException("Failed to update rule definition");

               // The uuid comes from the record matched by name, not from the update call.
               return drx.uuid;
            }
            else
            {
               // Insert branch, taken when the name is unused, with the same field set as the
               // update lambda.
               OmegaSDKRuleSQLIOUsageTable drc = new OmegaSDKRuleSQLIOUsageTable() { name = rule.name };

               drc.AssignOmegaRuleBaseTable(rule);
               drc.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
               drc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
               drc.SQLTimeout = rule.SQLTimeout;
               drc.SQLServerInstanceName = rule.SQLServerInstanceName;
               drc.IncludeDBs = rule.IncludeDBs;
               drc.ExcludeDBs = rule.ExcludeDBs;
               drc.low = rule.low;
               drc.medium = rule.medium;
               drc.critical = rule.critical;
               drc.SavePredictorOnly = rule.SavePredictorOnly;
               drc.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;

               // A non-positive result from Add ends the save with an insert error.
               if (ctx.Add<OmegaSDKRuleSQLIOUsageTable>(drc, GetDbAuditUser(auditUser)) <= 0)
                  throw new MyUserException("Failed to insert new rule definition");

               // The uuid is read from the new record after Add returns.
               return drc.uuid;
            }
         }
      }
   }
}
