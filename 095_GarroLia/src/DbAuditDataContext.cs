/*
 * Adds change auditing to an Entity Framework 6 context. The SaveChanges override inspects the
 * change tracker before saving, then writes audit rows of type T once the main save has changed
 * rows. The auditUser field picks the mode: null or NONE only saves, SIMPLE records the first
 * changed entity, and DETAILED records per-property differences for each added, modified and
 * deleted entry, all under one batch id. Audit rows go through SaveAuditLogs into the set from
 * GetAuditEntities, or to an external delegate when one is set. Both writes use BaseSaveChanges,
 * which skips the override, so audit rows written here are not audited again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.ComponentModel.DataAnnotations.Schema; // TableAttribute, and the DatabaseGenerated
using System.Data.Entity.ModelConfiguration;
using System.Reflection;

using Newtonsoft.Json;

using log4net;

namespace GarroLia
{
    /// <summary>
    /// T must derive from DbAuditTableBase and have a parameterless constructor, because
    /// SaveAuditLogs builds each audit row with new T().
    /// </summary>
    public abstract class DbAuditDataContext<T> : DbContext where T : DbAuditTableBase, new()
    {
        /// <summary>
        /// Supplies the set that audit rows are added to; if it returns null, SaveAuditLogs writes
        /// nothing.
        /// </summary>
        public abstract DbSet<T> GetAuditEntities();

        public DbAuditDataContext(string connectionString, bool bLog) :
            base(connectionString)
        {
            // Passing true echoes each SQL command that EF generates to the console.
            if (bLog)
                Database.Log = Console.Write;
        }

        /// <summary>
        /// Maps T to the given table with UUID as a key that the database does not generate, so
        /// SaveAuditLogs must assign uuid itself. bMSSql selects datetime2 for the event time,
        /// which has a wider date range and finer precision than datetime.
        /// </summary>
        protected virtual void PrepareAuditModelBuilder(DbModelBuilder modelBuilder, string auditTable, bool bMSSql)
        {
            modelBuilder.Entity<T>().ToTable(auditTable).HasKey(c => c.uuid);

            modelBuilder.Entity<T>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<T>().Property(c => c.name).HasColumnName("NAME").HasMaxLength(256).IsRequired();
            // The 256-character limit matches SaveAuditLogs, which truncates objectname to 256
            // characters before storing it.
            modelBuilder.Entity<T>().Property(c => c.objectname).HasColumnName("OBJECTNAME").HasMaxLength(256);
            modelBuilder.Entity<T>().Property(c => c.batch_uuid).HasColumnName("BATCH_UUID");
            modelBuilder.Entity<T>().Property(c => c.user).HasColumnName("USER").HasMaxLength(256);
            modelBuilder.Entity<T>().Property(c => c.workstation).HasColumnName("WORKSTATION").HasMaxLength(256);
            modelBuilder.Entity<T>().Property(c => c.event_time_utc).HasColumnName("EVENT_TIME_UTC").HasColumnType(bMSSql ? "datetime2" : "datetime").IsRequired();
            modelBuilder.Entity<T>().Property(c => c.operation).HasColumnName("OPERATION").HasMaxLength(256).IsRequired();
            modelBuilder.Entity<T>().Property(c => c.primary_key).HasColumnName("PRIMARY_KEY").IsRequired();
            // Left unbounded because it holds the indented JSON list of changed values.
            modelBuilder.Entity<T>().Property(c => c.values).HasColumnName("VALUES").IsMaxLength();

            modelBuilder.Entity<T>().HasIndex("IX_NAME", e => e.Property(x => x.name));
        }

        /// <summary>
        /// Null means saves are not audited. When set, it also supplies the user, workstation and
        /// object name stamped on each audit row.
        /// </summary>
        public DbAuditUser auditUser = null;

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Reads the key from the ObjectStateManager and returns only its first component, so a
        /// composite key yields just its first part. The entity must be tracked, otherwise
        /// GetObjectStateEntry throws.
        /// </summary>
        private object GetPrimaryKeyValue(DbEntityEntry entry)
        {
            var objectStateEntry = ((IObjectContextAdapter)this).ObjectContext.ObjectStateManager.GetObjectStateEntry(entry.Entity);
            return objectStateEntry.EntityKey.EntityKeyValues[0].Value;
        }

        /// <summary>
        /// Lower-cases the name first, so 'RowVersion' and 'rowversion' are both skipped. These
        /// bookkeeping columns never appear in detailed audit values.
        /// </summary>
        private bool IgnoredProp(string prop)
        {
            string[] ignore = { "record_header", "record_lock", "create_time_utc", "modify_time_utc", "rowversion" };
            return ignore.Contains(prop.ToLower());
        }

        /// <summary>
        /// Describes only the first entry in Added, Modified or Deleted state, so a save that
        /// touches three entities yields one audit row. It must run before the save, because the
        /// save resets entry states. The outputs stay empty or NONE when nothing changed or the key
        /// is not a Guid.
        /// </summary>
        private void SimpleAuditLogs(out string entityName, out Guid primaryKey, out DbAuditLogOperation op)
        {
            entityName = string.Empty;
            primaryKey = Guid.Empty;
            op = DbAuditLogOperation.NONE;

            try
            {
                DbEntityEntry entry = ChangeTracker.Entries().FirstOrDefault(x => x.State == EntityState.Added || x.State == EntityState.Modified || x.State == EntityState.Deleted);
                if (entry == null)
                { return; }

                switch (entry.State)
                {
                    case EntityState.Added:
                        {
                            op = DbAuditLogOperation.ADD;
                            break;
                        }
                    case EntityState.Deleted:
                        {
                            op = DbAuditLogOperation.DELETE;
                            break;
                        }
                    default:
                        {
                            op = DbAuditLogOperation.UPDATE;
                            break;
                        }
                }

                // Added entries are read through the uuid property because the state manager's key
                // is temporary until the save. FixPrimaryKeys has already replaced an empty uuid
                // with a new Guid.
                if (entry.State == EntityState.Added)
                {
                    PropertyInfo pi = entry.Entity.GetType().GetProperty("uuid");
                    if (pi == null)
                    {
                        primaryKey = Guid.Empty;
                    }
                    else
                    {
                        object o = pi.GetValue(entry.Entity, null);
                        if (o is Guid)
                        {
                            primaryKey = (Guid)o;
                        }
                    }
                }
                else
                {
                    object o = GetPrimaryKeyValue(entry);
                    if (o is Guid)
                    {
                        primaryKey = (Guid)o;
                    }
                }

                if (primaryKey != Guid.Empty)
                {
                    // GetObjectType maps a change-tracking proxy type back to the entity class, so
                    // the audit name is the class name.
                    entityName = ObjectContext.GetObjectType(entry.Entity.GetType()).Name;
                }
            }
            catch (Exception e)
            {
                // Errors are printed and swallowed, so the main save still proceeds.
                Console.WriteLine(e.ExceptionToString());
            }
        }
        /// <summary>
        /// Adds one DbAuditLog per entity in the given state, keyed by class name and Guid key.
        /// Each log gets a DbAuditValue for every non-ignored property whose string form differs.
        /// This must run before the save, while states and original values are still available.
        /// </summary>
        private void PopulateAuditLogs(ref Dictionary<DbAuditRowKey, DbAuditLog> dictAuditLog, EntityState state, string objectname)
        {
            try
            {
                DbAuditLogOperation op;
                switch (state)
                {
                    case EntityState.Added:
                        {
                            op = DbAuditLogOperation.ADD;
                            break;
                        }
                    case EntityState.Deleted:
                        {
                            op = DbAuditLogOperation.DELETE;
                            break;
                        }
                    default:
                        {
                            op = DbAuditLogOperation.UPDATE;
                            break;
                        }
                }
                foreach (DbEntityEntry p in ChangeTracker.Entries().Where(p => p.State == state).ToList())
                {
                    object id;
                    if (state == EntityState.Added)
                    {
                        // We can't simply use GetPrimaryKeyValue here because the key is not set as a value for the entries until the save operation completes.
                        // Therefore we need to get the uuid (assign one if it is not already set).
                        PropertyInfo pi = p.Entity.GetType().GetProperty("uuid");
                        if (pi == null)
                        {
                            id = Guid.Empty;
                        }
                        else
                        {
                            id = pi.GetValue(p.Entity, null);
                            if ((id is Guid) && ((Guid)id == Guid.Empty))
                            {
                                id = Guid.NewGuid();
                                // Writing the new uuid back makes the audited key equal the key
                                // the row is saved with. In DETAILED mode this takes the place of
                                // FixPrimaryKeys.
                                pi.SetValue(p.Entity, id, null);
                            }
                        }
                    }
                    else
                    {
                        id = GetPrimaryKeyValue(p);
                    }
                    // A missing uuid property yields Guid.Empty, which still passes this test and
                    // is logged under the empty key. Keys of another type, such as int, are
                    // skipped.
                    if (id is Guid)
                    {
                        DbAuditLog log;
                        DbAuditRowKey rowKey = new DbAuditRowKey(ObjectContext.GetObjectType(p.Entity.GetType()).Name, (Guid)id);
                        try
                        {
                            // A missing key throws KeyNotFoundException, and the catch then
                            // creates and stores a new log for that row.
                            log = dictAuditLog[rowKey];
                        }
                        catch
                        {
                            log = new DbAuditLog { rowKey = rowKey, operation = op, values = new List<DbAuditValue>(), objectname = objectname };
                            dictAuditLog[rowKey] = log;
                        }

                        IEnumerable<string> valIterator;
                        // Deleted entries have no current values, so their property names come
                        // from the original values.
                        if (state == EntityState.Deleted)
                        {
                            valIterator = p.OriginalValues.PropertyNames;
                        }
                        else
                        {
                            valIterator = p.CurrentValues.PropertyNames;
                        }

                        foreach (string propertyName in valIterator)
                        {
                            if (!IgnoredProp(propertyName))
                            {
                                string originalValue = null;
                                string currentValue = null;

                                // Added rows have no original value and deleted rows no current
                                // value, so the absent side stays null. For example, an added row
                                // with Name 'Box' gives original null and current 'Box' and is
                                // recorded, while a null property on an added row is left out.
                                if (state != EntityState.Added)
                                {
                                    originalValue = p.OriginalValues[propertyName]?.ToString();
                                }

                                if (state != EntityState.Deleted)
                                {
                                    currentValue = p.CurrentValues[propertyName]?.ToString();
                                }

                                // The comparison is on ToString output, so unchanged properties of
                                // a modified row are skipped, and two values that print the same
                                // count as equal.
                                if (originalValue != currentValue)
                                {
                                    DbAuditValue valueObj = new DbAuditValue
                                    {
                                        PropertyName = propertyName,
                                        originalValue = originalValue,
                                        currentValue = currentValue,
                                    };
                                    log.values.Add(valueObj);
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ExceptionToString());
            }
        }

        /// <summary>
        /// Turns each log into a T row that carries batchId and is stamped from auditUser, so
        /// auditUser must be set. The rows are written with BaseSaveChanges, so they do not pass
        /// back through the audit logic.
        /// </summary>
        public void SaveAuditLogs(List<DbAuditLog> auditLogs, Guid batchId)
        {
            try
            {
                DbSet<T> auditSet = GetAuditEntities();
                if (auditSet == null)
                    return;

                foreach (DbAuditLog auditLog in auditLogs)
                {
                    if (auditLog.operation == DbAuditLogOperation.NONE)
                        continue; // Do not record entities how were just viewed.

                    T entry = new T();
                    entry.uuid = Guid.NewGuid();
                    entry.batch_uuid = batchId;
                    entry.name = auditLog.rowKey.EntityName;
                    entry.primary_key = auditLog.rowKey.PrimaryKey;
                    entry.user = auditUser.user;
                    entry.workstation = auditUser.workstation;
                    // Each row takes its own UtcNow, read after the main save has finished.
                    entry.event_time_utc = DateTime.UtcNow;
                    if (!string.IsNullOrEmpty(auditUser.objectname))
                    {
                        // Truncates to fit the 256-character OBJECTNAME column mapped in
                        // PrepareAuditModelBuilder.
                        if (auditUser.objectname.Length > 256)
                        {
                            entry.objectname = auditUser.objectname.Substring(0, 256);
                        }
                        else
                        {
                            entry.objectname = auditUser.objectname;
                        }
                    }

                    switch (auditLog.operation)
                    {
                        case DbAuditLogOperation.ADD:
                            {
                                entry.operation = "Insert";
                                break;
                            }
                        case DbAuditLogOperation.DELETE:
                            {
                                entry.operation = "Delete";
                                break;
                            }
                        case DbAuditLogOperation.UPDATE:
                            {
                                entry.operation = "Update";
                                break;
                            }
                    }

                    // SIMPLE-level logs carry no values list, so their rows store an empty string
                    // instead of JSON.
                    entry.values = auditLog.values == null ? string.Empty : JsonConvert.SerializeObject(auditLog.values, Formatting.Indented);

                    auditSet.Add(entry);
                }

                BaseSaveChanges();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ExceptionToString());
                // On failure, every pending added T row is detached, so a later save on this
                // context does not retry the failed audit rows. The exception is then rethrown.
                foreach (DbEntityEntry<T> failed in ChangeTracker.Entries<T>().Where(x => x.State == EntityState.Added).ToList())
                {
                    failed.State = EntityState.Detached;
                }
                throw;
            }
        }

        /// <summary>
        /// Calls the base save directly, bypassing the auditing override.
        /// </summary>
        private int BaseSaveChanges()
        {
            try
            {
                return base.SaveChanges();
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                // Joins all validation messages into the new exception's message; for example,
                // errors A and B give 'A; B'. The reason then shows without inspecting
                // EntityValidationErrors.
                var errorMessages = ex.EntityValidationErrors.SelectMany(x => x.ValidationErrors).Select(x => x.ErrorMessage);
                var fullErrorMessage = string.Join("; ", errorMessages);
                var exceptionMessage = string.Concat(ex.Message, " The validation errors are: ", fullErrorMessage);
                throw new System.Data.Entity.Validation.DbEntityValidationException(exceptionMessage, ex.EntityValidationErrors);
            }
            catch (EntitySqlException ex)
            {
                // EntitySqlException derives from EntityException, so its catch must come first.
                // Both are rethrown as EntityException with the whole inner-exception chain in the
                // message.
                throw new EntityException(ex.ExceptionToString());
            }
            catch (EntityException ex)
            {
                throw new EntityException(ex.ExceptionToString());
            }
        }

        /// <summary>
        /// Gives each added entity whose Guid uuid is empty a new Guid before saving, so its key is
        /// known on the client and can be audited. Entities without a Guid uuid are left untouched.
        /// </summary>
        private void FixPrimaryKeys()
        {
            // Seemingly we have no way to access the Primary Key until AFTER the SaveChanges has been executed for the EntityState.Added items...
            //            i.e. this can not only not be done in Audit preparation but it can't be done post-save either.
            // The resolution is to:
            //       - ensure an empty UUID value is replaced with a new UUID...
            //       - ...so that it will then act as the primary key.
            //       - Generate the UUID through the EntityFramework layer...
            //       - or the database side logic might not work consistently between DB back-ends.
            foreach (DbEntityEntry p in ChangeTracker.Entries().Where(p => p.State == EntityState.Added).ToList())
            {
                PropertyInfo pi = p.Entity.GetType().GetProperty("uuid");
                if (pi != null)
                {
                    object id = pi.GetValue(p.Entity, null);
                    if ((id is Guid) && ((Guid)id == Guid.Empty))
                    {
                        id = Guid.NewGuid();
                        pi.SetValue(p.Entity, id, null);
                    }
                }
            }
        }

        /// <summary>
        /// Detaches each Added, Modified or Deleted entry so that a later save ignores it. Modified
        /// objects are not reverted; they only stop being tracked.
        /// </summary>
        public void DiscardAllChanges()
        {
            foreach (DbEntityEntry e in ChangeTracker.Entries())
            {
                if (e.State != EntityState.Unchanged)
                    e.State = EntityState.Detached;
            }
        }

        /// <summary>
        /// Returns the count from the main save; audit rows saved afterwards are not included in
        /// it.
        /// </summary>
        public override int SaveChanges()
        {
            int nSaveResult = 0;

            // A null auditUser is handled the same as level NONE.
            if ((auditUser == null) || (auditUser.level == DbAuditLogLevel.NONE))
            {
                FixPrimaryKeys();
                nSaveResult = BaseSaveChanges();
            }
            else if (auditUser.level == DbAuditLogLevel.SIMPLE)
            {
                FixPrimaryKeys();

                string entityName;
                Guid primaryKey;
                DbAuditLogOperation op;
                // Captured before the save, because the save resets entry states.
                SimpleAuditLogs(out entityName, out primaryKey, out op);
                nSaveResult = BaseSaveChanges();

                // An audit row is written only when the save changed rows and a Guid key was
                // found. In this mode the entity's own key is passed as the batch id.
                if ((nSaveResult > 0) && (primaryKey != Guid.Empty))
                {
                    DbAuditLog log = new DbAuditLog { rowKey = new DbAuditRowKey(entityName, primaryKey), operation = op, objectname = auditUser.objectname };
                    List<DbAuditLog> list = new List<DbAuditLog>();
                    list.Add(log);
                    if (auditUser.fnExternalSaveAuditLogs == null)
                    {
                        SaveAuditLogs(list, primaryKey);
                    }
                    else
                    {
                        auditUser.fnExternalSaveAuditLogs(list, primaryKey, auditUser);
                    }
                }
            }
            else
            {
                Dictionary<DbAuditRowKey, DbAuditLog> modAuditLog = new Dictionary<DbAuditRowKey, DbAuditLog>();
                Dictionary<DbAuditRowKey, DbAuditLog> addAuditLog = new Dictionary<DbAuditRowKey, DbAuditLog>();
                Dictionary<DbAuditRowKey, DbAuditLog> delAuditLog = new Dictionary<DbAuditRowKey, DbAuditLog>();

                // These calls must come before BaseSaveChanges, because afterwards states are
                // Unchanged and original values are replaced. Added entries receive their uuid
                // here, which is why this branch does not call FixPrimaryKeys.
                PopulateAuditLogs(ref modAuditLog, EntityState.Modified, auditUser.objectname);
                PopulateAuditLogs(ref addAuditLog, EntityState.Added, auditUser.objectname);
                PopulateAuditLogs(ref delAuditLog, EntityState.Deleted, auditUser.objectname);

                nSaveResult = BaseSaveChanges();
                if (nSaveResult > 0)
                {
                    // One batch id is shared by the modified, added and deleted groups, so their
                    // rows can be fetched together.
                    Guid newBatchId = Guid.NewGuid();
                    // Empty groups are skipped, so neither the delegate nor SaveAuditLogs is
                    // called with an empty list.
                    if (modAuditLog.Count() > 0)
                    {
                        if (auditUser.fnExternalSaveAuditLogs == null)
                        {
                            SaveAuditLogs(modAuditLog.Values.ToList(), newBatchId);
                        }
                        else
                        {
                            auditUser.fnExternalSaveAuditLogs(modAuditLog.Values.ToList(), newBatchId, auditUser);
                        }
                    }

                    if (addAuditLog.Count() > 0)
                    {
                        if (auditUser.fnExternalSaveAuditLogs == null)
                        {
                            SaveAuditLogs(addAuditLog.Values.ToList(), newBatchId);
                        }
                        else
                        {
                            auditUser.fnExternalSaveAuditLogs(addAuditLog.Values.ToList(), newBatchId, auditUser);
                        }
                    }

                    if (delAuditLog.Count() > 0)
                    {
                        if (auditUser.fnExternalSaveAuditLogs == null)
                        {
                            SaveAuditLogs(delAuditLog.Values.ToList(), newBatchId);
                        }
                        else
                        {
                            auditUser.fnExternalSaveAuditLogs(delAuditLog.Values.ToList(), newBatchId, auditUser);
                        }
                    }
                }
            }

            return nSaveResult;
        }
    }

    internal static class ExceptionExtensions
    {
        // Cope with errors and Inner Exception errors.
        public static string ExceptionToString(this Exception ex)
        {
            // Recurses into inner exceptions and puts a divider line between levels; one outer and
            // one inner exception give the message, a divider, then the inner message.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(ex.Message);
            if(ex.InnerException!=null)
            { 
                sb.AppendLine("------------------------- Inner Exception: ----------------------------");
                sb.AppendLine(ExceptionToString(ex.InnerException));
            }
            return sb.ToString();
        }
    }
}
