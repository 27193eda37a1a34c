/*
 * Inserts new records through an Entity Framework context, choosing how to handle each one from
 * the generic type argument it was called with. The context-taking Add compares typeof(T) against
 * a fixed list of record types. On a match it gives the record a fresh Guid and, for most types,
 * initializes record_header with the audit user and stores a checksum computed afterwards. It then
 * adds the record to that type's DbSet and saves at once. The context-less Add and Query open
 * their own context, delegate to the context-taking overload, and dispose the context when it
 * returns.
 */
using System;
using System.Collections.Generic;
using DrareVel;
using System.Data.Entity;
using GarroLia;
using System.Linq.Expressions;
using AAM_DATA;
using AAM_DATA.Models;

namespace AAM_DAL
{
    public static partial class AAM_COPIA
    {
      /// <summary>
      /// Opens a fresh context from GetDbContext() and hands both the context and the predicate,
      /// including a null default, to the Query overload that takes a context. It adds no filtering
      /// of its own.
      /// </summary>
      public static ICollection<T> Query<T, TBase>(Expression<Func<TBase, bool>> pr = null) where T : class
        {
            // The using block disposes the context as soon as the inner Query returns. Anything in
            // the returned collection that still needs that context, such as navigation properties
            // not yet loaded, can no longer load through it.
            using (AAM_DataContext context = GetDbContext())
                return Query<T, TBase>(context, pr);

        }

