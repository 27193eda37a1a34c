/*
 * Releases the record lock on one row picked by a caller's predicate, choosing the behaviour at
 * run time from the generic entity type. Only ArchiveRepositoryTable takes part in locking. Its
 * first matching row is loaded and its record_lock is passed to FreeLock, and the context is saved
 * only when that call returns true. Every other type listed here fails with a MyUserException
 * saying the object does not support lock, and any type not listed fails as unknown. The context
 * from GetDbContext is disposed on every exit path, including each thrown exception.
 */
using NorveNex;
using NorveNex.Models;
using DrareVel;
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using log4net;
using Newtonsoft.Json;
using System.Data.Entity;

namespace MivoVio
{
    public static partial class PelvatraSIEM_COPIA
    {
        /// <summary>
        /// The predicate is written against the same type T, and for ArchiveRepositoryTable it is
        /// reused directly as the query filter. The method returns normally only through the
        /// ArchiveRepositoryTable branch, and every other path ends in a throw.
        /// </summary>
        public static void ReleaseLock<T>(Expression<Func<T, bool>> pr) where T : class
        {
            // The using block disposes the context whether the method returns or throws from any
            // of the branches below.
            using (NorveNexContext ctx = GetDbContext(null))
            {
                // Each check compares exact types with ==, so a type derived from a listed table
                // matches none of these checks and falls through to the unknown-type error at the
                // end.
                if (typeof(T) == typeof(ConfigTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ConfigTable));
                }
                if (typeof(T) == typeof(SIEMCompleteRuntimeTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(SIEMCompleteRuntimeTable));
                }
                if (typeof(T) == typeof(ArchiveRepositoryTable))
                {
                    // At this point T is exactly ArchiveRepositoryTable, so the as-cast yields the
                    // same expression object rather than null.
                    Expression<Func<ArchiveRepositoryTable, bool>> prx = pr as Expression<Func<ArchiveRepositoryTable, bool>>;
                    // FirstOrDefault takes only the first matching row, with no ordering applied
                    // before it, so a predicate matching several rows releases only one of them.
                    ArchiveRepositoryTable ce = ctx.archiverepositorys.Where(prx).FirstOrDefault();
                    // A predicate that matches no row is reported to the caller as a user error
                    // rather than being treated as already released.
                    if (ce == null)
                    {
                        throw new MyUserException("No object is found");
                    }
                    // SaveChanges runs only when FreeLock returns true. When it returns false,
                    // nothing is written and the method still returns normally.
                    if (FreeLock(ce.record_lock))
                    {
                        try
                        {
                            ctx.SaveChanges();
                        }
                        catch (Exception e)
                        {
                            // A save failure is rethrown as a MyUserException built from the
                            // original exception's message text, so callers see the same exception
                            // type as for the other errors here.
                            throw new MyUserException("Failed to release object lock: ArchiveRepositoryTable. Exception: {0}", e.Message);
                        }
                    }
                    // This is the only successful exit, and it skips the unsupported-type checks
                    // that follow.
                    return;
                }
                // From here on, each branch rejects its type with the same message format and
                // names the type that was requested.
                if (typeof(T) == typeof(ComplianceLogArchiveTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ComplianceLogArchiveTable));
                }
                if (typeof(T) == typeof(ComplianceHotfixTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ComplianceHotfixTable));
                }
                if (typeof(T) == typeof(ComplianceMSITable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ComplianceMSITable));
                }
                if (typeof(T) == typeof(ComplianceShareAccessTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ComplianceShareAccessTable));
                }
                if (typeof(T) == typeof(ComplianceShareTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ComplianceShareTable));
                }
                if (typeof(T) == typeof(ComplianceAccountManagementTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ComplianceAccountManagementTable));
                }
                if (typeof(T) == typeof(ComplianceComputerManagementTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ComplianceComputerManagementTable));
                }
                if (typeof(T) == typeof(ComplianceDSObjectTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ComplianceDSObjectTable));
                }
                if (typeof(T) == typeof(ComplianceFileSystemTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ComplianceFileSystemTable));
                }
                if (typeof(T) == typeof(ComplianceGroupManagementTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ComplianceGroupManagementTable));
                }
                if (typeof(T) == typeof(ComplianceHostSessionTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ComplianceHostSessionTable));
                }
                if (typeof(T) == typeof(ComplianceKerberosAuthTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ComplianceKerberosAuthTable));
                }
                if (typeof(T) == typeof(ComplianceLogonLogoffTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ComplianceLogonLogoffTable));
                }
                if (typeof(T) == typeof(ComplianceNPSOperationTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ComplianceNPSOperationTable));
                }
                if (typeof(T) == typeof(CompliancePolicyChangeTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(CompliancePolicyChangeTable));
                }
                if (typeof(T) == typeof(ComplianceProcessEventTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ComplianceProcessEventTable));
                }
                if (typeof(T) == typeof(ComplianceSystemEventTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ComplianceSystemEventTable));
                }
                if (typeof(T) == typeof(ComplianceTaskEventTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ComplianceTaskEventTable));
                }
                if (typeof(T) == typeof(PolicyTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(PolicyTable));
                }
                if (typeof(T) == typeof(PerfValueTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(PerfValueTable));
                }
                if (typeof(T) == typeof(WaterMarkTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(WaterMarkTable));
                }
                // Reached for any T not named above, including types derived from the listed
                // tables.
                throw new MyUserException("Unknown object type: {0}", typeof(T));
            }
        }
    }
}
