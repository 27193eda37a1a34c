/*
 * Inserts one new record of a known table type into a database context, saves at once and returns
 * the `SaveChanges` count. The caller's object receives a fresh uuid. For every type except
 * `DeviceConfigurationTable`, its `record_header` is then initialized with the audit user and an
 * md5 checksum is stored, in that order. Dispatch is on the exact generic argument `T`. The
 * overloads without a context open one, delegate to the context overload and dispose the context
 * when the call returns.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using GarroLia;
using DrareVel;
using QuaroVia;
using QuaroVia.Models;

namespace JalroRio {
	public static partial class PelvatraAtlas_COPIA {



		#region Query
		// instanziate database context because you want to use a database.
		public static ICollection<T> Query<T, TBase>(Expression<Func<TBase, bool>> pr = null) where T : class {
			// The inner query builds its list with `ToList` before this using block disposes the
			// context.
			using(QuaroViaContext context = GetDbContext()) {
				return Query<T, TBase>(context, pr);
			}
		}
		#endregion

		/// <summary>
		/// `typeof(T)` is compared exactly, so `Add&lt;EntityTable&gt;` with a `WindowServerTable`
		/// object throws instead of matching the subtype; `T` must be the concrete class. The cast
		/// after each test cannot fail, but a null `data` throws `NullReferenceException` at the
		/// uuid assignment. Any uuid already on `data` is replaced.
		/// </summary>
		public static int Add<T>(QuaroViaContext context, T data, DbAuditUser auditUser = null) {
			if(typeof(T) == typeof(MonitoringGroupTable)) {
				var mhg = data as MonitoringGroupTable;
				mhg.uuid = Guid.NewGuid();
				mhg.record_header.Initialize(true, auditUser);
				// The checksum is computed only after the uuid and header are assigned, so it sees
				// the record as it will be stored.
				mhg.record_header.md5_checksum = mhg.calculateCheckSum();
				context.monitoringgroups.Add(mhg);
				// `SaveChanges` writes everything the context tracks, not just this record. On a
				// shared context, earlier pending changes are committed here as well, and the
				// returned count includes them.
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(OmegaKnownApplicationTable)) {
				var omegaknownapplication = data as OmegaKnownApplicationTable;
				omegaknownapplication.uuid = Guid.NewGuid();
				omegaknownapplication.record_header.Initialize(true, auditUser);
				omegaknownapplication.record_header.md5_checksum = omegaknownapplication.calculateCheckSum();
				context.omegaknownapplications.Add(omegaknownapplication);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(NetworkGroupTable)) {
				var networkgroup = data as NetworkGroupTable;
				networkgroup.uuid = Guid.NewGuid();
				networkgroup.record_header.Initialize(true, auditUser);
				networkgroup.record_header.md5_checksum = networkgroup.calculateCheckSum();
				context.networkgroups.Add(networkgroup);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(WindowServerTable)) {
				var ws = data as WindowServerTable;
				ws.uuid = Guid.NewGuid();
				ws.record_header.Initialize(true, auditUser);
				ws.record_header.md5_checksum = ws.calculateCheckSum();
				// Servers, devices, objects, cloud items and links all go into the same `entitys`
				// set; the object's runtime class is what tells them apart there.
				context.entitys.Add(ws);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(UnixServerTable)) {
				var us = data as UnixServerTable;
				us.uuid = Guid.NewGuid();
				us.record_header.Initialize(true, auditUser);
				us.record_header.md5_checksum = us.calculateCheckSum();
				context.entitys.Add(us);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(IpDeviceTable)) {
				var ipd = data as IpDeviceTable;
				ipd.uuid = Guid.NewGuid();
				ipd.record_header.Initialize(true, auditUser);
				ipd.record_header.md5_checksum = ipd.calculateCheckSum();
				context.entitys.Add(ipd);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(AS400ServerTable)) {
				var as400s = data as AS400ServerTable;
				as400s.uuid = Guid.NewGuid();
				as400s.record_header.Initialize(true, auditUser);
				as400s.record_header.md5_checksum = as400s.calculateCheckSum();
				context.entitys.Add(as400s);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(XenServerTable)) {
				var xs = data as XenServerTable;
				xs.uuid = Guid.NewGuid();
				xs.record_header.Initialize(true, auditUser);
				xs.record_header.md5_checksum = xs.calculateCheckSum();
				context.entitys.Add(xs);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(WindowClusterTable)) {
				var wc = data as WindowClusterTable;
				wc.uuid = Guid.NewGuid();
				wc.record_header.Initialize(true, auditUser);
				wc.record_header.md5_checksum = wc.calculateCheckSum();
				context.entitys.Add(wc);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(PrinterQueueTable)) {
				var pq = data as PrinterQueueTable;
				pq.uuid = Guid.NewGuid();
				pq.record_header.Initialize(true, auditUser);
				pq.record_header.md5_checksum = pq.calculateCheckSum();
				context.entitys.Add(pq);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(VMwareObjectTable)) {
				var vmware = data as VMwareObjectTable;
				vmware.uuid = Guid.NewGuid();
				vmware.record_header.Initialize(true, auditUser);
				vmware.record_header.md5_checksum = vmware.calculateCheckSum();
				context.entitys.Add(vmware);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(InternetObjectTable)) {
				var io = data as InternetObjectTable;
				io.uuid = Guid.NewGuid();
				io.record_header.Initialize(true, auditUser);
				io.record_header.md5_checksum = io.calculateCheckSum();
				context.entitys.Add(io);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(GenericObjectTable)) {
				var go = data as GenericObjectTable;
				go.uuid = Guid.NewGuid();
				go.record_header.Initialize(true, auditUser);
				go.record_header.md5_checksum = go.calculateCheckSum();
				context.entitys.Add(go);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(Office365Table)) {
				var go = data as Office365Table;
				go.uuid = Guid.NewGuid();
				go.record_header.Initialize(true, auditUser);
				go.record_header.md5_checksum = go.calculateCheckSum();
				context.entitys.Add(go);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(AzureSQLMITable)) {
				var azMI = data as AzureSQLMITable;
				azMI.uuid = Guid.NewGuid();
				// `AzureSQLMITable` and `LinkTable` pass `false` as a third argument to
				// `Initialize`, unlike the other types; keep that argument when editing these two
				// branches.
				azMI.record_header.Initialize(true, auditUser, false);
				azMI.record_header.md5_checksum = azMI.calculateCheckSum();
				context.entitys.Add(azMI);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(LinkTable)) {
				var link = data as LinkTable;
				link.uuid = Guid.NewGuid();
				link.record_header.Initialize(true, auditUser, false);
				link.record_header.md5_checksum = link.calculateCheckSum();
				context.entitys.Add(link);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(EAPTable)) {
				var idp = data as EAPTable;
				idp.uuid = Guid.NewGuid();
				idp.record_header.Initialize(true, auditUser);
				idp.record_header.md5_checksum = idp.calculateCheckSum();
				context.entitys.Add(idp);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(DeviceConfigurationTable)) {
				var dp = data as DeviceConfigurationTable;
				// `DeviceConfigurationTable` receives only a new uuid; its record header is not
				// initialized and no checksum is set.
				dp.uuid = Guid.NewGuid();
				context.deviceconfigurations.Add(dp);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(OmegaCredentialPasswordTable)) {
				var omegac = data as OmegaCredentialPasswordTable;
				omegac.uuid = Guid.NewGuid();
				omegac.record_header.Initialize(true, auditUser);
				omegac.record_header.md5_checksum = omegac.calculateCheckSum();
				// Every credential variant is added to the shared `omegacredentials` set.
				context.omegacredentials.Add(omegac);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(OmegaCredentialVMwareTable)) {
				var omegac = data as OmegaCredentialVMwareTable;
				omegac.uuid = Guid.NewGuid();
				omegac.record_header.Initialize(true, auditUser);
				omegac.record_header.md5_checksum = omegac.calculateCheckSum();
				context.omegacredentials.Add(omegac);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(OmegaCredentialXenTable)) {
				var omegac = data as OmegaCredentialXenTable;
				omegac.uuid = Guid.NewGuid();
				omegac.record_header.Initialize(true, auditUser);
				omegac.record_header.md5_checksum = omegac.calculateCheckSum();
				context.omegacredentials.Add(omegac);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(OmegaCredentialAzureTable)) {
				var omegac = data as OmegaCredentialAzureTable;
				omegac.uuid = Guid.NewGuid();
				omegac.record_header.Initialize(true, auditUser);
				omegac.record_header.md5_checksum = omegac.calculateCheckSum();
				context.omegacredentials.Add(omegac);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(OmegaCredentialHyperVTable)) {
				var omegac = data as OmegaCredentialHyperVTable;
				omegac.uuid = Guid.NewGuid();
				omegac.record_header.Initialize(true, auditUser);
				omegac.record_header.md5_checksum = omegac.calculateCheckSum();
				context.omegacredentials.Add(omegac);
				return context.SaveChanges();
			}
			if (typeof(T) == typeof(OmegaCredentialSnmpTable)) {
				var omegac = data as OmegaCredentialSnmpTable;
				omegac.uuid = Guid.NewGuid();
				omegac.record_header.Initialize(true, auditUser);
				omegac.record_header.md5_checksum = omegac.calculateCheckSum();
				context.omegacredentials.Add(omegac);
				return context.SaveChanges();
			}
			// Any `T` not listed above, including base classes such as `EntityTable`, reaches this
			// throw before anything has been added to the context.
			throw new MyUserException("Unknown object type: {0}", typeof(T));
		}
		/// <summary>
		/// Opens a context bound to `auditUser`, adds and saves there with the same audit user, and
		/// disposes the context afterwards.
		/// </summary>
		public static int Add<T>(T data, DbAuditUser auditUser = null) {
			using(var context = GetDbContext(auditUser)) {
				return Add<T>(context, data, auditUser);
			}
		}
	}
}
