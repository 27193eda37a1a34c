/*
 * Reads rows of a named table type, optionally filtered by a predicate written against a base type
 * `TBase`, and returns a materialized list of `T`. Concrete entity and credential subclasses are
 * narrowed with `OfType` in the database query, filtered with the base-typed predicate, then
 * narrowed again in memory so the list's element type is `T`. Root types work as in the
 * single-type `Query`, with the predicate cast to the set's own type. Any other `T` throws
 * `MyUserException`.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using log4net;
using QuaroVia.Models;
using QuaroVia;
using System.Linq.Expressions;


namespace JalroRio
{
    public static partial class PelvatraAtlas_COPIA
    {
        /// <summary>
        /// For root types `TBase` must equal `T`; for entity subclasses it must be `EntityTable`,
        /// and for credential subclasses `OmegaCredentialTable`. If `TBase` does not match, the
        /// `as` cast yields null and `Queryable.Where` throws `ArgumentNullException`; with `pr`
        /// null, `TBase` does not matter. Example: `Query&lt;UnixServerTable,
        /// EntityTable&gt;(context, e =&gt; ...)` filters only Unix rows, with the predicate on
        /// `EntityTable`.
        /// </summary>
        public static ICollection<T> Query<T, TBase>(QuaroViaContext context, Expression<Func<TBase, bool>> pr = null) where T : class
        {
            // Every branch compares the exact type and returns, so the order of these checks does
            // not change which branch a given `T` reaches.
            if (typeof(T) == typeof(MonitoringGroupTable))
            {
                // With no predicate the whole set is read and `pr` is never cast.
                if (pr == null)
                    return context.monitoringgroups.ToList() as ICollection<T>;
                else
                    return context.monitoringgroups.Where(pr as Expression<Func<MonitoringGroupTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaKnownApplicationTable))
            {
                if (pr == null)
                    return context.omegaknownapplications.ToList() as ICollection<T>;
                else
                    return context.omegaknownapplications.Where(pr as Expression<Func<OmegaKnownApplicationTable, bool>>).ToList() as ICollection<T>;
            }
            // The two child collections load eagerly with each group, the same as in the
            // single-type query.
            if (typeof(T) == typeof(NetworkGroupTable))
            {
                if (pr == null)
                    return context.networkgroups.Include("networkgrouppreferredengines").Include("networkgroupextendedpropertys").ToList() as ICollection<T>;
                else
                    return context.networkgroups.Include("networkgrouppreferredengines").Include("networkgroupextendedpropertys").Where(pr as Expression<Func<NetworkGroupTable, bool>>).ToList() as ICollection<T>;
            }

            // `EntityTable` returns every entity subclass together, and its predicate is typed on
            // `EntityTable` itself.
            if (typeof(T) == typeof(EntityTable))
            {
                if (pr == null)
                    return context.entitys.ToList() as ICollection<T>;
                else
                    return context.entitys.Where(pr as Expression<Func<EntityTable, bool>>).ToList() as ICollection<T>;
            }

            // Type flow with a predicate: `OfType<WindowServerTable>()` gives
            // `IQueryable<WindowServerTable>`, which `Where` accepts as `IQueryable<EntityTable>`
            // through covariance, so the filtered query is typed `EntityTable`. The filter still
            // runs in SQL, and `AsEnumerable().OfType<WindowServerTable>()` then retypes the rows
            // in memory. Without that second `OfType`, `ToList` would build a `List<EntityTable>`,
            // `as ICollection<T>` would yield null, and the caller would receive null instead of
            // rows.
            if (typeof(T) == typeof(WindowServerTable))
            {
                // Without a predicate, `OfType` alone narrows in SQL, so the list already has
                // element type `WindowServerTable` and needs no in-memory step.
                if (pr == null)
                    return context.entitys.OfType<WindowServerTable>().ToList() as ICollection<T>;
                else
                    return context.entitys.OfType<WindowServerTable>().Where(pr as Expression<Func<EntityTable, bool>>).AsEnumerable().OfType<WindowServerTable>().ToList() as ICollection<T>;
            }

            // Every entity subclass branch below repeats this pattern, so a new subclass needs its
            // own branch with both `OfType` calls.
            if (typeof(T) == typeof(UnixServerTable))
            {
                if (pr == null)
                    return context.entitys.OfType<UnixServerTable>().ToList() as ICollection<T>;
                else
                    return context.entitys.OfType<UnixServerTable>().Where(pr as Expression<Func<EntityTable, bool>>).AsEnumerable().OfType<UnixServerTable>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(IpDeviceTable))
            {
                if (pr == null)
                    return context.entitys.OfType<IpDeviceTable>().ToList() as ICollection<T>;
                else
                    return context.entitys.OfType<IpDeviceTable>().Where(pr as Expression<Func<EntityTable, bool>>).AsEnumerable().OfType<IpDeviceTable>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(AS400ServerTable))
            {
                if (pr == null)
                    return context.entitys.OfType<AS400ServerTable>().ToList() as ICollection<T>;
                else
                    return context.entitys.OfType<AS400ServerTable>().Where(pr as Expression<Func<EntityTable, bool>>).AsEnumerable().OfType<AS400ServerTable>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(XenServerTable))
            {
                if (pr == null)
                    return context.entitys.OfType<XenServerTable>().ToList() as ICollection<T>;
                else
                    return context.entitys.OfType<XenServerTable>().Where(pr as Expression<Func<EntityTable, bool>>).AsEnumerable().OfType<XenServerTable>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(WindowClusterTable))
            {
                if (pr == null)
                    return context.entitys.OfType<WindowClusterTable>().ToList() as ICollection<T>;
                else
                    return context.entitys.OfType<WindowClusterTable>().Where(pr as Expression<Func<EntityTable, bool>>).AsEnumerable().OfType<WindowClusterTable>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(PrinterQueueTable))
            {
                if (pr == null)
                    return context.entitys.OfType<PrinterQueueTable>().ToList() as ICollection<T>;
                else
                    return context.entitys.OfType<PrinterQueueTable>().Where(pr as Expression<Func<EntityTable, bool>>).AsEnumerable().OfType<PrinterQueueTable>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(VMwareObjectTable))
            {
                if (pr == null)
                    return context.entitys.OfType<VMwareObjectTable>().ToList() as ICollection<T>;
                else
                    return context.entitys.OfType<VMwareObjectTable>().Where(pr as Expression<Func<EntityTable, bool>>).AsEnumerable().OfType<VMwareObjectTable>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(InternetObjectTable))
            {
                if (pr == null)
                    return context.entitys.OfType<InternetObjectTable>().ToList() as ICollection<T>;
                else
                    return context.entitys.OfType<InternetObjectTable>().Where(pr as Expression<Func<EntityTable, bool>>).AsEnumerable().OfType<InternetObjectTable>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(GenericObjectTable))
            {
                if (pr == null)
                    return context.entitys.OfType<GenericObjectTable>().ToList() as ICollection<T>;
                else
                    return context.entitys.OfType<GenericObjectTable>().Where(pr as Expression<Func<EntityTable, bool>>).AsEnumerable().OfType<GenericObjectTable>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(Office365Table))
            {
                if (pr == null)
                    return context.entitys.OfType<Office365Table>().ToList() as ICollection<T>;
                else
                    return context.entitys.OfType<Office365Table>().Where(pr as Expression<Func<EntityTable, bool>>).AsEnumerable().OfType<Office365Table>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(AzureSQLMITable))
            {
                if (pr == null)
                    return context.entitys.OfType<AzureSQLMITable>().ToList() as ICollection<T>;
                else
                    return context.entitys.OfType<AzureSQLMITable>().Where(pr as Expression<Func<EntityTable, bool>>).AsEnumerable().OfType<AzureSQLMITable>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(LinkTable))
            {
                if (pr == null)
                    return context.entitys.OfType<LinkTable>().ToList() as ICollection<T>;
                else
                    return context.entitys.OfType<LinkTable>().Where(pr as Expression<Func<EntityTable, bool>>).AsEnumerable().OfType<LinkTable>().ToList() as ICollection<T>;
            }

            if(typeof(T) == typeof(EAPTable))
            {
                if (pr == null)
                    return context.entitys.OfType<EAPTable>().ToList() as ICollection<T>;
                else
                    return context.entitys.OfType<EAPTable>().Where(pr as Expression<Func<EntityTable, bool>>).AsEnumerable().OfType<EAPTable>().ToList() as ICollection<T>;
            }

            // `DeviceConfigurationTable` and `OmegaCredentialTable` are root sets, so their
            // predicate must be typed on the class itself.
            if(typeof(T) == typeof(DeviceConfigurationTable))
            {
                if (pr == null)
                    return context.deviceconfigurations.ToList() as ICollection<T>;
                else
                    return context.deviceconfigurations.Where(pr as Expression<Func<DeviceConfigurationTable, bool>>).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(OmegaCredentialTable))
            {
                // Reading the credential root set returns every credential subclass together.
                if (pr == null)
                    return context.omegacredentials.ToList() as ICollection<T>;
                else
                    return context.omegacredentials.Where(pr as Expression<Func<OmegaCredentialTable, bool>>).ToList() as ICollection<T>;
            }

            // Credential subclasses follow the entity pattern, narrowed from `omegacredentials`. A
            // predicate typed on the subclass instead of `OmegaCredentialTable` makes the cast
            // yield null, and `Where` then throws.
            if (typeof(T) == typeof(OmegaCredentialPasswordTable))
            {
                if (pr == null)
                    return context.omegacredentials.OfType<OmegaCredentialPasswordTable>().ToList() as ICollection<T>;
                else
                    return context.omegacredentials.OfType<OmegaCredentialPasswordTable>().Where(pr as Expression<Func<OmegaCredentialTable, bool>>).AsEnumerable().OfType<OmegaCredentialPasswordTable>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(OmegaCredentialVMwareTable))
            {
                if (pr == null)
                    return context.omegacredentials.OfType<OmegaCredentialVMwareTable>().ToList() as ICollection<T>;
                else
                    return context.omegacredentials.OfType<OmegaCredentialVMwareTable>().Where(pr as Expression<Func<OmegaCredentialTable, bool>>).AsEnumerable().OfType<OmegaCredentialVMwareTable>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(OmegaCredentialXenTable))
            {
                if (pr == null)
                    return context.omegacredentials.OfType<OmegaCredentialXenTable>().ToList() as ICollection<T>;
                else
                    return context.omegacredentials.OfType<OmegaCredentialXenTable>().Where(pr as Expression<Func<OmegaCredentialTable, bool>>).AsEnumerable().OfType<OmegaCredentialXenTable>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(OmegaCredentialAzureTable))
            {
                if (pr == null)
                    return context.omegacredentials.OfType<OmegaCredentialAzureTable>().ToList() as ICollection<T>;
                else
                    return context.omegacredentials.OfType<OmegaCredentialAzureTable>().Where(pr as Expression<Func<OmegaCredentialTable, bool>>).AsEnumerable().OfType<OmegaCredentialAzureTable>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(OmegaCredentialHyperVTable))
            {
                if (pr == null)
                    return context.omegacredentials.OfType<OmegaCredentialHyperVTable>().ToList() as ICollection<T>;
                else
                    return context.omegacredentials.OfType<OmegaCredentialHyperVTable>().Where(pr as Expression<Func<OmegaCredentialTable, bool>>).AsEnumerable().OfType<OmegaCredentialHyperVTable>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(OmegaCredentialSnmpTable))
            {
                if (pr == null)
                    return context.omegacredentials.OfType<OmegaCredentialSnmpTable>().ToList() as ICollection<T>;
                else
                    return context.omegacredentials.OfType<OmegaCredentialSnmpTable>().Where(pr as Expression<Func<OmegaCredentialTable, bool>>).AsEnumerable().OfType<OmegaCredentialSnmpTable>().ToList() as ICollection<T>;
            }

            // `T` is not one of the listed types here, and nothing has been read from the
            // database.
            throw new DrareVel.MyUserException("Unknown object type: {0}", typeof(T));
        }
    }
}
