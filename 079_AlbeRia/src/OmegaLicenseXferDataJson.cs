/*
 * Copies license records and their product children between the database and the licenses list.
 * SyncFromDatabase reloads that list, and SyncToDatabase replaces every stored license with it;
 * each runs only when IsChanged returns true or bForced is set. Reading strips each product's
 * parent reference. Writing gives every license and product a new uuid and recomputes checksums.
 * With bSimulate set, nothing is written, but the UPDATE entry is still reported.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using TorsaTor.Models;
using RalriTor;
using ObnoLia;
using GarroLia;
using log4net;
using DrareVel;

namespace AlbeRia
{
    public class OmegaLicenseXferDataJson : CoreXferDataJson
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public List<OmegaLicenseTable> licenses { get; set;}
    
        public override string GetSqlTableName()
        {
            return "VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH";
        }

        public override string GetCategory()
        {
            return "License";
        }

        public override ImportSelection GetDataRecords() { return null; }


        /// <summary>
        /// Loads every license row with its products included eagerly, whatever list is passed in.
        /// </summary>
        private List<OmegaLicenseTable> GetEntityList(List<OmegaLicenseTable> dataList)
        {
            try
            {
                using (var ctx = PelvatraOmega_COPIA.GetDbContext(null))
                {
                    var retList = (ctx.omegalicenses
                                         .Include("omegalicenseproducts"))
                                         .ToList();

                    retList.ForEach(license =>
                    {
                        if (license.omegalicenseproducts != null && license.omegalicenseproducts.Count() > 0)
                        {
                            var plist = license.omegalicenseproducts.ToList();
                            plist.ForEach(m =>
                            {
                                // Clears each product's back-reference, so the result holds only
                                // links from license to products.
                                m.parent = null;
                            });
                            license.omegalicenseproducts = plist;
                        }
                        else license.omegalicenseproducts = null;
                    });

                    // An empty table yields null, not an empty list, so licenses becomes null.
                    return (retList != null && retList.Count > 0) ? retList : null;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                // Rethrows after logging, so the caller of SyncFromDatabase sees the failure.
                throw;
            }
        }

        bool SetEntityList(List<OmegaLicenseTable> dataList, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, int batchSize = 100)
        {
            try
            {
                // Clears RowVersion on each incoming record before any of them is added.
                if (dataList != null) dataList.ForEach(m =>
                {
                    m.RowVersion = null;
                });

                using (var ctx = PelvatraOmega_COPIA.GetDbContext(null))
                {
                    var objs = ctx.omegalicenses.ToList();

                    if (!bSimulate)
                    {
                        // Removes every existing license, saving after each one; if a later step
                        // fails, the removals already saved stay in effect.
                        foreach (OmegaLicenseTable o in objs)
                        {
                            ctx.omegalicenses.Remove(o);
                            ctx.SaveChanges();
                        }

                        // A null list counts as empty, which leaves the table with no licenses.
                        foreach (var data in dataList ?? new List<OmegaLicenseTable>())
                        {
                            // Fresh keys are assigned: each product gets its own uuid, and its
                            // mother_uuid is set to the license's new uuid, so a license holding
                            // two products yields three new uuids.
                            data.uuid = Guid.NewGuid();
                            var prd_c = data.omegalicenseproducts;
                            if (prd_c != null) prd_c.ToList().ForEach(m  => 
                                { 
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });
                            // The checksum is computed only after the new uuids are assigned.
                            data.record_header.md5_checksum = data.calculateCheckSum();
                            ctx.omegalicenses.Add(data);
                            ctx.SaveChanges();
                        }
                    }
                    // Reported once for the whole category, in simulation as well.
                    if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, "*** LICENSE ***", null);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Failures are passed to funcLogger as ERROR and logged; the method then returns
                // false instead of throwing.
                if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString(), null);
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());                
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged((OmegaXferDataInfo)this) || bForced)
            {
                // When forced, null is passed instead of the current list, and the result replaces
                // licenses.
                this.licenses = GetEntityList(bForced ? null : this.licenses);
            }
        }

        public override void SyncToDatabase(bool bForced, RalriTor.OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged((OmegaXferDataInfo)this) || bForced)
            {
                SetEntityList(this.licenses, funcLogger, taskUuid, bSimulate);
            }
        }
    }
}
