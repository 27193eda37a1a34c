/*
 * Reads rows of one of six table types from a context without caching, optionally filtered, and
 * returns them as a materialized list. The type test on `T` picks the context set, and the
 * predicate is cast to that set's expression type and applied in the query before `ToList`. The
 * overload without a context opens one with no audit user and disposes it once the list is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq.Expressions;

using DrareVel;
using RalriTor;
using GarroLia;

using QuaroVia;
using QuaroVia.Models;
using System.Data.Entity;

using CalleDex;
using FenleRo;
using AlbeLor;

using Newtonsoft.Json;

using QuaroViaContext = QuaroVia.QuaroViaContext;

namespace JalroRio
{
    public static partial class PelvatraAtlas_COPIA
    {

        #region normal Query with no caching

        /// <summary>
        /// Only the six root types are served; subclasses such as `WindowServerTable` reach the
        /// throw, so use `Query&lt;T, TBase&gt;` for them. Because `T` equals the matched type,
        /// each `as` cast succeeds and the result is never null.
        /// </summary>
        public static ICollection<T> Query<T>(QuaroViaContext context, Expression<Func<T, bool>> pr = null) where T : class
        {

            //
            // non-cached main table access
            //

            if (typeof(T) == typeof(MonitoringGroupTable))
            {
                if (pr == null)
                    return context.monitoringgroups.ToList() as ICollection<T>;
                else
                {
                    var prX = pr as Expression<Func<MonitoringGroupTable, bool>>;
                    return context.monitoringgroups.Where(prX).ToList() as ICollection<T>;
                }
            }

            if (typeof(T) == typeof(OmegaKnownApplicationTable))
            {
                if (pr == null)
                    return context.omegaknownapplications.ToList() as ICollection<T>;
                else
                {
                    var prX = pr as Expression<Func<OmegaKnownApplicationTable, bool>>;
                    return context.omegaknownapplications.Where(prX).ToList() as ICollection<T>;
                }
            }

            //
            // tables with child records
            //

            if (typeof(T) == typeof(NetworkGroupTable))
            {
                // Both child collections are loaded eagerly, so they are still filled after the
                // context is disposed. Each `Include` string must match a navigation property
                // name, or Entity Framework throws when the query runs.
                if (pr == null)
                    return context.networkgroups
                        .Include("networkgrouppreferredengines")
                        .Include("networkgroupextendedpropertys")
                        .ToList() as ICollection<T>;
                else
                {
                    var prX = pr as Expression<Func<NetworkGroupTable, bool>>;
                    return context.networkgroups
                        .Include("networkgrouppreferredengines")
                        .Include("networkgroupextendedpropertys")
                        .Where(prX).ToList() as ICollection<T>;
                }
            }

            if (typeof(T) == typeof(EntityTable))
            {
                // The entity set holds every entity subclass that `Add` stores, so this returns
                // all of them together, each as its runtime type.
                if (pr == null)
                    return context.entitys.ToList() as ICollection<T>;
                else
                {
                    var prX = pr as Expression<Func<EntityTable, bool>>;
                    return context.entitys.Where(prX).ToList() as ICollection<T>;
                }
            }

            if (typeof(T) == typeof(DeviceConfigurationTable))
            {
                if (pr == null)
                    return context.deviceconfigurations.ToList() as ICollection<T>;
                else
                {
                    var prX = pr as Expression<Func<DeviceConfigurationTable, bool>>;
                    return context.deviceconfigurations.Where(prX).ToList() as ICollection<T>;
                }
            }

            if (typeof(T) == typeof(OmegaCredentialTable))
            {
                if (pr == null)
                    return context.omegacredentials.ToList() as ICollection<T>;
                else
                {
                    var prX = pr as Expression<Func<OmegaCredentialTable, bool>>;
                    return context.omegacredentials.Where(prX).ToList() as ICollection<T>;
                }
            }

            throw new MyUserException("Unknown object type: {0}", typeof(T));

        }

        /// <summary>
        /// The context is disposed once `ToList` has run, so the returned rows are no longer
        /// tracked by a live context.
        /// </summary>
        public static ICollection<T> Query<T>(Expression<Func<T, bool>> pr = null) where T : class
        {
            using (QuaroViaContext context = GetDbContext(null))
            {
                return Query(context, pr);
            }

        }

        #endregion
    }
}
