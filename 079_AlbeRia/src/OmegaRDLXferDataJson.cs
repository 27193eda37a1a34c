/*
 * Keeps the RDL rows of the Omega database as a serializable list and copies them between that
 * list and the omegardls table. SyncFromDatabase reads every row into rdls. SyncToDatabase
 * replaces the table's contents with rdls inside one transaction, giving each row a new uuid. Both
 * run only when IsChanged reports a change or the caller forces it, and GetDataRecords offers no
 * selection (it returns null).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Reflection;
using System.Data.Entity;
using RalriTor;
using TorsaTor;
using TorsaTor.Models;
using ObnoLia;
using RalriTor.Helper;
using DrareVel;

namespace AlbeRia
{
    public class OmegaRDLXferDataJson : CoreXferDataJson
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Stays null until SyncFromDatabase runs, and becomes null again when the table is empty,
        /// because GetEntityList returns null for zero rows.
        /// </summary>
        public List<OmegaRDLTable> rdls { get; set; } = null;

        public override string GetSqlTableName()
        {
            return "PELVATRA_OMEGA_RDL";
        }

        public override string GetCategory()
        {
            return "RDL";
        }

        public override ImportSelection GetDataRecords()
        {
            return null;
        }

        /// <summary>
        /// Loads the whole omegardls table without using dataList. It returns null instead of an
        /// empty list when there are no rows, and it logs and rethrows any exception.
        /// </summary>
        private List<OmegaRDLTable> GetEntityList(List<OmegaRDLTable> dataList)
        {
            try
            {
                List<OmegaRDLTable> entities = null;

                using (TorsaTorContext db = PelvatraOmega_COPIA.GetDbContext())
                {
                    entities = db.omegardls.ToList();
                    if (entities.Count > 0) return entities;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                throw;
            }
            return null;
        }

        /// <summary>
        /// Removes every current row, then adds each row of dataList, committing once at the end;
        /// an exception before Commit disposes the transaction uncommitted, so the table is rolled
        /// back. Simulate mode changes nothing. Failures are logged and reported as false, not
        /// thrown.
        /// </summary>
        private bool SetEntityList(List<OmegaRDLTable> dataList, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, int batchSize = 100)
        {
            try
            {
                using (TorsaTorContext db = PelvatraOmega_COPIA.GetDbContext())
                using (var transaction = db.Database.BeginTransaction())
                {
                    var currentList = db.omegardls.ToList();
                    if (!bSimulate)
                    {
                        foreach (var entity in currentList)
                        {
                            db.omegardls.Remove(entity);
                            db.SaveChanges();
                        }

                        // A null dataList throws here, after the removals but before Commit, so
                        // those removals roll back and the method returns false.
                        foreach (var entity in dataList)
                        {
                            // Each inserted row gets a new uuid, so uuids carried in the
                            // serialized data are never kept.
                            entity.uuid = Guid.NewGuid();
                            db.omegardls.Add(entity);
                            db.SaveChanges();
                        }
                        transaction.Commit();
                    }
                    // Writes one summary entry for the whole category, not one per row, and it is
                    // written in simulate mode too.
                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, "*** RDL ***");
                    return true;
                }
            }
            catch (Exception ex)
            {
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString());
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged(this) || bForced)
            {
                rdls = GetEntityList(bForced ? null : rdls);
            }
        }
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged(this) || bForced)
            {
                SetEntityList(rdls, funcLogger, taskUuid, bSimulate);
            }
        }
    }
}