      /// <summary>
      /// Saves one new record and returns the SaveChanges count. Each branch follows the same
      /// order: cast, assign a uuid, prepare the header and checksum where the type has them, add
      /// to the DbSet, then save. Exactly one branch runs, and an unmatched T throws, so nothing is
      /// added in that case.
      /// </summary>
      public static int Add<T>(AAM_DataContext context, T data, DbAuditUser auditUser = null)
      {
            // The match is on the static type argument T, not on data's runtime type, and it is an
            // exact equality test. Add<AlertEmailTable>(ctx, r) takes the AlertEmailTable branch.
            // Add<object>(ctx, r) with the same r matches nothing and reaches the throw at the
            // end. Because every test is exact, the order of the branches does not change which
            // one is taken.
            if (typeof(T) == typeof(AAMRuntimeStatTable))
            {
                // Since T equals this type, the as cast yields the record itself. If data is null,
                // the cast yields null and the next line throws a NullReferenceException before
                // anything is added.
                AAMRuntimeStatTable record = data as AAMRuntimeStatTable;
                // Any uuid the caller already set is replaced, so a caller cannot choose the key
                // of a new record through this method.
                record.uuid = Guid.NewGuid();
                context.aamruntimestats.Add(record);
                // SaveChanges writes every pending change tracked by this context, not just this
                // record. If a caller-supplied context holds other unsaved changes, they are
                // committed here too, and the returned count includes them and any related
                // entities.
                return context.SaveChanges();
            }
            // From here on, most branches also prepare record_header. auditUser is passed to
            // Initialize unchanged, so the default null reaches it whenever the caller gives none.
            if (typeof(T) == typeof(AlertServiceNowTable))
            {
                AlertServiceNowTable record = data as AlertServiceNowTable;
                record.uuid = Guid.NewGuid();
                // The header is initialized before the checksum is taken, so any header fields
                // that calculateCheckSum reads already hold their new values.
                record.record_header.Initialize(true, auditUser, false);
                // The checksum is computed after the uuid and header are set and stored back into
                // the header. Moving this line earlier could store a checksum that no longer
                // matches the saved record.
                record.record_header.md5_checksum = record.calculateCheckSum();
                // Every Alert… type from this branch through AlertWMIActionTable goes into the
                // same alerts set. The only difference between those branches is the cast.
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(AlertOpsGenieTable))
            {
                AlertOpsGenieTable record = data as AlertOpsGenieTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(AlertServiceManagerTable))
            {
                AlertServiceManagerTable record = data as AlertServiceManagerTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(AlertAS400Table))
            {
                AlertAS400Table record = data as AlertAS400Table;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(AlertBeepTable))
            {
                AlertBeepTable record = data as AlertBeepTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(AlertCommandTable))
            {
                AlertCommandTable record = data as AlertCommandTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(AlertTeamsTable))
            {
                AlertTeamsTable record = data as AlertTeamsTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(AlertEmailTable))
            {
                AlertEmailTable record = data as AlertEmailTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(AlertEventLogTable))
            {
                AlertEventLogTable record = data as AlertEventLogTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(AlertHelpDeskTable))
            {
                AlertHelpDeskTable record = data as AlertHelpDeskTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(AlertMessageTable))
            {
                AlertMessageTable record = data as AlertMessageTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(AlertPSTable))
            {
                AlertPSTable record = data as AlertPSTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(AlertRebootTable))
            {
                AlertRebootTable record = data as AlertRebootTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(AlertServiceTable))
            {
                AlertServiceTable record = data as AlertServiceTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(AlertSMSTable))
            {
                AlertSMSTable record = data as AlertSMSTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(AlertSnmpTable))
            {
                AlertSnmpTable record = data as AlertSnmpTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(AlertSqlTable))
            {
                AlertSqlTable record = data as AlertSqlTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(AlertTweetTable))
            {
                AlertTweetTable record = data as AlertTweetTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(AlertUnixActionTable))
            {
                AlertUnixActionTable record = data as AlertUnixActionTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(AlertWMIActionTable))
            {
                AlertWMIActionTable record = data as AlertWMIActionTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.alerts.Add(record);
                return context.SaveChanges();
            }
            // EventConsoleTable is the first branch after the alert group to use its own DbSet.
            // The header and checksum steps stay the same as for the alerts.
            if (typeof(T) == typeof(EventConsoleTable))
            {
                EventConsoleTable record = data as EventConsoleTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.eventconsoles.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(MacroAlertTable))
            {
                MacroAlertTable record = data as MacroAlertTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.macroalerts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(MacroEmailTable))
            {
                MacroEmailTable record = data as MacroEmailTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.macroemails.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(MacroSMSTable))
            {
                MacroSMSTable record = data as MacroSMSTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.macrosmss.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(MacroServiceTable))
            {
                MacroServiceTable record = data as MacroServiceTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.macroservices.Add(record);
                return context.SaveChanges();
            }
            // SuperMapTable and TopologyMapTable, the next branch, both go into the shared maps
            // set, just as the alert types share alerts.
            if (typeof(T) == typeof(SuperMapTable))
            {
                SuperMapTable record = data as SuperMapTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.maps.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(TopologyMapTable))
            {
                TopologyMapTable record = data as TopologyMapTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.maps.Add(record);
                return context.SaveChanges();
            }
            // ConfigTable records get the same uuid, header and checksum treatment as every other
            // header-bearing type before being added to configs.
            if (typeof(T) == typeof(ConfigTable))
            {
                ConfigTable record = data as ConfigTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.configs.Add(record);
                return context.SaveChanges();
            }
            // Like AAMRuntimeStatTable, EventArchiveTable gets only a new uuid. record_header is
            // never initialized and no checksum is stored for it.
            if (typeof(T) == typeof(EventArchiveTable))
            {
                EventArchiveTable record = data as EventArchiveTable;
                record.uuid = Guid.NewGuid();
                context.eventarchives.Add(record);
                return context.SaveChanges();
            }
            // EventFiredTable, unlike EventArchiveTable and EventOccurTable, does go through
            // header initialization and the checksum.
            if (typeof(T) == typeof(EventFiredTable))
            {
                EventFiredTable record = data as EventFiredTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.eventfireds.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(KBTable))
            {
                KBTable record = data as KBTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.kbs.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(MacroProgramTable))
            {
                MacroProgramTable record = data as MacroProgramTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.macroprograms.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(MacroAccountTable))
            {
                MacroAccountTable record = data as MacroAccountTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.macroaccounts.Add(record);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(MacroUserTable))
            {
                MacroUserTable record = data as MacroUserTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.macrousers.Add(record);
                return context.SaveChanges();
            }
            // MacroEventIDTable is the last of the Macro… types. Each of them has its own set, and
            // all go through the header and checksum steps.
            if (typeof(T) == typeof(MacroEventIDTable))
            {
                MacroEventIDTable record = data as MacroEventIDTable;
                record.uuid = Guid.NewGuid();
                record.record_header.Initialize(true, auditUser, false);
                record.record_header.md5_checksum = record.calculateCheckSum();
                context.macroeventids.Add(record);
                return context.SaveChanges();
            }
            // EventOccurTable is the third type, after AAMRuntimeStatTable and EventArchiveTable,
            // that gets only a uuid and skips the header and checksum.
            if (typeof(T) == typeof(EventOccurTable))
            {
                EventOccurTable record = data as EventOccurTable;
                record.uuid = Guid.NewGuid();
                context.eventoccurs.Add(record);
                return context.SaveChanges();
            }
            // Reached for any T not listed above, including base types or object. The record is
            // not added, nothing is saved, and the caller's context is left as it was.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
      }

      /// <summary>
      /// Convenience overload for one record. It creates a context with GetDbContext(auditUser),
      /// delegates to the context-taking Add, and disposes the context after the save.
      /// </summary>
      public static int Add<T>(T data, DbAuditUser auditUser = null)
      {
          // Each call gets its own context and its own SaveChanges. Two calls to this overload are
          // saved separately, and a failure in the second does not undo the first. To save several
          // records together, pass a shared context to the other overload instead.
          using (AAM_DataContext context = GetDbContext(auditUser))
              return Add(context, data, auditUser);
      }
    }
}
