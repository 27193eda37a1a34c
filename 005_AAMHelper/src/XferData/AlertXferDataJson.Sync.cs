/*
 * Moves alert entities between the database and this object's per-kind lists, one list for each
 * alert table type. SyncFromDatabase fills the lists chosen by subtype through GetEntityList, and
 * SyncToDatabase writes the same lists back through SetEntityList. SetEntityList matches each list
 * to the stored rows by case-insensitive name and modify time, then deletes, renames, skips or
 * inserts according to the restore option. Both public methods act only when IsChanged reports a
 * change or bForced is set. An empty subtype selects every kind, while 'notification' and
 * 'correction' select fixed groups, and SetEntityList can run as a simulation that only logs.
 */
using AAM_DATA;
using AAM_DATA.Models;
using AAM_DAL;
using DrareVel;
using RalriTor;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;

namespace AAMHelper.XferData
{
    public partial class AlertXferDataJson : AAMXferDataJson
    {
        /// <summary>
        /// Shared by all instances; SetEntityList writes caught exceptions here as well as to the
        /// task logger.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// When not forced, each list is passed to GetEntityList so that only rows whose name or
        /// modify time differ are read again. When forced, null is passed and every row of that
        /// table type is loaded afresh.
        /// </summary>
        public override void SyncFromDatabase(bool bForced)
        {
            // Without a change and without bForced nothing is read, and the lists keep their
            // current contents.
            if (IsChanged(this) || bForced)
            {
                // The same subtype test recurs for each kind: an empty subtype selects all kinds,
                // the kind's own name selects it, and a group name selects it if the kind belongs
                // to that group.
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertservicenow" || subtype.ToLower() == "notification")
                {
                    // Example: subtype 'Notification' with bForced false refreshes servicenow
                    // incrementally, keeping cached entries whose modify time still matches the
                    // stored row.
                    servicenow = GetEntityList<AlertServiceNowTable>(bForced ? null : servicenow);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertservicemanager" || subtype.ToLower() == "notification")
                {
                    servicemanager = GetEntityList<AlertServiceManagerTable>(bForced ? null : servicemanager);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertopsgenie" || subtype.ToLower() == "notification")
                {
                    opsgenie = GetEntityList<AlertOpsGenieTable>(bForced ? null : opsgenie);
                }

                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertbeep" || subtype.ToLower() == "notification")
                {
                    beep = GetEntityList<AlertBeepTable>(bForced ? null : beep);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertteams" || subtype.ToLower() == "notification")
                {
                    teams = GetEntityList<AlertTeamsTable>(bForced ? null : teams);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertemail" || subtype.ToLower() == "notification")
                {
                    email = GetEntityList<AlertEmailTable>(bForced ? null : email);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertmessage" || subtype.ToLower() == "notification")
                {
                    message = GetEntityList<AlertMessageTable>(bForced ? null : message);
                }
                // reboot is grouped under 'correction', unlike the notification kinds on either
                // side of it.
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertreboot" || subtype.ToLower() == "correction")
                {
                    reboot = GetEntityList<AlertRebootTable>(bForced ? null : reboot);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertsnmp" || subtype.ToLower() == "notification")
                {
                    snmp = GetEntityList<AlertSnmpTable>(bForced ? null : snmp);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertcommand" || subtype.ToLower() == "correction")
                {
                    command = GetEntityList<AlertCommandTable>(bForced ? null : command);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertas400" || subtype.ToLower() == "correction")
                {
                    as400 = GetEntityList<AlertAS400Table>(bForced ? null : as400);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertsql" || subtype.ToLower() == "correction")
                {
                    sql = GetEntityList<AlertSqlTable>(bForced ? null : sql);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertservice" || subtype.ToLower() == "correction")
                {
                    service = GetEntityList<AlertServiceTable>(bForced ? null : service);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertsms" || subtype.ToLower() == "notification")
                {
                    sms = GetEntityList<AlertSMSTable>(bForced ? null : sms);
                }
                // Any of the five OS subtypes, 'alertunixaction' or 'correction' reloads the whole
                // unix list, because the OS is stored as Category on the same table type.
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertunixaction" ||
                    subtype.ToLower() == "alertlinux" ||
                    subtype.ToLower() == "alertaix" ||
                    subtype.ToLower() == "alerthpux" ||
                    subtype.ToLower() == "alertsolaris" ||
                    subtype.ToLower() == "alertsco" || subtype.ToLower() == "correction")
                {
                    unix = GetEntityList<AlertUnixActionTable>(bForced ? null : unix);
                }
                // The wmi list is selected here by 'alertwmiaction' or 'correction'.
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertwmiaction" || subtype.ToLower() == "correction")
                {
                    wmi = GetEntityList<AlertWMIActionTable>(bForced ? null : wmi);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alerthelpdesk" || subtype.ToLower() == "notification")
                {
                    helpdesk = GetEntityList<AlertHelpDeskTable>(bForced ? null : helpdesk);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alerteventlog" || subtype.ToLower() == "notification")
                {
                    eventlog = GetEntityList<AlertEventLogTable>(bForced ? null : eventlog);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertps" || subtype.ToLower() == "notification")
                {
                    ps = GetEntityList<AlertPSTable>(bForced ? null : ps);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alerttweet" || subtype.ToLower() == "notification")
                {
                    // tweet is the last kind read; each GetEntityList call opens and disposes its
                    // own context.
                    tweet = GetEntityList<AlertTweetTable>(bForced ? null : tweet);
                }
            }
        }

        /// <summary>
        /// Writes one kind's list into the database and returns true when it deleted or inserted
        /// anything, or would have in simulation. Changes are saved every batchSize operations and
        /// once at the end, so a failure part-way leaves the earlier batches saved. An exception is
        /// caught and logged, and bChange as set so far is returned.
        /// </summary>
        private bool SetEntityList<T>(List<T> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100) where T : AlertTable
        {
            bool bChange = false;

            try
            {
                // A null dataList is skipped by ?. and is handled as an empty list below.
                dataList?.ForEach(m => m.RowVersion = null);

                int count = 0;

                // The context is created and disposed here, so all removals and additions for this
                // kind share one change tracker.
                using (AAM_DataContext db = AAM_COPIA.GetDbContext(null))
                {
                    // Every stored row of this type is loaded with tracking, so that the rows can
                    // be passed to Remove within this context.
                    List<T> entityList = db.alerts.OfType<T>().ToList();

                    // An empty or null list means stored rows of this kind are removed: all of
                    // them under OVERWRITE, but only the names in names_to_restore under other
                    // options.
                    if (dataList == null || dataList.Count <= 0)
                    {
                        // Other options only remove the entries to restore
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            if (names_to_restore != null)
                            {
                                // Names are compared ignoring case, so 'Mail' in names_to_restore
                                // removes a stored alert named 'MAIL'.
                                var remove_entityList = entityList.Where(m => names_to_restore.Any(x => string.Compare(x, m.name, true) == 0)).ToList();

                                count = 0;

                                foreach (T e in remove_entityList)
                                {
                                    // Logged as a type change, since a name to restore has no
                                    // entry in this kind's empty list.
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, e.name + " *** TYPE CHANGED ***");

                                    if (!bSimulate)
                                    {
                                        db.alerts.Remove(e);
                                        ++count;

                                        // With batchSize 100, deleting 250 entries saves at 100
                                        // and at 200, and then saves the last 50 after the loop.
                                        if (count >= batchSize)
                                        {
                                            db.SaveChanges();
                                            count = 0;
                                        }
                                    }
                                }

                                // count grows only outside simulation, so in a simulation this
                                // final save is skipped as well.
                                if (!bSimulate & count > 0)
                                {
                                    db.SaveChanges();
                                }
                            }

                            // The non-OVERWRITE path returns true here, whether or not any stored
                            // name matched.
                            return true;
                        }

                        // Delete all in database
                        count = 0;

                        // Under OVERWRITE every stored row of the type is deleted, and bChange is
                        // set even in simulation.
                        foreach (T e in entityList)
                        {
                            funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, e.name);

                            if (!bSimulate)
                            {
                                db.alerts.Remove(e);

                                ++count;

                                if (count >= batchSize)
                                {
                                    db.SaveChanges();
                                    count = 0;
                                }
                            }

                            bChange = true;
                        }

                        // count stays zero in simulation, so this save runs only after real
                        // removals.
                        if (count > 0)
                        {
                            db.SaveChanges();
                        }
                    }
                    else
                    {
                        if (names_to_restore != null)
                        {
                            // List.Contains compares names exactly, including case, so only
                            // incoming entries named in names_to_restore stay to be written.
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                        }

                        // Get current dictionary
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        // Maps upper-cased stored names to their modify times; the rename loop
                        // uses it to tell whether a new name is already taken.
                        entityList.ForEach(m => { dict[m.name.ToUpper()] = m.record_header.modify_time_utc; });

                        count = 0;

                        // Check current data
                        Dictionary<string, string> changeList = new Dictionary<string, string>();

                        // Each stored row is matched to an incoming entry by case-insensitive name
                        // and then falls into one of three cases: no incoming entry, a different
                        // modify time, or the same modify time.
                        foreach (T entity in entityList)
                        {
                            bool bRemove = false;

                            // When several incoming entries share a name that differs only in
                            // case, only the first one is matched here.
                            T e = dataList.Where(m => String.Compare(m.name, entity.name, true) == 0).FirstOrDefault();

                            if (e == null)
                            {
                                // A stored row with no incoming entry is deleted only under
                                // OVERWRITE, and when names_to_restore is given, only if its name
                                // is in that list.
                                bRemove = (option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name)));
                            }
                            else
                            {
                                // Equal modify times count as the same record; the content of the
                                // two records is not compared.
                                if (e.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                                {
                                    if (option == OmegaRestoreOption.RENAME)
                                    {
                                        // Tries the suffixes _1, _2 and so on until the name is
                                        // free among both stored rows and incoming entries: with
                                        // 'Mail' and 'Mail_1' stored, the incoming 'Mail' becomes
                                        // 'Mail_2'.
                                        for (int i = 1; true; ++i)
                                        {
                                            string new_name = String.Format("{0}_{1}", e.name, i);

                                            if (dict.ContainsKey(new_name.ToUpper()) == false && !dataList.Any(m => String.Compare(m.name, new_name, true) == 0))
                                            {
                                                // Record change
                                                changeList[new_name.ToUpper()] = e.name;
                                                // Renaming the incoming copy leaves the stored row
                                                // untouched, so both versions exist after the insert
                                                // below.
                                                e.name = new_name;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Record change
                                        changeList[e.name.ToUpper()] = String.Empty;

                                        // Any option other than RENAME replaces a changed record:
                                        // the stored row is deleted now and the incoming one is
                                        // inserted later, and the empty changeList value marks it
                                        // for an UPDATE log.
                                        bRemove = true;
                                    }
                                }
                                else
                                {
                                    // No change
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, e.name);

                                    // Dropping unchanged entries from dataList keeps them out of
                                    // the insert loop; the loop here runs over entityList, so the
                                    // removal does not disturb it.
                                    dataList.Remove(e);
                                }
                            }

                            if (bRemove)
                            {
                                // A replaced record has its name in changeList, so its DELETE is
                                // not logged and only the later UPDATE appears.
                                if (!changeList.ContainsKey(entity.name.ToUpper()))
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                                }

                                if (!bSimulate)
                                {
                                    db.alerts.Remove(entity);

                                    ++count;

                                    if (count >= batchSize)
                                    {
                                        db.SaveChanges();
                                        count = 0;
                                    }
                                }

                                bChange = true;
                            }
                        }

                        // Deletes are saved before any insert, so a replaced record's stored row
                        // is gone before its replacement with the same name is added.
                        if (!bSimulate && count > 0)
                        {
                            db.SaveChanges();
                            count = 0;
                        }

                        // The entries left in dataList are new, replaced or renamed, and each one
                        // is added as a new row.
                        foreach (T e in dataList)
                        {
                            // Generate new uuid
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                // Outside OVERWRITE each written entry gets a fresh uuid; under
                                // OVERWRITE the incoming uuid is kept.
                                e.uuid = Guid.NewGuid();
                            }
                            // The checksum is recomputed here, after any rename above has changed
                            // e.name.
                            e.record_header.md5_checksum = e.calculateCheckSum();
                            e.RowVersion = null;

                            if (funcLogger != null)
                            {
                                try
                                {
                                    // The indexer throws for a name that is not in changeList, and
                                    // the catch turns that into an INSERT log. An empty value
                                    // marks a replaced record, logged as UPDATE, and a non-empty
                                    // value is the old name of a renamed record.
                                    string oldName = changeList[e.name.ToUpper()];

                                    if (String.IsNullOrEmpty(oldName))
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, e.name);
                                    }
                                    else
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, e.name, oldName);
                                    }
                                }
                                catch
                                {
                                    // Reached for entries with no stored counterpart, such as a
                                    // name that is new to this kind.
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, e.name);
                                }
                            }

                            if (!bSimulate)
                            {
                                // Every remaining entry is added, including replacements whose
                                // stored row was deleted above.
                                db.alerts.Add(e);

                                ++count;

                                if (count >= batchSize)
                                {
                                    db.SaveChanges();
                                    count = 0;
                                }
                            }

                            // bChange is set whether or not the add ran, so a simulation reports
                            // the inserts it would have made.
                            bChange = true;
                        }

                        // As with the deletes, count stays zero in simulation, so nothing is saved
                        // then.
                        if (count > 0)
                        {
                            db.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Nothing is rethrown, so SyncToDatabase carries on with the next kind after a
                // failure in this one.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, e.ExceptionSimpleToString());
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            return bChange;
        }

        /// <summary>
        /// Writes each selected list through SetEntityList with the default batch size of 100,
        /// using the same subtype tests as SyncFromDatabase, so the kinds read are also the kinds
        /// written.
        /// </summary>
        public override void SyncToDatabase(
            bool bForced,
            OmegaRestoreOption option,
            OmegaXferLogger funcLogger,
            Guid taskUuid,
            bool bSimulate,
            List<string> names_to_restore)
        {
            // When nothing has changed and the call is not forced, nothing is written.
            if (IsChanged(this) || bForced)
            {
                // Modify alert json data
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertservicenow" || subtype.ToLower() == "notification")
                {
                    // A null servicenow list reaches SetEntityList as empty, and under OVERWRITE
                    // that deletes every stored servicenow alert.
                    SetEntityList(servicenow, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertservicemanager" || subtype.ToLower() == "notification")
                {
                    SetEntityList(servicemanager, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertopsgenie" || subtype.ToLower() == "notification")
                {
                    SetEntityList(opsgenie, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }

                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertbeep" || subtype.ToLower() == "notification")
                {
                    SetEntityList(beep, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertteams" || subtype.ToLower() == "notification")
                {
                    SetEntityList(teams, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertemail" || subtype.ToLower() == "notification")
                {
                    SetEntityList(email, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertmessage" || subtype.ToLower() == "notification")
                {
                    SetEntityList(message, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
                // reboot is written for 'correction', matching the group used when reading.
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertreboot" || subtype.ToLower() == "correction")
                {
                    SetEntityList(reboot, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertsnmp" || subtype.ToLower() == "notification")
                {
                    SetEntityList(snmp, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertcommand" || subtype.ToLower() == "correction")
                {
                    SetEntityList(command, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertas400" || subtype.ToLower() == "correction")
                {
                    SetEntityList(as400, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertsql" || subtype.ToLower() == "correction")
                {
                    SetEntityList(sql, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertservice" || subtype.ToLower() == "correction")
                {
                    SetEntityList(service, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertsms" || subtype.ToLower() == "notification")
                {
                    SetEntityList(sms, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertunixaction" ||
                    subtype.ToLower() == "alertlinux" ||
                    subtype.ToLower() == "alertaix" ||
                    subtype.ToLower() == "alerthpux" ||
                    subtype.ToLower() == "alertsolaris" ||
                    subtype.ToLower() == "alertsco" || subtype.ToLower() == "correction")
                {
                    // The full unix list is compared with every stored unix-action row, whatever
                    // the OS subtype; Category plays no part in the matching.
                    SetEntityList(unix, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertwmiaction" || subtype.ToLower() == "correction")
                {
                    SetEntityList(wmi, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alerthelpdesk" || subtype.ToLower() == "notification")
                {
                    SetEntityList(helpdesk, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alerteventlog" || subtype.ToLower() == "notification")
                {
                    SetEntityList(eventlog, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alertps" || subtype.ToLower() == "notification")
                {
                    SetEntityList(ps, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
                if (String.IsNullOrEmpty(subtype) || subtype.ToLower() == "alerttweet" || subtype.ToLower() == "notification")
                {
                    // tweet is the last kind written; the kinds are processed one after another,
                    // each with its own context and saves.
                    SetEntityList(tweet, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
            }
        }
    }
}
