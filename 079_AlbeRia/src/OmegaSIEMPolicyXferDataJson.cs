/*
 * Moves PolicyTable records between the in-memory policies list and the VALNEVO_SIEM_POLICY table,
 * using a database context obtained from PelvatraSIEM_COPIA. SyncFromDatabase fills policies
 * through GetEntityList. When a list is already held, GetEntityList keeps the entries whose modify
 * time still matches the database and reloads the rest, applying the folder filter. SyncToDatabase
 * writes policies back through SetEntityList inside one transaction, which deletes, skips, renames
 * or re-inserts rows depending on the restore option and the modify times. Both sync methods run
 * only when IsChanged reports a change or the call is forced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrareVel;
using MivoVio;
using NorveNex;
using NorveNex.Models;
using RalriTor;
using log4net;

namespace AlbeRia
{
    /// <summary>
    /// Classe funzionale all'importazione e all'esportazione dei dati dell'entità PolicyTable
    /// </summary>
    public class OmegaSIEMPolicyXferDataJson : OmegaXferDataJson
    {
        /// <summary>
        /// Static logger bound to the declaring type; it is used only for the fatal messages
        /// written in the two catch blocks.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Properties
        /// <summary>
        /// Held policy list. It becomes null when GetEntityList finds no rows, and GetDataRecords
        /// then returns a selection whose objects list is null instead of empty.
        /// </summary>
        public List<PolicyTable> policies { get; set; }
        #endregion

        #region Implementazione dei metodi astratti
        /// <summary>
        /// Ritorna il tipo dello DBMS per eseguire la query
        /// </summary>
        /// <param name="connectionString">Per resituire la stringa di connessione al database.</param>
        /// <returns></returns>
        public override SQLType GetSqlType(out string connectionString)
        {
            connectionString = PelvatraSIEM_COPIA.GetConnectionString();
            // Converts the integer DB type from PelvatraSIEM_COPIA to SQLType, passing
            // default(SQLType) as the second argument.
            SQLType iDBType = PelvatraSIEM_COPIA.GetDBType().Int2Enum<SQLType>(default(SQLType));

            // Side effect on the inherited schema field: SQL Server Compact and SQLite get an
            // empty schema, and every other type gets "dbo".
            if ((iDBType == SQLType.SQLServerCompact) || (iDBType == SQLType.SQLite)) schema = String.Empty;
            else schema = "dbo";
            return iDBType;
        }

        /// <summary>
        /// Ritorna il nome della tabella di database
        /// </summary>
        /// <returns></returns>
        public override string GetSqlTableName()
        {
            // This name is also interpolated into the raw DELETE statement in SetEntityList, so it
            // must be the real table name.
            return "VALNEVO_SIEM_POLICY";
        }

        /// <summary>
        /// Ritorna la categoria di dati resi disponibile dal modulo
        /// </summary>
        /// <returns></returns>
        public override string GetCategory()
        {
            // Passed as the category argument of every funcLogger call in SetEntityList.
            return "Policy";
        }


        /// <summary>
        /// Ritorna la lista di oggetti da importare
        /// </summary>
        /// <returns></returns>
        public override ImportSelection GetDataRecords()
        {
            // Each held policy must have a non-null record_header, because four of its fields are
            // read here without a check.
            ImportSelection result = new ImportSelection()
            {
                objects = policies?.Select(m => new ImportObject()
                {
                    name = m.name,                                                      // name
                    modify_time_utc = m.record_header.modify_time_utc,                  // modify_time_utc
                    modify_user = m.record_header.modify_user,                          // modify_user
                    modify_domain = m.record_header.modify_domain,                      // modify_domain
                    modify_machine = m.record_header.modify_machine                     // modify_machine
                }).ToList()
            };

            return result;
        }
        #endregion Implementazione dei metodi astratti

        #region Implementazione dalla classe generica
        /// <summary>
        /// Recupera la lista degli elementi dal database
        /// </summary>
        /// <param name="dataList">Elenco dei dati correntemente disponibili</param>
        /// <returns></returns>
        private List<PolicyTable> GetEntityList(List<PolicyTable> dataList)
        {
            try
            {
                using (NorveNexContext dbContext = PelvatraSIEM_COPIA.GetDbContext())
                {
                    List<PolicyTable> result;

                    // A non-empty held list triggers the incremental reload. An empty or null
                    // list, which includes the forced case, reloads everything in the folder
                    // scope.
                    if ((dataList != null) && (dataList.Count > 0))
                    {
                        // Maps the upper-cased database name to its modify time, so matching
                        // ignores case. Names that differ only in case collapse to one key, and
                        // the last one read wins.
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();

                        // Folder scope: a null or empty folder takes all rows, IsEmptyFolderPath
                        // takes rows with no folderPath, and any other value requires an exact
                        // folderPath match. The same three-way split is repeated in the
                        // full-reload branch.
                        if (String.IsNullOrEmpty(folder))
                        {
                            dbContext.policys.Select(m => new { m.name, m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        }
                        else if (folder.IsEmptyFolderPath())
                        {
                            dbContext.policys.Where(m => String.IsNullOrEmpty(m.folderPath)).Select(m => new { m.name, m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        }
                        else
                        {
                            dbContext.policys.Where(m => m.folderPath == folder).Select(m => new { m.name, m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        }

                        // Drops held entries whose name no longer exists in the database within
                        // this folder scope.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                        List<string> changeList = new List<string>();

                        foreach (PolicyTable data in dataList)
                        {
                            // Example: held "Alpha" has time T1. If the database row "ALPHA" also
                            // has T1, the key is removed from dict and the held object is kept. If
                            // the row has T2, the name goes to changeList, so the held copy is
                            // dropped and the row is reloaded because its key stays in dict.
                            if (dict[data.name.ToUpper()] == data.record_header.modify_time_utc)        // Elemento presente ma invariato
                            { 
                                dict.Remove(data.name.ToUpper());
                            }
                            else
                            {
                                changeList.Add(data.name);       // Elemento modificato
                            }
                        }

                        // Held entries that went stale are discarded here. Their fresh copies come
                        // back through the query below, because their keys are still in dict.
                        if (changeList.Count > 0) dataList.RemoveAll(m => changeList.Contains(m.name));

                        // Loads, with their params, only the database rows whose key is still in
                        // dict, meaning rows that changed or were never held.
                        result = dbContext.policys.Include("policyparams").Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(folder))
                        {
                            result = dbContext.policys.Include("policyparams").OrderBy(m => m.name).ToList();
                        }
                        else if (folder.IsEmptyFolderPath())
                        {
                            result = dbContext.policys.Include("policyparams").Where(m => String.IsNullOrEmpty(m.folderPath)).OrderBy(m => m.name).ToList();
                        }
                        else
                        {
                            result = dbContext.policys.Include("policyparams").Where(m => m.folderPath == folder).OrderBy(m => m.name).ToList();
                        }
                    }

                    // Applies only to freshly loaded rows, since held entries are merged
                    // afterwards. Each param's parent back-reference is cleared and the collection
                    // is replaced by a plain list, so a policy and its params form a tree without
                    // cycles. An empty collection becomes null.
                    result.ForEach(policy =>
                            {
                                if ((policy.policyparams != null) && (policy.policyparams.Count() > 0))
                                {
                                    List<PolicyParamTable> policyparams = policy.policyparams.ToList();
                                    policyparams.ForEach(m => m.parent = null);
                                    policy.policyparams = policyparams;
                                        }
                                else
                                {
                                    policy.policyparams = null;
                                }
                            }
                        );


                    // Merges the unchanged held entries with the reloaded rows, then sorts the
                    // whole list by name, ignoring case.
                    if ((dataList != null) && (dataList.Count > 0))
                    {
                        result.AddRange(dataList);
                        result.Sort((m1, m2) => String.Compare(m1.name, m2.name, true));
                    }

                    // Returns null rather than an empty list, so SyncFromDatabase sets policies to
                    // null when nothing is found.
                    return (result.Count > 0) ? result : null;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                // The exception is rethrown after logging. The assignment in SyncFromDatabase then
                // never runs, and policies keeps its previous value.
                throw;
            }
        }


        /// <summary>
        /// Imposta la lista degli oggetti sul database
        /// </summary>
        /// <param name="dataList">Dati da sincronizzare nel database</param>
        /// <param name="option">Opzioni di importazione</param>
        /// <param name="funcLogger">Funzioni delegata per il logging</param>
        /// <param name="taskUuid">UUID del task da portare nei log</param>
        /// <param name="bSimulate">Se attivato simula soltanto le operazioni di modifica senza realmente applicarle</param>
        /// <param name="batchSize">Dimensione del batch per le operazioni su dizionario</param>
        /// <returns></returns>
        private bool SetEntityList(List<PolicyTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<String> names_to_restore, int batchSize = 100)
        {
            // Becomes true once any row is marked for deletion or any incoming item is processed
            // for insertion. The delete-all path leaves it false, while the early return for
            // non-OVERWRITE options yields true.
            bool result = false;

            try
            {
                if (dataList != null) dataList.ForEach(m => m.RowVersion = null);        // Patch to bypass concurrency check on entity

                using (NorveNexContext dbContext = PelvatraSIEM_COPIA.GetDbContext())
                using (var transaction = dbContext.Database.BeginTransaction())
                {
                    // Reads the whole table without params and without the folder filter. Every
                    // comparison below runs against all rows.
                    List<PolicyTable> entityList = dbContext.policys.ToList();

                    if ((dataList == null) || (dataList.Count <= 0))        // Cancello tutti i dati
                    {
                        // Returns before Commit, so with no incoming data and any option other
                        // than OVERWRITE the database is left untouched.
                        if (option != OmegaRestoreOption.OVERWRITE) return true;
                        // Deletes every row of the table regardless of folder. In simulation the
                        // statement is skipped, but the DELETE is still logged.
                        if (!bSimulate) dbContext.Database.ExecuteSqlCommand(String.Format("DELETE FROM {0}", GetSqlTableName()));
                        if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***");
                    }
                    else
                    {
                        // Filter on names to restore
                        if (names_to_restore != null) dataList.RemoveAll(m => !names_to_restore.Contains(m.name));

                        int batchCount = 0;                                         // Numero di operazioni sul DB
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();        // Dizionario con le date di modifica dei dati sul database

                        // Upper-cased names of existing rows, used to check whether a rename
                        // candidate collides with something already stored.
                        entityList.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);

                        // Key: the upper-cased name an incoming item will be written under. Value:
                        // its original name when renamed, or empty when it replaces a changed row.
                        // It steers both the DELETE logging and the UPDATE/RENAME/INSERT logging.
                        Dictionary<string, string> renameList = new Dictionary<string, string>();

                        foreach (PolicyTable entity in entityList)
                        {
                            bool doUpdate = false;
                            // Matches the incoming item to the database row by name, ignoring
                            // case, and takes the first match.
                            var data = dataList.Where(m => String.Compare(m.name, entity.name, true) == 0).FirstOrDefault();

                            if (data == null)       // Il dato non esiste in quelli ricevuti
                            {
                                // A row missing from the incoming data is deleted only under
                                // OVERWRITE, and only when names_to_restore is null or lists it.
                                doUpdate = (option == OmegaRestoreOption.OVERWRITE) && (names_to_restore == null || names_to_restore.Contains(entity.name));
                            }
                            else if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)       // Dato presente, ma modificato su database
                            {
                                // Example: incoming "Alpha" differs from the stored row, and
                                // "Alpha_1" already exists. The loop then picks "Alpha_2", records
                                // renameList["ALPHA_2"] = "Alpha", and keeps the stored row. A
                                // candidate is also rejected if another incoming item already uses
                                // it.
                                if (option == OmegaRestoreOption.RENAME)
                                {
                                    int index = 1;

                                    while (true)
                                    {
                                        string newname = String.Format("{0}_{1}", data.name, index);

                                        if (!dict.ContainsKey(newname.ToUpper()) && !dataList.Any(m => String.Compare(m.name, newname, true) == 0))
                                        {
                                            renameList[newname.ToUpper()] = data.name;
                                            data.name = newname;
                                            break;
                                        }

                                        index++;
                                    }
                                }
                                else
                                {
                                    // The stored row will be deleted and the incoming item
                                    // inserted in its place. The empty entry marks it as an update
                                    // and suppresses the DELETE log entry below.
                                    renameList[data.name.ToUpper()] = String.Empty;
                                    doUpdate = true; 
                                }
                            }
                            else	// Dato presente ma non modificato
                            {
                                if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, data.name);
                                // Unchanged items leave dataList so the insert loop never touches
                                // them. Only dataList is modified, not the list being iterated.
                                dataList.Remove(data);		// Rimuovo dalla lista dei dati da inserire
                            }

                            if (doUpdate)
                            {
                                // Log the deletion of renamed data
                                if (!renameList.ContainsKey(entity.name.ToUpper()))
                                {
                                    if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                                }

                                if (!bSimulate)
                                {
                                    dbContext.policys.Remove(entity);
                                    batchCount++;

                                    // batchCount is shared with the insert loop, so SaveChanges
                                    // runs after every batchSize combined removals and additions.
                                    // All of these saves happen inside the open transaction.
                                    if (batchCount >= batchSize)
                                    {
                                        dbContext.SaveChanges();
                                        batchCount = 0;
                                    }
                                }

                                result = true;
                            }
                        }

                        foreach (PolicyTable data in dataList)
                        {
                            // Under every option except OVERWRITE, the policy and its params get
                            // new uuids, and each param's mother_uuid is pointed at the new policy
                            // uuid to keep them linked. OVERWRITE keeps the incoming uuids.
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                data.uuid = Guid.NewGuid();

                                if (data.policyparams != null)
                                {
                                    data.policyparams.ToList().ForEach(m =>
                                    {
                                        m.uuid = Guid.NewGuid();
                                        m.mother_uuid = data.uuid;
                                    });
                                }
                            }

                            // Computed after any rename and uuid reassignment above, so those
                            // changes are already in place.
                            data.record_header.md5_checksum = data.calculateCheckSum();             // Aggiornamento del checksum
                            data.RowVersion = null;                                                 // Per evitare errori di concorrenza

                            if (funcLogger != null)
                            {
                                try
                                {
                                    // The Dictionary indexer throws KeyNotFoundException for names
                                    // absent from renameList, meaning items with no stored
                                    // counterpart, and the catch logs those as INSERT. An empty
                                    // value logs UPDATE; otherwise RENAME is logged with the new
                                    // and original names.
                                    string renamedAs = renameList[data.name.ToUpper()];

                                    if (String.IsNullOrEmpty(renamedAs))
                                    {
                                        if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name);
                                    }
                                    else if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, renamedAs);
                                }
                                catch
                                {
                                    if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name);
                                }
                            }

                            if (!bSimulate)
                            {
                                dbContext.policys.Add(data);
                                batchCount++;

                                if (batchCount >= batchSize)
                                {
                                    dbContext.SaveChanges();
                                    batchCount = 0;
                                }
                            }

                            result = true;
                        }

                        // Flushes the last partial batch so it is saved before Commit.
                        if (batchCount > 0) dbContext.SaveChanges();
                    }
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, and Commit is skipped, so the transaction is
                // disposed uncommitted. The method then returns whatever result held at the point
                // of failure.
                if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString());
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return result;
        }

        /// <summary>
        /// Sincronizza per l'esportazione l'oggetto con i dati sul database
        /// </summary>
        /// <param name="bForced">Forza l'aggiornamento anche se i dati non sembrano essere cambiati</param>
        public override void SyncFromDatabase(bool bForced)
        {
            // A forced call passes null, so GetEntityList does a full reload. Otherwise it reloads
            // incrementally against the current list.
            if (IsChanged(this) || bForced) policies = GetEntityList(bForced ? null : policies);
        }

        /// <summary>
        /// Sincronizza i dati presenti nell'oggeto con quelli sul database
        /// </summary>
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<String> names_to_restore)
        {
            // Uses a batch size of 100, and the boolean returned by SetEntityList is discarded.
            if (IsChanged(this) || bForced) SetEntityList(policies, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100);
        }
        #endregion Implementazione dalla classe generica
    }
}
