/*
 * Extends Query with derived alert and map types whose predicate is written against the base
 * entity. Query<T, TBase> picks a branch by exact typeof(T) match. For tables listed directly it
 * behaves like Query<T>, and TBase is expected to equal T. For the derived alert types and the two
 * derived map types it narrows the base set with OfType, filters with a predicate on AlertTable or
 * MapTable, and narrows again. Every branch runs the query with ToList, and an unlisted type
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Entity;
using AAM_DATA;
using AAM_DATA.Models;


namespace AAM_DAL
{
    public static partial class AAM_COPIA
    {
        /// <summary>
        /// TBase has no constraint and serves only to type the predicate. Each branch decides which
        /// concrete expression type pr must have, and a mismatch makes the as-cast return null.
        /// </summary>
        public static ICollection<T> Query<T, TBase>(AAM_DataContext context, System.Linq.Expressions.Expression<Func<TBase, bool>> pr = null) where T : class
        {
            // The branches form one if/else chain, so the first exact match wins and the final
            // else throws.
            if (typeof(T) == typeof(AAMRuntimeStatTable))
                if (pr == null)
                    return context.aamruntimestats.ToList() as ICollection<T>;
                else
                {
                    // For tables listed directly, TBase must be T itself. With any other TBase,
                    // conv is null and Queryable.Where rejects the null predicate with
                    // ArgumentNullException.
                    System.Linq.Expressions.Expression<Func<AAMRuntimeStatTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AAMRuntimeStatTable, bool>>);
                    // Same shape as Query<T>: filter, then ToList, whose List of T converts to
                    // ICollection<T>.
                    return context.aamruntimestats.Where(conv).ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertTable))
                if (pr == null)
                    return context.alerts.ToList() as ICollection<T>;
                else
                {
                    // With T and TBase both AlertTable, the result holds alerts of every derived
                    // kind, each as its own class; a derived T below returns one kind only.
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    return context.alerts.Where(conv).ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertServiceNowTable))
                if (pr == null)
                    return context.alerts.OfType<AlertServiceNowTable>().ToList() as ICollection<T>;
                else
                {
                    // For derived alert types the predicate is on AlertTable, so TBase must be
                    // AlertTable. A predicate typed on the derived class leaves conv null.
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    // The first OfType narrows to the derived rows. Where with an AlertTable
                    // predicate binds through IQueryable covariance and returns
                    // IQueryable<AlertTable>, so the second OfType restores the derived element
                    // type. Without it, ToList would build a List<AlertTable> and the as-cast
                    // would return null.
                    return context.alerts.OfType<AlertServiceNowTable>().Where(conv).OfType<AlertServiceNowTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertOpsGenieTable))
                if (pr == null)
                    return context.alerts.OfType<AlertOpsGenieTable>().ToList() as ICollection<T>;
                else
                {
                    // One predicate written against AlertTable can be reused for every derived
                    // alert type, which is what the separate TBase parameter allows.
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    return context.alerts.OfType<AlertOpsGenieTable>().Where(conv).OfType<AlertOpsGenieTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertServiceManagerTable))
                if (pr == null)
                    return context.alerts.OfType<AlertServiceManagerTable>().ToList() as ICollection<T>;
                else
                {
                    // Each derived alert branch repeats this two-step narrowing; only the OfType
                    // type argument changes.
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    return context.alerts.OfType<AlertServiceManagerTable>().Where(conv).OfType<AlertServiceManagerTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertAS400Table))
                if (pr == null)
                    return context.alerts.OfType<AlertAS400Table>().ToList() as ICollection<T>;
                else
                {
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    return context.alerts.OfType<AlertAS400Table>().Where(conv).OfType<AlertAS400Table>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertBeepTable))
                if (pr == null)
                    return context.alerts.OfType<AlertBeepTable>().ToList() as ICollection<T>;
                else
                {
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    // Example: Query<AlertBeepTable, AlertTable>(ctx, p) narrows alerts to beep
                    // rows, filters them by p, narrows back and lists them. A beep row failing p
                    // is dropped, and no other kind of alert can appear.
                    return context.alerts.OfType<AlertBeepTable>().Where(conv).OfType<AlertBeepTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertCommandTable))
                if (pr == null)
                    return context.alerts.OfType<AlertCommandTable>().ToList() as ICollection<T>;
                else
                {
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    // No child collections are included for any derived alert type, unlike the
                    // macro tables further down.
                    return context.alerts.OfType<AlertCommandTable>().Where(conv).OfType<AlertCommandTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertTeamsTable))
                if (pr == null)
                    return context.alerts.OfType<AlertTeamsTable>().ToList() as ICollection<T>;
                else
                {
                    // When pr is null the narrowed set is returned unfiltered, so all rows of this
                    // derived type are loaded.
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    return context.alerts.OfType<AlertTeamsTable>().Where(conv).OfType<AlertTeamsTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertEmailTable))
                if (pr == null)
                    return context.alerts.OfType<AlertEmailTable>().ToList() as ICollection<T>;
                else
                {
                    // The predicate can reference only AlertTable members; filtering on fields of
                    // the derived class needs a different query.
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    return context.alerts.OfType<AlertEmailTable>().Where(conv).OfType<AlertEmailTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertEventLogTable))
                if (pr == null)
                    return context.alerts.OfType<AlertEventLogTable>().ToList() as ICollection<T>;
                else
                {
                    // OfType and Where are translated into the database query, so only matching
                    // rows of the derived type are read.
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    return context.alerts.OfType<AlertEventLogTable>().Where(conv).OfType<AlertEventLogTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertHelpDeskTable))
                if (pr == null)
                    return context.alerts.OfType<AlertHelpDeskTable>().ToList() as ICollection<T>;
                else
                {
                    // conv is the same expression object as pr, only re-typed; nothing is copied.
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    return context.alerts.OfType<AlertHelpDeskTable>().Where(conv).OfType<AlertHelpDeskTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertMessageTable))
                if (pr == null)
                    return context.alerts.OfType<AlertMessageTable>().ToList() as ICollection<T>;
                else
                {
                    // When nothing matches, the list is empty, not null.
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    return context.alerts.OfType<AlertMessageTable>().Where(conv).OfType<AlertMessageTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertPSTable))
                if (pr == null)
                    return context.alerts.OfType<AlertPSTable>().ToList() as ICollection<T>;
                else
                {
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    return context.alerts.OfType<AlertPSTable>().Where(conv).OfType<AlertPSTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertRebootTable))
                if (pr == null)
                    return context.alerts.OfType<AlertRebootTable>().ToList() as ICollection<T>;
                else
                {
                    // Results come in database order; no sort is applied.
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    return context.alerts.OfType<AlertRebootTable>().Where(conv).OfType<AlertRebootTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertServiceTable))
                if (pr == null)
                    return context.alerts.OfType<AlertServiceTable>().ToList() as ICollection<T>;
                else
                {
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    // On a tracking context, rows already tracked come back as the tracked
                    // instances, so repeated queries on one context share objects.
                    return context.alerts.OfType<AlertServiceTable>().Where(conv).OfType<AlertServiceTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertSMSTable))
                if (pr == null)
                    return context.alerts.OfType<AlertSMSTable>().ToList() as ICollection<T>;
                else
                {
                    // This branch and its neighbours differ only in the derived type named.
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    return context.alerts.OfType<AlertSMSTable>().Where(conv).OfType<AlertSMSTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertSnmpTable))
                if (pr == null)
                    return context.alerts.OfType<AlertSnmpTable>().ToList() as ICollection<T>;
                else
                {
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    return context.alerts.OfType<AlertSnmpTable>().Where(conv).OfType<AlertSnmpTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertSqlTable))
                if (pr == null)
                    return context.alerts.OfType<AlertSqlTable>().ToList() as ICollection<T>;
                else
                {
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    // If the predicate uses a member Entity Framework cannot translate, the
                    // failure surfaces when ToList runs the query, not when it is built.
                    return context.alerts.OfType<AlertSqlTable>().Where(conv).OfType<AlertSqlTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertTweetTable))
                if (pr == null)
                    return context.alerts.OfType<AlertTweetTable>().ToList() as ICollection<T>;
                else
                {
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    return context.alerts.OfType<AlertTweetTable>().Where(conv).OfType<AlertTweetTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertUnixActionTable))
                if (pr == null)
                    return context.alerts.OfType<AlertUnixActionTable>().ToList() as ICollection<T>;
                else
                {
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    return context.alerts.OfType<AlertUnixActionTable>().Where(conv).OfType<AlertUnixActionTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(AlertWMIActionTable))
                if (pr == null)
                    return context.alerts.OfType<AlertWMIActionTable>().ToList() as ICollection<T>;
                else
                {
                    // This is the last derived alert type; the following branches return to tables
                    // whose predicate type equals T.
                    System.Linq.Expressions.Expression<Func<AlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>);
                    return context.alerts.OfType<AlertWMIActionTable>().Where(conv).OfType<AlertWMIActionTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(EventConsoleTable))
                if (pr == null)
                    return context.eventconsoles.Include("eventkeywords").Include("eventinstances").Include("eventusermemos").ToList() as ICollection<T>;
                else
                {
                    // Event console rows bring their keyword, instance and user memo collections
                    // in the same query.
                    System.Linq.Expressions.Expression<Func<EventConsoleTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<EventConsoleTable, bool>>);
                    return context.eventconsoles.Include("eventkeywords").Include("eventinstances").Include("eventusermemos").Where(conv).ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(MacroAlertTable))
                if (pr == null)
                    return context.macroalerts.Include("macroalertitems").ToList() as ICollection<T>;
                else
                {
                    // Each macro table includes its item collection under the string name given.
                    System.Linq.Expressions.Expression<Func<MacroAlertTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<MacroAlertTable, bool>>);
                    return context.macroalerts.Include("macroalertitems").Where(conv).ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(MacroEmailTable))
                if (pr == null)
                    return context.macroemails.Include("macroemailitems").ToList() as ICollection<T>;
                else
                {
                    System.Linq.Expressions.Expression<Func<MacroEmailTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<MacroEmailTable, bool>>);
                    return context.macroemails.Include("macroemailitems").Where(conv).ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(MacroSMSTable))
                if (pr == null)
                    return context.macrosmss.Include("macrosmsitems").ToList() as ICollection<T>;
                else
                {
                    // SMS macros likewise include their items.
                    System.Linq.Expressions.Expression<Func<MacroSMSTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<MacroSMSTable, bool>>);
                    return context.macrosmss.Include("macrosmsitems").Where(conv).ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(MacroServiceTable))
                if (pr == null)
                    return context.macroservices.Include("macroserviceitems").ToList() as ICollection<T>;
                else
                {
                    System.Linq.Expressions.Expression<Func<MacroServiceTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<MacroServiceTable, bool>>);
                    // Include comes before Where, and the children of every matching row are still
                    // loaded.
                    return context.macroservices.Include("macroserviceitems").Where(conv).ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(MapTable))
                if (pr == null)
                    return context.maps.ToList() as ICollection<T>;
                else
                {
                    // The base map set also returns maps of both derived kinds.
                    System.Linq.Expressions.Expression<Func<MapTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<MapTable, bool>>);
                    return context.maps.Where(conv).ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(SuperMapTable))
                if (pr == null)
                    return context.maps.OfType<SuperMapTable>().ToList() as ICollection<T>;
                else
                {
                    // Map subtypes follow the alert-subtype pattern with MapTable as the predicate
                    // type, so TBase must be MapTable here.
                    System.Linq.Expressions.Expression<Func<MapTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<MapTable, bool>>);
                    // The second OfType again undoes the MapTable element type that Where returns
                    // through covariance.
                    return context.maps.OfType<SuperMapTable>().Where(conv).OfType<SuperMapTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(TopologyMapTable))
                if (pr == null)
                    return context.maps.OfType<TopologyMapTable>().ToList() as ICollection<T>;
                else
                {
                    // Same two-step narrowing for the second derived map type.
                    System.Linq.Expressions.Expression<Func<MapTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<MapTable, bool>>);
                    return context.maps.OfType<TopologyMapTable>().Where(conv).OfType<TopologyMapTable>().ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(ConfigTable))
                if (pr == null)
                    return context.configs.ToList() as ICollection<T>;
                else
                {
                    // From here on, each table stands alone: TBase must equal T and no OfType is
                    // used.
                    System.Linq.Expressions.Expression<Func<ConfigTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<ConfigTable, bool>>);
                    // Example: Query<ConfigTable, ConfigTable>(ctx, c => …) re-types pr and
                    // filters. Query<ConfigTable, MapTable> would leave conv null and fail in
                    // Where.
                    return context.configs.Where(conv).ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(EventArchiveTable))
                if (pr == null)
                    return context.eventarchives.ToList() as ICollection<T>;
                else
                {
                    System.Linq.Expressions.Expression<Func<EventArchiveTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<EventArchiveTable, bool>>);
                    // Event archive rows, like the fired event rows below, are loaded flat,
                    // matching Query<T>.
                    return context.eventarchives.Where(conv).ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(EventFiredTable))
                if (pr == null)
                    return context.eventfireds.ToList() as ICollection<T>;
                else
                {
                    System.Linq.Expressions.Expression<Func<EventFiredTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<EventFiredTable, bool>>);
                    return context.eventfireds.Where(conv).ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(KBTable))
                if (pr == null)
                    return context.kbs.ToList() as ICollection<T>;
                else
                {
                    System.Linq.Expressions.Expression<Func<KBTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<KBTable, bool>>);
                    return context.kbs.Where(conv).ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(MacroProgramTable))
                if (pr == null)
                    return context.macroprograms.Include("macroprogramitems").ToList() as ICollection<T>;
                else
                {
                    // Macro program and macro account tables include their items like the other
                    // macro tables.
                    System.Linq.Expressions.Expression<Func<MacroProgramTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<MacroProgramTable, bool>>);
                    return context.macroprograms.Include("macroprogramitems").Where(conv).ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(MacroAccountTable))
                if (pr == null)
                    return context.macroaccounts.Include("macroaccountitems").ToList() as ICollection<T>;
                else
                {
                    System.Linq.Expressions.Expression<Func<MacroAccountTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<MacroAccountTable, bool>>);
                    return context.macroaccounts.Include("macroaccountitems").Where(conv).ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(MacroUserTable))
                if (pr == null)
                    return context.macrousers.ToList() as ICollection<T>;
                else
                {
                    // Macro user and macro event ID tables load without children.
                    System.Linq.Expressions.Expression<Func<MacroUserTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<MacroUserTable, bool>>);
                    return context.macrousers.Where(conv).ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(MacroEventIDTable))
                if (pr == null)
                    return context.macroeventids.ToList() as ICollection<T>;
                else
                {
                    // No query branch touches record_lock; records are read without any locking.
                    System.Linq.Expressions.Expression<Func<MacroEventIDTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<MacroEventIDTable, bool>>);
                    return context.macroeventids.Where(conv).ToList() as ICollection<T>;
                }
            else
            if (typeof(T) == typeof(EventOccurTable))
                if (pr == null)
                    return context.eventoccurs.ToList() as ICollection<T>;
                else
                {
                    System.Linq.Expressions.Expression<Func<EventOccurTable, bool>> conv = (pr as System.Linq.Expressions.Expression<Func<EventOccurTable, bool>>);
                    // This is the last listed table; a null predicate returns the whole table.
                    return context.eventoccurs.Where(conv).ToList() as ICollection<T>;
                }
            else
                throw new DrareVel.MyUserException("Unknown object type: {0}", typeof(T));
        }
    }
}
