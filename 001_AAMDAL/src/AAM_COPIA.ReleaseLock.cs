/*
 * Releases the record lock on one stored row, with the generic argument T choosing the table type.
 * A fresh data context is opened for the call. The first row matching the caller's predicate is
 * loaded from the table set for T, and FreeLock is applied to its record_lock. The context is
 * saved only when FreeLock returns true. Several listed types are refused as not supporting locks,
 * and unlisted types are rejected too, both before any query runs. A missing row or a failed save
 * also surfaces as MyUserException.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using DrareVel;
using log4net;
using Newtonsoft.Json;
using GarroLia;
using System.Data;
using System.Data.Entity;
using System.Data.Common;
using AAM_DATA;
using AAM_DATA.Models;

namespace AAM_DAL
{
    public static partial class AAM_COPIA
    {
        /// <summary>
        /// Releases lock for given object.
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="pr">Object predicate</param>
        public static void ReleaseLock<T>(Expression<Func<T, bool>> pr) where T : class
        {
            // The context is created per call and disposed by the using block on every exit path,
            // including the exceptions thrown below, so the loaded row and any change to it live
            // only for this call.
            using (var dbContext = GetDbContext(null))
            {
                // Dispatch is by exact type equality, so a subclass of a listed type matches none
                // of these checks and falls through to the unknown-type exception at the end.
                if (typeof(T) == typeof(AAMRuntimeStatTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(AAMRuntimeStatTable));
                }
                if (typeof(T) == typeof(AlertTable))
                {
                    // T has just been shown to equal AlertTable, so pr already has exactly this
                    // static type. The as-cast therefore yields the same expression object, null
                    // only if pr itself was null, and it can be passed to the strongly typed
                    // alerts set.
                    var pred = pr as Expression<Func<AlertTable, bool>>;
                    // Only the first matching row is handled, so a predicate that matches several
                    // rows releases a single lock. No ordering is applied, which leaves the choice
                    // of first row to the database. Zero matches throws "No object is found".
                    var obj = dbContext.alerts.Where(pred).FirstOrDefault(); if (obj == null) throw new MyUserException("No object is found");
                    // SaveChanges is called only when FreeLock returns true; a false result leaves
                    // the database untouched and the method still returns normally. A save failure
                    // is rethrown as MyUserException carrying only the original exception's
                    // message text.
                    if (FreeLock(obj.record_lock))
                    {
                        // update object
                        try { dbContext.SaveChanges(); } catch (Exception ex) { throw new MyUserException("Failed to release object lock: AlertTable. Exception: {0}", ex.Message); }
                    }
                    // Returning here stops the method from reaching the remaining type checks and
                    // the final unknown-type exception.
                    return;
                }
                if (typeof(T) == typeof(EventConsoleTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(EventConsoleTable));
                }
                // The remaining lockable branches repeat the AlertTable pattern against their own
                // table set: MacroAlertTable, MacroEmailTable, MacroSMSTable, MacroServiceTable,
                // KBTable, MacroProgramTable, MacroAccountTable, MacroUserTable and
                // MacroEventIDTable.
                if (typeof(T) == typeof(MacroAlertTable))
                {
                    var pred = pr as Expression<Func<MacroAlertTable, bool>>;
                    var obj = dbContext.macroalerts.Where(pred).FirstOrDefault(); if (obj == null) throw new MyUserException("No object is found");
                    if (FreeLock(obj.record_lock))
                    {
                        // update object
                        try { dbContext.SaveChanges(); } catch (Exception ex) { throw new MyUserException("Failed to release object lock: MacroAlertTable. Exception: {0}", ex.Message); }
                    }
                    return;
                }
                if (typeof(T) == typeof(MacroEmailTable))
                {
                    var pred = pr as Expression<Func<MacroEmailTable, bool>>;
                    var obj = dbContext.macroemails.Where(pred).FirstOrDefault(); if (obj == null) throw new MyUserException("No object is found");
                    if (FreeLock(obj.record_lock))
                    {
                        // update object
                        try { dbContext.SaveChanges(); } catch (Exception ex) { throw new MyUserException("Failed to release object lock: MacroEmailTable. Exception: {0}", ex.Message); }
                    }
                    return;
                }
                if (typeof(T) == typeof(MacroSMSTable))
                {
                    var pred = pr as Expression<Func<MacroSMSTable, bool>>;
                    var obj = dbContext.macrosmss.Where(pred).FirstOrDefault(); if (obj == null) throw new MyUserException("No object is found");
                    if (FreeLock(obj.record_lock))
                    {
                        // update object
                        try { dbContext.SaveChanges(); } catch (Exception ex) { throw new MyUserException("Failed to release object lock: MacroSMSTable. Exception: {0}", ex.Message); }
                    }
                    return;
                }
                if (typeof(T) == typeof(MacroServiceTable))
                {
                    var pred = pr as Expression<Func<MacroServiceTable, bool>>;
                    var obj = dbContext.macroservices.Where(pred).FirstOrDefault(); if (obj == null) throw new MyUserException("No object is found");
                    if (FreeLock(obj.record_lock))
                    {
                        // update object
                        try { dbContext.SaveChanges(); } catch (Exception ex) { throw new MyUserException("Failed to release object lock: MacroServiceTable. Exception: {0}", ex.Message); }
                    }
                    return;
                }
                // MapTable, ConfigTable, EventArchiveTable, EventFiredTable, EventOccurTable,
                // EventConsoleTable and AAMRuntimeStatTable are refused outright. The exception
                // names the type, so a caller can tell this case apart from a failed lookup.
                if (typeof(T) == typeof(MapTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(MapTable));
                }
                if (typeof(T) == typeof(ConfigTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ConfigTable));
                }
                if (typeof(T) == typeof(EventArchiveTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(EventArchiveTable));
                }
                if (typeof(T) == typeof(EventFiredTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(EventFiredTable));
                }
                if (typeof(T) == typeof(KBTable))
                {
                    var pred = pr as Expression<Func<KBTable, bool>>;
                    var obj = dbContext.kbs.Where(pred).FirstOrDefault(); if (obj == null) throw new MyUserException("No object is found");
                    if (FreeLock(obj.record_lock))
                    {
                        // update object
                        try { dbContext.SaveChanges(); } catch (Exception ex) { throw new MyUserException("Failed to release object lock: KBTable. Exception: {0}", ex.Message); }
                    }
                    return;
                }
                if (typeof(T) == typeof(MacroProgramTable))
                {
                    var pred = pr as Expression<Func<MacroProgramTable, bool>>;
                    var obj = dbContext.macroprograms.Where(pred).FirstOrDefault(); if (obj == null) throw new MyUserException("No object is found");
                    if (FreeLock(obj.record_lock))
                    {
                        // update object
                        try { dbContext.SaveChanges(); } catch (Exception ex) { throw new MyUserException("Failed to release object lock: MacroProgramTable. Exception: {0}", ex.Message); }
                    }
                    return;
                }
                if (typeof(T) == typeof(MacroAccountTable))
                {
                    var pred = pr as Expression<Func<MacroAccountTable, bool>>;
                    var obj = dbContext.macroaccounts.Where(pred).FirstOrDefault(); if (obj == null) throw new MyUserException("No object is found");
                    if (FreeLock(obj.record_lock))
                    {
                        // update object
                        try { dbContext.SaveChanges(); } catch (Exception ex) { throw new MyUserException("Failed to release object lock: MacroAccountTable. Exception: {0}", ex.Message); }
                    }
                    return;
                }
                if (typeof(T) == typeof(MacroUserTable))
                {
                    var pred = pr as Expression<Func<MacroUserTable, bool>>;
                    var obj = dbContext.macrousers.Where(pred).FirstOrDefault(); if (obj == null) throw new MyUserException("No object is found");
                    if (FreeLock(obj.record_lock))
                    {
                        // update object
                        try { dbContext.SaveChanges(); } catch (Exception ex) { throw new MyUserException("Failed to release object lock: MacroUserTable. Exception: {0}", ex.Message); }
                    }
                    return;
                }
                if (typeof(T) == typeof(MacroEventIDTable))
                {
                    var pred = pr as Expression<Func<MacroEventIDTable, bool>>;
                    var obj = dbContext.macroeventids.Where(pred).FirstOrDefault(); if (obj == null) throw new MyUserException("No object is found");
                    if (FreeLock(obj.record_lock))
                    {
                        // update object
                        try { dbContext.SaveChanges(); } catch (Exception ex) { throw new MyUserException("Failed to release object lock: MacroEventIDTable. Exception: {0}", ex.Message); }
                    }
                    return;
                }
                // Like the other refused types, this check throws before the context is used for
                // any query.
                if (typeof(T) == typeof(EventOccurTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(EventOccurTable));
                }
                // Reached only when T matched none of the checks above. For example, T =
                // AlertEmailTable is handled by Update but is not listed here.
                throw new MyUserException("Unknown object type: {0}", typeof(T));
            }
        }
    }
}
