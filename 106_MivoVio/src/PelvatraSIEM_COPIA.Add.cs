/*
 * Inserts one new record of a fixed set of entity types into the database and saves it straight
 * away. The generic Add picks a branch by comparing the type argument T with each known table
 * class. In every branch the record gets a fresh GUID as its uuid, is added to the matching set on
 * the context, and the context is saved. The config, archive repository and policy branches also
 * initialize the record header with the audit user and store a checksum before adding. The
 * overload without a context opens its own context, runs the same dispatch and disposes the
 * context afterwards.
 */
using System;
using System.Data.Entity;
using NorveNex.Models;
using NorveNex;
using DrareVel;
using System.Dynamic;
using Newtonsoft.Json;
using System.Data.Common;
using log4net;
using GarroLia;
using log4net.Core;
using RalriTor;

namespace MivoVio
{
    public static partial class PelvatraSIEM_COPIA
    {
        #region ADD   
        /// <summary>
        /// Returns the value of SaveChanges, which in Entity Framework is the number of entries
        /// written. The save covers every pending change tracked by the passed context, not only
        /// this record. Dispatch uses the compile-time T and not the runtime type of data. A call
        /// such as Add&lt;object&gt;(config) therefore falls through to MyUserException even though
        /// the object is a ConfigTable. Any uuid already set on data is overwritten.
        /// </summary>
        public static int Add<T>(NorveNexContext context, T data, DbAuditUser auditUser = null)
        {
            // This is exact type equality, so a class derived from ConfigTable does not match here
            // and reaches the final exception.
            if (typeof(T) == typeof(ConfigTable))
            {
                // The as cast cannot yield null for a non-null argument, because T has already
                // been checked. A null data gives a NullReferenceException on the next line.
                ConfigTable newData = data as ConfigTable;
                newData.uuid = System.Guid.NewGuid();
                // The header is initialized before the checksum is computed, so the stored
                // checksum reflects the record after initialization. A null auditUser is passed
                // through as it is.
                newData.record_header.Initialize(true, auditUser, false);
                // The checksum is stored inside the same header, so it is written in the same
                // insert as the record.
                newData.record_header.md5_checksum = newData.calculateCheckSum();
                context.configs.Add(newData);
                // If SaveChanges throws, the exception propagates and the new uuid stays on the
                // caller's object. The record also remains added to the context.
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(SIEMCompleteRuntimeTable))
            {
                // Runtime records get only a uuid. They have no header initialization or checksum,
                // and auditUser is ignored for them.
                SIEMCompleteRuntimeTable newData = data as SIEMCompleteRuntimeTable;
                newData.uuid = System.Guid.NewGuid();
                context.siemcompleteruntimes.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ArchiveRepositoryTable))
            {
                // Archive repository records follow the same header and checksum steps as config
                // records.
                ArchiveRepositoryTable newData = data as ArchiveRepositoryTable;
                newData.uuid = System.Guid.NewGuid();
                // Initialization has to precede the checksum, as in the config branch.
                newData.record_header.Initialize(true, auditUser, false);
                newData.record_header.md5_checksum = newData.calculateCheckSum();
                context.archiverepositorys.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceLogArchiveTable))
            {
                // The compliance tables from here on all use the plain pattern: set a new uuid,
                // add the record, save.
                ComplianceLogArchiveTable newData = data as ComplianceLogArchiveTable;
                newData.uuid = System.Guid.NewGuid();
                // Each compliance type has its own set on the context. Adding to the wrong set
                // would place the record in another table or fail at save.
                context.compliancelogarchives.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceHotfixTable))
            {
                ComplianceHotfixTable newData = data as ComplianceHotfixTable;
                newData.uuid = System.Guid.NewGuid();
                context.compliancehotfixs.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceMSITable))
            {
                ComplianceMSITable newData = data as ComplianceMSITable;
                newData.uuid = System.Guid.NewGuid();
                context.compliancemsis.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceShareAccessTable))
            {
                ComplianceShareAccessTable newData = data as ComplianceShareAccessTable;
                newData.uuid = System.Guid.NewGuid();
                context.complianceshareaccesss.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceShareTable))
            {
                ComplianceShareTable newData = data as ComplianceShareTable;
                newData.uuid = System.Guid.NewGuid();
                context.complianceshares.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceAccountManagementTable))
            {
                ComplianceAccountManagementTable newData = data as ComplianceAccountManagementTable;
                newData.uuid = System.Guid.NewGuid();
                context.complianceaccountmanagements.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceComputerManagementTable))
            {
                ComplianceComputerManagementTable newData = data as ComplianceComputerManagementTable;
                newData.uuid = System.Guid.NewGuid();
                context.compliancecomputermanagements.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceDSObjectTable))
            {
                ComplianceDSObjectTable newData = data as ComplianceDSObjectTable;
                newData.uuid = System.Guid.NewGuid();
                context.compliancedsobjects.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceFileSystemTable))
            {
                ComplianceFileSystemTable newData = data as ComplianceFileSystemTable;
                newData.uuid = System.Guid.NewGuid();
                context.compliancefilesystems.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceGroupManagementTable))
            {
                ComplianceGroupManagementTable newData = data as ComplianceGroupManagementTable;
                newData.uuid = System.Guid.NewGuid();
                context.compliancegroupmanagements.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceHostSessionTable))
            {
                ComplianceHostSessionTable newData = data as ComplianceHostSessionTable;
                newData.uuid = System.Guid.NewGuid();
                context.compliancehostsessions.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceKerberosAuthTable))
            {
                ComplianceKerberosAuthTable newData = data as ComplianceKerberosAuthTable;
                newData.uuid = System.Guid.NewGuid();
                context.compliancekerberosauths.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceLogonLogoffTable))
            {
                ComplianceLogonLogoffTable newData = data as ComplianceLogonLogoffTable;
                newData.uuid = System.Guid.NewGuid();
                context.compliancelogonlogoffs.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceNPSOperationTable))
            {
                ComplianceNPSOperationTable newData = data as ComplianceNPSOperationTable;
                newData.uuid = System.Guid.NewGuid();
                context.compliancenpsoperations.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(CompliancePolicyChangeTable))
            {
                CompliancePolicyChangeTable newData = data as CompliancePolicyChangeTable;
                newData.uuid = System.Guid.NewGuid();
                context.compliancepolicychanges.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceProcessEventTable))
            {
                ComplianceProcessEventTable newData = data as ComplianceProcessEventTable;
                newData.uuid = System.Guid.NewGuid();
                context.complianceprocessevents.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceSystemEventTable))
            {
                ComplianceSystemEventTable newData = data as ComplianceSystemEventTable;
                newData.uuid = System.Guid.NewGuid();
                context.compliancesystemevents.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceTaskEventTable))
            {
                ComplianceTaskEventTable newData = data as ComplianceTaskEventTable;
                newData.uuid = System.Guid.NewGuid();
                context.compliancetaskevents.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(PolicyTable))
            {
                // Policy records are the last type in the chain that receives header
                // initialization and a checksum.
                PolicyTable newData = data as PolicyTable;
                newData.uuid = System.Guid.NewGuid();
                newData.record_header.Initialize(true, auditUser, false);
                // The checksum is computed only after Initialize has filled the header.
                newData.record_header.md5_checksum = newData.calculateCheckSum();
                context.policys.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(PerfValueTable))
            {
                // Performance values are inserted one per call. Each call does a full SaveChanges,
                // so bulk inserts through this method save once per record.
                PerfValueTable newData = data as PerfValueTable;
                newData.uuid = System.Guid.NewGuid();
                context.perfvalues.Add(newData);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(WaterMarkTable))
            {
                WaterMarkTable newData = data as WaterMarkTable;
                newData.uuid = System.Guid.NewGuid();
                // Watermark records get only a uuid, like the other non-audited types. Any type
                // not matched by this chain reaches the exception below.
                context.watermarks.Add(newData);
                return context.SaveChanges();
            }

            else
                throw new MyUserException("Unknown object type: {0}", typeof(T));
        }
        /// <summary>
        /// This is a convenience overload for callers that have no context of their own. The
        /// context is scoped to this single insert, so the save cannot include other pending work.
        /// </summary>
        public static int Add<T>(T data, DbAuditUser auditUser = null)
        {
            // The audit user is given to GetDbContext as well as to the inner Add. The using block
            // disposes the context on both a normal return and an exception.
            using (NorveNexContext context = GetDbContext(auditUser))
            {
                // The explicit type argument keeps the dispatch on the caller's T. Letting it be
                // inferred from data would give the same T here, since data is already typed as T.
                return Add<T>(context, data, auditUser);
            }
        }
        #endregion
    }

}
