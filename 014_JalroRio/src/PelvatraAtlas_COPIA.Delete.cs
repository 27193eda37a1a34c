/*
 * Deletes every row that matches a caller-supplied predicate, for one of a fixed set of entity
 * types chosen by comparing T against each known type in turn. Each branch casts the predicate to
 * an expression over that set's element type, loads the matching rows with ToList, marks each one
 * Deleted in the context's change tracker and commits with SaveChanges, returning its count.
 * Derived kinds are narrowed with OfType but keep the base type's predicate, so TBase must name
 * the base type for them. A T with no branch ends in MyUserException instead of a database call.
 */
using QuaroVia;
using QuaroVia.Models;
using DrareVel;
using GarroLia;
using System;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using System.Linq.Expressions;

namespace JalroRio {
    public static partial class PelvatraAtlas_COPIA {
        /// <summary>
        /// Pick TBase by the branch T will hit: EntityTable for the EntityTable subtypes,
        /// OmegaCredentialTable for the credential subtypes, and T itself for the others. For
        /// example, Delete&lt;UnixServerTable, EntityTable&gt;(context, e =&gt; ...) takes the
        /// UnixServerTable branch. If TBase is wrong, the cast gives a null filter, and
        /// Queryable.Where then throws ArgumentNullException. The result is whatever SaveChanges
        /// reports, which is the number of state entries it wrote.
        /// </summary>
        public static int Delete<T, TBase>(QuaroViaContext context, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null) where T : class where TBase : class {
            // The types are matched exactly with ==, so a type derived from a listed one, but not
            // itself listed, falls through to the exception at the end.
            if (typeof(T) == typeof(MonitoringGroupTable)) {
                // The cast goes through object because the compiler will not convert
                // Expression<Func<TBase, bool>> straight to a concrete expression type. The "as"
                // cast yields null instead of throwing when TBase does not match.
                Expression<Func<MonitoringGroupTable, bool>> filter = (object)pr as Expression<Func<MonitoringGroupTable, bool>>;
                // The predicate is translated by LINQ to Entities, so it may only use members the
                // provider can turn into SQL. ToList runs the query in full before any entity's
                // state changes. If nothing matches, the loop is skipped.
                foreach (MonitoringGroupTable item in context.monitoringgroups.Where(filter).ToList()) {
                    // Marking the entry Deleted sends nothing yet. The DELETE for this row is
                    // issued only when SaveChanges runs.
                    context.Entry(item).State = EntityState.Deleted;
                }
                // SaveChanges commits every pending change on this context, not just these
                // deletions. A caller holding other unsaved edits on the same context will see
                // them saved here and counted in the result.
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(OmegaKnownApplicationTable)) {
                Expression<Func<OmegaKnownApplicationTable, bool>> filter = (object)pr as Expression<Func<OmegaKnownApplicationTable, bool>>;
                foreach (OmegaKnownApplicationTable item in context.omegaknownapplications.Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(NetworkGroupTable)) {
                Expression<Func<NetworkGroupTable, bool>> filter = (object)pr as Expression<Func<NetworkGroupTable, bool>>;
                foreach (NetworkGroupTable item in context.networkgroups.Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(EntityTable)) {
                // Querying the base set also returns rows of every EntityTable subtype, so this
                // branch can delete servers, devices and other derived kinds that match the
                // predicate.
                Expression<Func<EntityTable, bool>> filter = (object)pr as Expression<Func<EntityTable, bool>>;
                foreach (EntityTable item in context.entitys.Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(WindowServerTable)) {
                // For subtypes the predicate is still typed over EntityTable, so it can only test
                // members declared on EntityTable, not the subtype's own properties.
                Expression<Func<EntityTable, bool>> filter = (object)pr as Expression<Func<EntityTable, bool>>;
                // OfType limits the rows to this subtype before the filter applies. IQueryable's
                // covariance lets the EntityTable predicate bind to the narrowed query.
                foreach (EntityTable item in context.entitys.OfType<WindowServerTable>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(UnixServerTable)) {
                Expression<Func<EntityTable, bool>> filter = (object)pr as Expression<Func<EntityTable, bool>>;
                foreach (EntityTable item in context.entitys.OfType<UnixServerTable>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(IpDeviceTable)) {
                Expression<Func<EntityTable, bool>> filter = (object)pr as Expression<Func<EntityTable, bool>>;
                // Rows of other EntityTable kinds are left alone here, even when they satisfy the
                // predicate, because OfType has already excluded them.
                foreach (EntityTable item in context.entitys.OfType<IpDeviceTable>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(AS400ServerTable)) {
                Expression<Func<EntityTable, bool>> filter = (object)pr as Expression<Func<EntityTable, bool>>;
                foreach (EntityTable item in context.entitys.OfType<AS400ServerTable>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(XenServerTable)) {
                Expression<Func<EntityTable, bool>> filter = (object)pr as Expression<Func<EntityTable, bool>>;
                foreach (EntityTable item in context.entitys.OfType<XenServerTable>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(WindowClusterTable)) {
                Expression<Func<EntityTable, bool>> filter = (object)pr as Expression<Func<EntityTable, bool>>;
                foreach (EntityTable item in context.entitys.OfType<WindowClusterTable>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(PrinterQueueTable)) {
                Expression<Func<EntityTable, bool>> filter = (object)pr as Expression<Func<EntityTable, bool>>;
                // The pattern is the same as the other subtype branches: narrow the set with
                // OfType, filter, mark Deleted, save, and return the count.
                foreach (EntityTable item in context.entitys.OfType<PrinterQueueTable>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(VMwareObjectTable)) {
                Expression<Func<EntityTable, bool>> filter = (object)pr as Expression<Func<EntityTable, bool>>;
                foreach (EntityTable item in context.entitys.OfType<VMwareObjectTable>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(InternetObjectTable)) {
                Expression<Func<EntityTable, bool>> filter = (object)pr as Expression<Func<EntityTable, bool>>;
                foreach (EntityTable item in context.entitys.OfType<InternetObjectTable>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(GenericObjectTable)) {
                Expression<Func<EntityTable, bool>> filter = (object)pr as Expression<Func<EntityTable, bool>>;
                foreach (EntityTable item in context.entitys.OfType<GenericObjectTable>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(Office365Table)) {
                Expression<Func<EntityTable, bool>> filter = (object)pr as Expression<Func<EntityTable, bool>>;
                foreach (EntityTable item in context.entitys.OfType<Office365Table>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(AzureSQLMITable)) {
                Expression<Func<EntityTable, bool>> filter = (object)pr as Expression<Func<EntityTable, bool>>;
                // Each branch saves and returns at once, so one call affects exactly one type.
                // Deleting several kinds takes several calls, each with its own SaveChanges.
                foreach (EntityTable item in context.entitys.OfType<AzureSQLMITable>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(LinkTable)) {
                Expression<Func<EntityTable, bool>> filter = (object)pr as Expression<Func<EntityTable, bool>>;
                foreach (EntityTable item in context.entitys.OfType<LinkTable>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(EAPTable)) {
                Expression<Func<EntityTable, bool>> filter = (object)pr as Expression<Func<EntityTable, bool>>;
                // The loop variable is typed as EntityTable, not EAPTable. Setting the state needs
                // only the tracked entry, not the subtype's members.
                foreach (EntityTable item in context.entitys.OfType<EAPTable>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(DeviceConfigurationTable)) {
                // DeviceConfigurationTable has its own set and is not queried through a base type,
                // so TBase must be DeviceConfigurationTable itself.
                Expression<Func<DeviceConfigurationTable, bool>> filter = (object)pr as Expression<Func<DeviceConfigurationTable, bool>>;
                foreach (DeviceConfigurationTable item in context.deviceconfigurations.Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(OmegaCredentialTable)) {
                // As with EntityTable, querying the base credential set returns instances of every
                // credential subtype, so matching rows of any credential kind are deleted.
                Expression<Func<OmegaCredentialTable, bool>> filter = (object)pr as Expression<Func<OmegaCredentialTable, bool>>;
                foreach (OmegaCredentialTable item in context.omegacredentials.Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(OmegaCredentialPasswordTable)) {
                // Credential subtypes follow the EntityTable pattern. The predicate must be over
                // OmegaCredentialTable, and OfType selects the single kind to delete.
                Expression<Func<OmegaCredentialTable, bool>> filter = (object)pr as Expression<Func<OmegaCredentialTable, bool>>;
                foreach (OmegaCredentialTable item in context.omegacredentials.OfType<OmegaCredentialPasswordTable>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(OmegaCredentialVMwareTable)) {
                Expression<Func<OmegaCredentialTable, bool>> filter = (object)pr as Expression<Func<OmegaCredentialTable, bool>>;
                foreach (OmegaCredentialTable item in context.omegacredentials.OfType<OmegaCredentialVMwareTable>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(OmegaCredentialXenTable)) {
                Expression<Func<OmegaCredentialTable, bool>> filter = (object)pr as Expression<Func<OmegaCredentialTable, bool>>;
                // Only the predicate and OfType decide what is removed. The optional audit user
                // argument plays no part in the query or the save.
                foreach (OmegaCredentialTable item in context.omegacredentials.OfType<OmegaCredentialXenTable>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(OmegaCredentialAzureTable)) {
                Expression<Func<OmegaCredentialTable, bool>> filter = (object)pr as Expression<Func<OmegaCredentialTable, bool>>;
                foreach (OmegaCredentialTable item in context.omegacredentials.OfType<OmegaCredentialAzureTable>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(OmegaCredentialHyperVTable)) {
                Expression<Func<OmegaCredentialTable, bool>> filter = (object)pr as Expression<Func<OmegaCredentialTable, bool>>;
                foreach (OmegaCredentialTable item in context.omegacredentials.OfType<OmegaCredentialHyperVTable>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(OmegaCredentialSnmpTable)) {
                Expression<Func<OmegaCredentialTable, bool>> filter = (object)pr as Expression<Func<OmegaCredentialTable, bool>>;
                // This branch is the last type checked. Any T that gets past it reaches the
                // exception below.
                foreach (OmegaCredentialTable item in context.omegacredentials.OfType<OmegaCredentialSnmpTable>().Where(filter).ToList()) {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // The exception is thrown before any query runs, so an unlisted T leaves the context
            // and the database untouched.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }
    }
}
