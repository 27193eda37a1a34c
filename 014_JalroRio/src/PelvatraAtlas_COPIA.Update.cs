/*
 * Applies a caller-supplied edit to every row of one table type that matches a predicate, then
 * restamps each row and saves it. Update<T, TBase> picks a branch by comparing typeof(T) with a
 * fixed list of model types. Each branch casts the predicate to that branch's expression type,
 * queries the matching context set (narrowed with OfType for subtypes) and loads the results into
 * a list. For each row it calls func, reinitializes the record header with the audit user and the
 * mtime flag, stores a fresh checksum, and calls SaveChanges. Rows are therefore committed one at
 * a time, and the returned count is the sum of those saves; a type outside the list throws
 * MyUserException.
 */
using System;
using System.Data;
using System.Data.Entity.Migrations;
using System.Data.SqlClient;
using System.Linq;

using DrareVel;

using QuaroVia;
using QuaroVia.Models;

using GarroLia;

using log4net;
using System.Data.Linq;

using D = QuaroVia;
using DM = QuaroVia.Models;

namespace JalroRio
	{
	public static partial class PelvatraAtlas_COPIA
		{
		#region Generics

		/// <summary>
		/// TBase is the element type the predicate is written against. It equals T for monitoring
		/// groups, known applications, network groups, device configurations and the two base
		/// tables. It is EntityTable for every entity subtype and OmegaCredentialTable for every
		/// credential subtype. If pr is not an expression over that type, the as-cast in the branch
		/// yields null and Queryable.Where throws ArgumentNullException. When nothing matches, the
		/// loop never runs and the method returns 0.
		/// </summary>
		public static int Update<T, TBase>(QuaroViaContext context, ProcessData<T> func,
	System.Linq.Expressions.Expression<System.Func<TBase, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
			where T : class
			where TBase : class
			{
			// Accumulates the counts returned by each per-row SaveChanges; for example, three
			// matching rows that each write one state entry give 3.
			int ret = 0;

			if (typeof(T) == typeof(MonitoringGroupTable))
				{
				// An as-cast, not a conversion: it yields a usable predicate only when TBase is
				// MonitoringGroupTable, and otherwise leaves predicator null.
				System.Linq.Expressions.Expression<Func<MonitoringGroupTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<MonitoringGroupTable, bool>>;

				// ToList runs the query to completion before the loop starts, so func and
				// SaveChanges run while no query is still being read through the same context.
				foreach (var member in context.monitoringgroups.Where(predicator).ToList())
					{
					// In this branch T is the row's own type, so the cast always succeeds; func
					// makes its edits through the same context that saves them a few lines later.
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					// The header is initialized after func, so whatever func changed is already in
					// place before the checksum below is computed.
					hder.Initialize(false, auditUser, bNoUpdateMTime);

					// The checksum is taken last, over the row as func and the header step left
					// it.
					hder.md5_checksum = member.calculateCheckSum();

					// Saving inside the loop commits each row separately. If a later row's save
					// throws, the rows already saved stay written, and the exception propagates
					// without the method returning a count.
					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(OmegaKnownApplicationTable))
				{
				System.Linq.Expressions.Expression<Func<OmegaKnownApplicationTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<OmegaKnownApplicationTable, bool>>;

				// Known applications follow the same sequence as monitoring groups: typed
				// predicate, materialized list, edit, restamp, checksum, save per row.
				foreach (var member in context.omegaknownapplications.Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = member.calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(NetworkGroupTable))
				{
				System.Linq.Expressions.Expression<Func<NetworkGroupTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<NetworkGroupTable, bool>>;

				// Both child collections are loaded together with each group, so they are already
				// present when func and calculateCheckSum run on that group.
				foreach (var member in context.networkgroups.Include("networkgrouppreferredengines").Include("networkgroupextendedpropertys").Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = member.calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(EntityTable))
				{
				// For the base EntityTable branch, T, TBase and the predicate type must all be
				// EntityTable.
				System.Linq.Expressions.Expression<Func<EntityTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<EntityTable, bool>>;

				// Queries the whole entity set, so rows of any entity subtype can match the
				// predicate.
				foreach (var member in context.entitys.Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					// Rows from the base set have mixed runtime types, so the checksum method is
					// chosen by testing the row against each subtype in turn, and the first match
					// wins. A row that is none of the fourteen listed types gets no new
					// md5_checksum here.
					if (member as WindowServerTable != null)
						hder.md5_checksum = (member as WindowServerTable).calculateCheckSum();
					else if (member as UnixServerTable != null)
						hder.md5_checksum = (member as UnixServerTable).calculateCheckSum();
					else if (member as IpDeviceTable != null)
						hder.md5_checksum = (member as IpDeviceTable).calculateCheckSum();
					else if (member as AS400ServerTable != null)
						hder.md5_checksum = (member as AS400ServerTable).calculateCheckSum();
					else if (member as XenServerTable != null)
						hder.md5_checksum = (member as XenServerTable).calculateCheckSum();
					else if (member as WindowClusterTable != null)
						hder.md5_checksum = (member as WindowClusterTable).calculateCheckSum();
					else if (member as PrinterQueueTable != null)
						hder.md5_checksum = (member as PrinterQueueTable).calculateCheckSum();
					else if (member as VMwareObjectTable != null)
						hder.md5_checksum = (member as VMwareObjectTable).calculateCheckSum();
					else if (member as InternetObjectTable != null)
						hder.md5_checksum = (member as InternetObjectTable).calculateCheckSum();
					else if (member as GenericObjectTable != null)
						hder.md5_checksum = (member as GenericObjectTable).calculateCheckSum();
					else if (member as Office365Table != null)
						hder.md5_checksum = (member as Office365Table).calculateCheckSum();
					else if (member as AzureSQLMITable != null)
						hder.md5_checksum = (member as AzureSQLMITable).calculateCheckSum();
					else if (member as LinkTable != null)
						hder.md5_checksum = (member as LinkTable).calculateCheckSum();
					else if (member as EAPTable != null)
						hder.md5_checksum = (member as EAPTable).calculateCheckSum();


					ret += context.SaveChanges();
					}
				return ret;

				}
			else if (typeof(T) == typeof(WindowServerTable))
				{
				// Subtype branches take a predicate over EntityTable rather than over the subtype,
				// so TBase must be EntityTable here.
				System.Linq.Expressions.Expression<Func<EntityTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<EntityTable, bool>>;

				// OfType restricts the rows to this subtype, but Where with an EntityTable
				// predicate widens the query back to EntityTable. As a result, member is
				// statically an EntityTable, which is why the checksum line casts it back.
				foreach (var member in context.entitys.OfType<WindowServerTable>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					// This cast cannot produce null, because OfType above guarantees every row is
					// a WindowServerTable.
					hder.md5_checksum = (member as WindowServerTable).calculateCheckSum();

					ret += context.SaveChanges();
					}

				return ret;
				}
			else if (typeof(T) == typeof(UnixServerTable))
				{
				System.Linq.Expressions.Expression<Func<EntityTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<EntityTable, bool>>;

				foreach (var member in context.entitys.OfType<UnixServerTable>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = (member as UnixServerTable).calculateCheckSum();

					ret += context.SaveChanges();
					}

				return ret;
				}
			else if (typeof(T) == typeof(IpDeviceTable))
				{
				// This branch has the same shape as the WindowServerTable branch; only the OfType
				// filter and the checksum cast differ.
				System.Linq.Expressions.Expression<Func<EntityTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<EntityTable, bool>>;

				foreach (var member in context.entitys.OfType<IpDeviceTable>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = (member as IpDeviceTable).calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(AS400ServerTable))
				{
				System.Linq.Expressions.Expression<Func<EntityTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<EntityTable, bool>>;

				foreach (var member in context.entitys.OfType<AS400ServerTable>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = (member as AS400ServerTable).calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(XenServerTable))
				{
				System.Linq.Expressions.Expression<Func<EntityTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<EntityTable, bool>>;

				foreach (var member in context.entitys.OfType<XenServerTable>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = (member as XenServerTable).calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(WindowClusterTable))
				{
				System.Linq.Expressions.Expression<Func<EntityTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<EntityTable, bool>>;

				foreach (var member in context.entitys.OfType<WindowClusterTable>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = (member as WindowClusterTable).calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(PrinterQueueTable))
				{
				System.Linq.Expressions.Expression<Func<EntityTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<EntityTable, bool>>;

				foreach (var member in context.entitys.OfType<PrinterQueueTable>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = (member as PrinterQueueTable).calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(VMwareObjectTable))
				{
				System.Linq.Expressions.Expression<Func<EntityTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<EntityTable, bool>>;

				foreach (var member in context.entitys.OfType<VMwareObjectTable>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = (member as VMwareObjectTable).calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(InternetObjectTable))
				{
				System.Linq.Expressions.Expression<Func<EntityTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<EntityTable, bool>>;

				foreach (var member in context.entitys.OfType<InternetObjectTable>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = (member as InternetObjectTable).calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(GenericObjectTable))
				{
				System.Linq.Expressions.Expression<Func<EntityTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<EntityTable, bool>>;

				foreach (var member in context.entitys.OfType<GenericObjectTable>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = (member as GenericObjectTable).calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(Office365Table))
				{
				System.Linq.Expressions.Expression<Func<EntityTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<EntityTable, bool>>;

				foreach (var member in context.entitys.OfType<Office365Table>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = (member as Office365Table).calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(AzureSQLMITable))
				{
				System.Linq.Expressions.Expression<Func<EntityTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<EntityTable, bool>>;

				foreach (var member in context.entitys.OfType<AzureSQLMITable>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = (member as AzureSQLMITable).calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(LinkTable))
				{
				System.Linq.Expressions.Expression<Func<EntityTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<EntityTable, bool>>;

				foreach (var member in context.entitys.OfType<LinkTable>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = (member as LinkTable).calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(EAPTable))
				{
				System.Linq.Expressions.Expression<Func<EntityTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<EntityTable, bool>>;

				foreach (var member in context.entitys.OfType<EAPTable>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = (member as EAPTable).calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}

			else if (typeof(T) == typeof(DeviceConfigurationTable))
				{
				System.Linq.Expressions.Expression<Func<DeviceConfigurationTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<DeviceConfigurationTable, bool>>;

				foreach (var member in context.deviceconfigurations.Where(predicator).ToList())
					{
					func(context, member as T);

					// Unlike every other branch, this one performs no header initialization and no
					// checksum; only the changes made by func are saved.
					ret += context.SaveChanges();
					}
				return ret;
				}

			else if (typeof(T) == typeof(OmegaCredentialTable))
				{
				// Passing a predicate over a credential subtype here fails the cast; the base
				// branch needs one written against OmegaCredentialTable.
				System.Linq.Expressions.Expression<Func<OmegaCredentialTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<OmegaCredentialTable, bool>>;

				foreach (var member in context.omegacredentials.Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					// Credentials are dispatched like entities: the first matching subtype
					// supplies the checksum. A credential of none of the six listed types gets no
					// new md5_checksum.
					if (member as OmegaCredentialPasswordTable != null)
						hder.md5_checksum = (member as OmegaCredentialPasswordTable).calculateCheckSum();
					else if (member as OmegaCredentialVMwareTable != null)
						hder.md5_checksum = (member as OmegaCredentialVMwareTable).calculateCheckSum();
					else if (member as OmegaCredentialXenTable != null)
						hder.md5_checksum = (member as OmegaCredentialXenTable).calculateCheckSum();
					else if (member as OmegaCredentialAzureTable != null)
						hder.md5_checksum = (member as OmegaCredentialAzureTable).calculateCheckSum();
					else if (member as OmegaCredentialHyperVTable != null)
						hder.md5_checksum = (member as OmegaCredentialHyperVTable).calculateCheckSum();
					else if (member as OmegaCredentialSnmpTable != null)
						hder.md5_checksum = (member as OmegaCredentialSnmpTable).calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(OmegaCredentialPasswordTable))
				{
				// As with entity subtypes, the predicate is over OmegaCredentialTable, and OfType
				// keeps only the password credentials.
				System.Linq.Expressions.Expression<Func<OmegaCredentialTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<OmegaCredentialTable, bool>>;

				foreach (var member in context.omegacredentials.OfType<OmegaCredentialPasswordTable>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = (member as OmegaCredentialPasswordTable).calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(OmegaCredentialVMwareTable))
				{
				System.Linq.Expressions.Expression<Func<OmegaCredentialTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<OmegaCredentialTable, bool>>;

				foreach (var member in context.omegacredentials.OfType<OmegaCredentialVMwareTable>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = (member as OmegaCredentialVMwareTable).calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(OmegaCredentialXenTable))
				{
				System.Linq.Expressions.Expression<Func<OmegaCredentialTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<OmegaCredentialTable, bool>>;

				foreach (var member in context.omegacredentials.OfType<OmegaCredentialXenTable>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = (member as OmegaCredentialXenTable).calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(OmegaCredentialAzureTable))
				{
				System.Linq.Expressions.Expression<Func<OmegaCredentialTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<OmegaCredentialTable, bool>>;

				foreach (var member in context.omegacredentials.OfType<OmegaCredentialAzureTable>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = (member as OmegaCredentialAzureTable).calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(OmegaCredentialHyperVTable))
				{
				System.Linq.Expressions.Expression<Func<OmegaCredentialTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<OmegaCredentialTable, bool>>;

				foreach (var member in context.omegacredentials.OfType<OmegaCredentialHyperVTable>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = (member as OmegaCredentialHyperVTable).calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}
			else if (typeof(T) == typeof(OmegaCredentialSnmpTable))
				{
				// This is the last recognised type. Any T not listed falls through to the
				// MyUserException below before a query is built.
				System.Linq.Expressions.Expression<Func<OmegaCredentialTable, bool>> predicator = pr as System.Linq.Expressions.Expression<Func<OmegaCredentialTable, bool>>;

				foreach (var member in context.omegacredentials.OfType<OmegaCredentialSnmpTable>().Where(predicator).ToList())
					{
					func(context, member as T);

					RalriTor.Helper.STHeader hder = member.record_header;

					hder.Initialize(false, auditUser, bNoUpdateMTime);

					hder.md5_checksum = (member as OmegaCredentialSnmpTable).calculateCheckSum();

					ret += context.SaveChanges();
					}
				return ret;
				}

			else
				throw new MyUserException ("Unknown object type: {0}", typeof(T));
			}
		#endregion

		}
	}
