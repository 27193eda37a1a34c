/*
 * Loads one record of a known table type by predicate, and can also take the record's lock. Get<T>
 * compares typeof(T) exactly against a fixed list of table types, re-types the predicate to that
 * concrete type, and eager-loads child collections for the tables that have them. It returns the
 * first match or null. Lockable tables pass the record's lock to RequireLock and then persist it
 * at once with SaveChanges on the same context, while the other tables throw when a lock is
 * requested. The context-free overload wraps this in a context of its own, and FreeLock releases a
 * lock held by the current process.
 */
using System;
using System.Linq;
using AAM_DATA;
using AAM_DATA.Models;
using System.Linq.Expressions;
using DrareVel;
using RalriTor.Helper;
using System.Data.SqlClient;
using GarroLia;

namespace AAM_DAL
{
    public static partial class AAM_COPIA
    {
        /// <summary>
        /// Query a business object by predicate
        /// </summary>
        /// <typeparam name="T">Type of the object to query</typeparam>
        /// <param name="context">Database context</param>
        /// <param name="pr">Predicate</param>
        /// <param name="requireLock">Whether the object should be locked.</param>
        /// <returns></returns>
        public static T Get<T>(AAM_DataContext context, Expression<Func<T, bool>> pr, bool requireLock = false) where T : class
        {
            // The type test is exact equality, so a type derived from a listed one matches no
            // branch and falls through to the unknown-type exception at the end.
            if (typeof(T) == typeof(AAMRuntimeStatTable))
            {
                // The as-cast cannot fail here because T is AAMRuntimeStatTable in this branch; it
                // only re-types the expression so that this set's Where accepts it.
                Expression<Func<AAMRuntimeStatTable, bool>> pr2 = pr as Expression<Func<AAMRuntimeStatTable, bool>>;
                // No ordering is applied, so when several records match, the database decides
                // which one comes back.
                var obj = context.aamruntimestats.Where(pr2).FirstOrDefault<AAMRuntimeStatTable>();   //get record or null
                // A missing record returns null before the lock check, so a lock request on this
                // table throws only when a record exists.
                if (obj == null)                                  //not found
                    return null;                                  //immediate return
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", typeof(AAMRuntimeStatTable)); //Programmatic error: requesting lock on an object whose ID is int
                // Inside this branch T is exactly this type, so the as-cast hands back the same
                // object.
                return obj as T;
            }
            // Alert records have a record_lock and so support locking.
            if (typeof(T) == typeof(AlertTable))
            {
                Expression<Func<AlertTable, bool>> pr2 = pr as Expression<Func<AlertTable, bool>>;
                // Only the alert row is loaded; no child collection is included.
                var obj = context.alerts.Where(pr2).FirstOrDefault<AlertTable>();   //get record or null
                if (obj == null)                                  //not found
                    return null;                                  //immediate return
                if (requireLock)
                {
                    // RequireLock receives the loaded record's lock, and the SaveChanges that
                    // follows writes whatever this context tracks, so the lock is stored before
                    // the record is returned.
                    RequireLock(obj.record_lock);
                    try
                    {
                        // With a context supplied by the caller, this also commits any other
                        // pending changes already tracked on that context, not only the lock.
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        // Any failure while saving is rethrown as MyUserException that carries
                        // only ex.Message, not the original exception.
                        throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
                    }
                }
                return obj as T;
            }
            // Event console rows load their keyword, instance and user memo collections in the
            // same query.
            if (typeof(T) == typeof(EventConsoleTable))
            {
                Expression<Func<EventConsoleTable, bool>> pr2 = pr as Expression<Func<EventConsoleTable, bool>>;
									// Include takes navigation property names as strings, so a
									// renamed property shows up only at run time.
									var obj = context.eventconsoles.Include("eventkeywords").Include("eventinstances").Include("eventusermemos").Where(pr2).FirstOrDefault<EventConsoleTable>();   //get record or null
                if (obj == null)                                  //not found
                    return null;                                  //immediate return
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", typeof(EventConsoleTable)); //Programmatic error: requesting lock on an object whose ID is int
                return obj as T;
            }
            // Macro alert records come with their item collection, and they support locking.
            if (typeof(T) == typeof(MacroAlertTable))
            {
                Expression<Func<MacroAlertTable, bool>> pr2 = pr as Expression<Func<MacroAlertTable, bool>>;
                var obj = context.macroalerts.Include("macroalertitems").Where(pr2).FirstOrDefault<MacroAlertTable>();   //get record or null
                if (obj == null)                                  //not found
                    return null;                                  //immediate return
                if (requireLock)
                {
                    RequireLock(obj.record_lock);
                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
                    }
                }
                return obj as T;
            }
            // Same pattern as the macro alert branch: load with the item collection, then lock and
            // save on request.
            if (typeof(T) == typeof(MacroEmailTable))
            {
                Expression<Func<MacroEmailTable, bool>> pr2 = pr as Expression<Func<MacroEmailTable, bool>>;
                var obj = context.macroemails.Include("macroemailitems").Where(pr2).FirstOrDefault<MacroEmailTable>();   //get record or null
                if (obj == null)                                  //not found
                    return null;                                  //immediate return
                if (requireLock)
                {
                    RequireLock(obj.record_lock);
                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
                    }
                }
                return obj as T;
            }
            // Macro SMS records likewise load their items and support locking.
            if (typeof(T) == typeof(MacroSMSTable))
            {
                Expression<Func<MacroSMSTable, bool>> pr2 = pr as Expression<Func<MacroSMSTable, bool>>;
                var obj = context.macrosmss.Include("macrosmsitems").Where(pr2).FirstOrDefault<MacroSMSTable>();   //get record or null
                if (obj == null)                                  //not found
                    return null;                                  //immediate return
                if (requireLock)
                {
                    RequireLock(obj.record_lock);
                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
                    }
                }
                return obj as T;
            }
            // Macro service records load their items and support locking.
            if (typeof(T) == typeof(MacroServiceTable))
            {
                Expression<Func<MacroServiceTable, bool>> pr2 = pr as Expression<Func<MacroServiceTable, bool>>;
                var obj = context.macroservices.Include("macroserviceitems").Where(pr2).FirstOrDefault<MacroServiceTable>();   //get record or null
                if (obj == null)                                  //not found
                    return null;                                  //immediate return
                if (requireLock)
                {
                    RequireLock(obj.record_lock);
                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
                    }
                }
                return obj as T;
            }
            // Only the base map type is handled here; map subtypes are queried through Query<T,
            // TBase>.
            if (typeof(T) == typeof(MapTable))
            {
                Expression<Func<MapTable, bool>> pr2 = pr as Expression<Func<MapTable, bool>>;
                var obj = context.maps.Where(pr2).FirstOrDefault<MapTable>();   //get record or null
                if (obj == null)                                  //not found
                    return null;                                  //immediate return
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", typeof(MapTable)); //Programmatic error: requesting lock on an object whose ID is int
                return obj as T;
            }
            // Config rows have no children and refuse lock requests.
            if (typeof(T) == typeof(ConfigTable))
            {
                Expression<Func<ConfigTable, bool>> pr2 = pr as Expression<Func<ConfigTable, bool>>;
                var obj = context.configs.Where(pr2).FirstOrDefault<ConfigTable>();   //get record or null
                if (obj == null)                                  //not found
                    return null;                                  //immediate return
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", typeof(ConfigTable)); //Programmatic error: requesting lock on an object whose ID is int
                return obj as T;
            }
            // Archive rows are loaded flat, without children, and cannot be locked.
            if (typeof(T) == typeof(EventArchiveTable))
            {
                Expression<Func<EventArchiveTable, bool>> pr2 = pr as Expression<Func<EventArchiveTable, bool>>;
                var obj = context.eventarchives.Where(pr2).FirstOrDefault<EventArchiveTable>();   //get record or null
                if (obj == null)                                  //not found
                    return null;                                  //immediate return
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", typeof(EventArchiveTable)); //Programmatic error: requesting lock on an object whose ID is int
                return obj as T;
            }
            // Fired event rows are loaded flat and cannot be locked.
            if (typeof(T) == typeof(EventFiredTable))
            {
                Expression<Func<EventFiredTable, bool>> pr2 = pr as Expression<Func<EventFiredTable, bool>>;
                var obj = context.eventfireds.Where(pr2).FirstOrDefault<EventFiredTable>();   //get record or null
                if (obj == null)                                  //not found
                    return null;                                  //immediate return
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", typeof(EventFiredTable)); //Programmatic error: requesting lock on an object whose ID is int
                return obj as T;
            }
            // KB records load no child collection but do support locking.
            if (typeof(T) == typeof(KBTable))
            {
                Expression<Func<KBTable, bool>> pr2 = pr as Expression<Func<KBTable, bool>>;
                var obj = context.kbs.Where(pr2).FirstOrDefault<KBTable>();   //get record or null
                if (obj == null)                                  //not found
                    return null;                                  //immediate return
                if (requireLock)
                {
                    // Same lock flow as the alert branch: RequireLock, then SaveChanges, with any
                    // save failure wrapped.
                    RequireLock(obj.record_lock);
                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
                    }
                }
                return obj as T;
            }
            // Macro program records load their items and support locking.
            if (typeof(T) == typeof(MacroProgramTable))
            {
                Expression<Func<MacroProgramTable, bool>> pr2 = pr as Expression<Func<MacroProgramTable, bool>>;
                var obj = context.macroprograms.Include("macroprogramitems").Where(pr2).FirstOrDefault<MacroProgramTable>();   //get record or null
                if (obj == null)                                  //not found
                    return null;                                  //immediate return
                if (requireLock)
                {
                    RequireLock(obj.record_lock);
                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
                    }
                }
                return obj as T;
            }
            // Macro account records load their items and support locking.
            if (typeof(T) == typeof(MacroAccountTable))
            {
                Expression<Func<MacroAccountTable, bool>> pr2 = pr as Expression<Func<MacroAccountTable, bool>>;
                var obj = context.macroaccounts.Include("macroaccountitems").Where(pr2).FirstOrDefault<MacroAccountTable>();   //get record or null
                if (obj == null)                                  //not found
                    return null;                                  //immediate return
                if (requireLock)
                {
                    RequireLock(obj.record_lock);
                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
                    }
                }
                return obj as T;
            }
            // Macro user records, like the macro event ID records below, support locking without
            // loading children.
            if (typeof(T) == typeof(MacroUserTable))
            {
                Expression<Func<MacroUserTable, bool>> pr2 = pr as Expression<Func<MacroUserTable, bool>>;
                var obj = context.macrousers.Where(pr2).FirstOrDefault<MacroUserTable>();   //get record or null
                if (obj == null)                                  //not found
                    return null;                                  //immediate return
                if (requireLock)
                {
                    RequireLock(obj.record_lock);
                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
                    }
                }
                return obj as T;
            }
            if (typeof(T) == typeof(MacroEventIDTable))
            {
                Expression<Func<MacroEventIDTable, bool>> pr2 = pr as Expression<Func<MacroEventIDTable, bool>>;
                var obj = context.macroeventids.Where(pr2).FirstOrDefault<MacroEventIDTable>();   //get record or null
                if (obj == null)                                  //not found
                    return null;                                  //immediate return
                if (requireLock)
                {
                    RequireLock(obj.record_lock);
                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
                    }
                }
                return obj as T;
            }
            // The last listed type is loaded flat and cannot be locked.
            if (typeof(T) == typeof(EventOccurTable))
            {
                Expression<Func<EventOccurTable, bool>> pr2 = pr as Expression<Func<EventOccurTable, bool>>;
                var obj = context.eventoccurs.Where(pr2).FirstOrDefault<EventOccurTable>();   //get record or null
                if (obj == null)                                  //not found
                    return null;                                  //immediate return
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", typeof(EventOccurTable)); //Programmatic error: requesting lock on an object whose ID is int
                return obj as T;
            }
            // Reached for any type not matched above; the message names the requested type.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }   //Get

        /// <summary>
        /// Query a business object by predicate
        /// </summary>
        /// <typeparam name="T">Type of the object to query</typeparam>
        /// <param name="pr">Predicate</param>
        /// <param name="requireLock">Whether the object should be locked.</param>
        /// <returns></returns>
        public static T Get<T>(Expression<Func<T, bool>> pr, bool requireLock = false) where T : class
        {
            // A null audit user is passed, and the context is disposed on return; a requested lock
            // has already been saved by then, so it outlasts the context.
            using (var context = GetDbContext(null))
            {
                return Get<T>(context, pr, requireLock);
            }
        }   //Get

        #region Lock helper
        /// <summary>
        /// Releases a lock only if the current process owns it. Returns false when the lock is
        /// unset or already free and true after marking it free, and throws otherwise. The change
        /// is made on the passed object and is not saved here.
        /// </summary>
        private static bool FreeLock(STLock lck)
        {
            // A missing status counts as free, so nothing is changed and false comes back.
            if (!lck.status.HasValue || lck.status.Value == LockStatus.LOCK_STATUS_FREE)
                return false;
            // Ownership needs all four to match: user name, machine name, user domain and process
            // id. The same user in another process or on another machine does not own the lock.
            if (lck.user == System.Environment.UserName && lck.machine == System.Environment.MachineName && 
                lck.domain == System.Environment.UserDomainName &&
                lck.process_id == System.Diagnostics.Process.GetCurrentProcess().Id)
            {
                // Only the status is reset; the owner fields and the lock time stay as they were.
                lck.status = LockStatus.LOCK_STATUS_FREE;
                return true;
            }
            // A lock that is held by anyone else is reported as stolen, naming the holder and the
            // lock time in UTC, formatted as day, abbreviated month, four-digit year and 24-hour
            // time.
            throw new MyUserException("Object was stolen by {0}\\{1} at workstation {2} (UTC: {3})", lck.domain, lck.user, lck.machine, lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss"));
        }
        #endregion
    }
}
