/*
 * Compares a list of baseline rules received as JSON with the rows of the same type held by the
 * repository, and writes the differences in either direction. EvaluateJsonChanges works out which
 * incoming names carry a later modify time than the stored row.
 * EvaluateChangesForUpdateDbBaselineRuleListJson then removes stored rules missing from the list,
 * re-adds the list as clones with fresh child uuids, and updates or adds the changed ones with
 * audit records. PrepareJson and RemoveNotModified go the other way: they return clones of the
 * stored rules that are newer than the JSON copy, or of all of them. Several of these methods
 * change the caller's list in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorsaTor.Models;
using log4net;
using RalriTor;
using ObnoLia;
using MivoVio;
using TorsaTor;

namespace AlbeRia
{
    public partial class OmegaBaselineRuleXferDataJson : CoreXferDataJson
    {

        #region json RESTore

        /// <summary>
        /// JSON - add to DB or update DB with the list from Agent 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tableList"></param>
        public void UpdateRestoreBaselineRuleListJson<T>(List<T> tableList) where T : OmegaBaselineRuleTable
        {
            // This method only validates the repository for T and logs the count; the list itself
            // is left as it is. In the log format the count fills {0} and the type name fills {1}.
            ValidateDB<T>();
            _log.InfoFormat("****** Total number of baseline rule [{1}] to restore is {0} ******", tableList.Count, _type_name);
        }

        #endregion



        #region JSON Compare changes




        /// <summary>
        /// Deletes, re-adds and updates rules so the repository follows tableList. Before the final
        /// step, tableList is trimmed in place to the changed names. Any failure inside the try
        /// block is rethrown as a new Exception.
        /// </summary>
        public void EvaluateChangesForUpdateDbBaselineRuleListJson<T>(List<T> tableList) where T : OmegaBaselineRuleTable
        {
            Dictionary<string, DateTime> dict = null;
            List<string> changeList;

            // changeList holds only names already stored whose incoming modify_time_utc is later
            // than the stored one, spelled as they arrived.
            EvaluateJsonChanges(tableList, out dict, out changeList);


            #region Delete obsolete rule
            // Any stored rule whose name matches no incoming name, compared without case, is
            // handed to RemoveEntity. An empty tableList therefore removes every stored rule of
            // this type.
            _repo.GetEntities().Where(m => 
                !tableList.Any(x => string.Compare(x.name, m.name, true) == 0)).ToList().ForEach(m => _repo.RemoveEntity(m));
            #endregion

            #region Add or update any change rule
            // changeList.Contains is case-sensitive, so only rules spelled exactly as in
            // changeList get their child rows' parent links cleared. Each child collection is
            // replaced by a new list holding the same rows.
            tableList.Where(m => changeList.Contains(m.name)).ToList().ForEach(rule =>
                {
                    //Don't add Ownership and SLA child tables
                    if (rule is OmegaRuleSLATable || rule is OmegaRulePrinterTable || rule is OmegaRuleWUSTable ||
                        rule is OmegaRuleRegTable || rule is OmegaRuleConnectTable || rule is OmegaRuleFileTable ||
                        rule is OmegaRuleCommandTable || rule is OmegaRuleSSLCertTable) { }

                    else if (rule is OmegaRuleDownTable)
                    {
                        OmegaRuleDownTable typedRule = rule as OmegaRuleDownTable;
                        List<OmegaRuleDownScriptTable> moList = typedRule.omegaruledownscripts.ToList();
                        moList.ForEach(m => m.parent = null);
                        typedRule.omegaruledownscripts = moList;

                        List<OmegaRuleDownCascadeLogicTable> lgt = typedRule.omegaruledowncascadelogics.ToList();
                        lgt.ForEach(m => m.parent = null);
                        typedRule.omegaruledowncascadelogics = lgt;
                    }
                    else if (rule is OmegaRuleServiceTable)
                    {
                        OmegaRuleServiceTable typedRule = rule as OmegaRuleServiceTable;
                        List<OmegaRuleOneServiceTable> moList = typedRule.omegaruleoneservices.ToList();
                        moList.ForEach(m => m.parent = null);
                        typedRule.omegaruleoneservices = moList;
                    }
                    else if (rule is OmegaRuleProcTable)
                    {
                        OmegaRuleProcTable typedRule = rule as OmegaRuleProcTable;
                        List<OmegaRuleOneProcTable> moList = typedRule.omegaruleoneprocs.ToList();
                        moList.ForEach(m => m.parent = null);
                        typedRule.omegaruleoneprocs = moList;
                    }
                    else if (rule is OmegaRulePerfTable)
                    {
                        OmegaRulePerfTable typedRule = rule as OmegaRulePerfTable;
                        List<OmegaRuleOneCounterTable> moList = typedRule.omegaruleonecounters.ToList();
                        moList.ForEach(m => m.parent = null);
                        typedRule.omegaruleonecounters = moList;
                    }
                    else if (rule is OmegaRulePSTable)
                    {
                        OmegaRulePSTable typedRule = rule as OmegaRulePSTable;
                        List<OmegaRulePSParamTable> moList = typedRule.omegarulepsparams.ToList();
                        moList.ForEach(m => m.parent = null);
                        typedRule.omegarulepsparams = moList;
                    }
                    else if (rule is OmegaRuleWMITable)
                    {
                        OmegaRuleWMITable typedRule = rule as OmegaRuleWMITable;
                        List<OmegaRuleWMIParamTable> moList = typedRule.omegarulewmiparams.ToList();
                        moList.ForEach(m => m.parent = null);
                        typedRule.omegarulewmiparams = moList;
                    }
                    else if (rule is OmegaRuleUnixTable)
                    {
                        OmegaRuleUnixTable typedRule = rule as OmegaRuleUnixTable;
                        List<OmegaRuleUnixParamTable> moList = typedRule.omegaruleunixparams.ToList();
                        moList.ForEach(m => m.parent = null);
                        typedRule.omegaruleunixparams = moList;
                    }
                });
            #endregion


            try
            {

                #region Removal
                _repo.RemoveEntity();
                #endregion

                #region Addition
                //This is a sorted list for creation
                List<T> tableListSorted = tableList.ToList();
                // The sort works on a copy and ignores case, so tableList keeps its own order. For
                // example, b, A, c are added as A, b, c.
                tableListSorted.Sort(delegate(T m1, T m2)
                {
                    return String.Compare(m1.name, m2.name, true);
                });


                tableListSorted.ForEach(m =>
                    {

                        //Clone each record and add to the DB
                        T data;
                        m.Clone(out data);

                        //Re-assign Child Data from this new conversion
                        if (data is OmegaRulePSTable)
                        {
                            OmegaRulePSTable temp = data as OmegaRulePSTable;
                            temp.omegarulepsparams.ToList().ForEach(r =>
                                {
                                    // Every child row of the clone gets a new uuid, and its
                                    // mother_uuid is set to the clone's uuid. This links the
                                    // children to the rule being added rather than to the ids they
                                    // arrived with.
                                    r.uuid = Guid.NewGuid();
                                    r.mother_uuid = data.uuid;
                                });
                        }
                        else if (data is OmegaRuleWMITable)
                        {
                            OmegaRuleWMITable temp = data as OmegaRuleWMITable;
                            temp.omegarulewmiparams.ToList().ForEach(r =>
                            {
                                r.uuid = Guid.NewGuid();
                                r.mother_uuid = data.uuid;
                            });
                        }
                        else if (data is OmegaRuleUnixTable)
                        {
                            OmegaRuleUnixTable temp = data as OmegaRuleUnixTable;
                            temp.omegaruleunixparams.ToList().ForEach(r =>
                            {
                                r.uuid = Guid.NewGuid();
                                r.mother_uuid = data.uuid;
                            });
                        }
                        else if (data is OmegaRuleDownTable)
                        {
                            OmegaRuleDownTable temp = data as OmegaRuleDownTable;
                            temp.omegaruledownscripts.ToList().ForEach(r =>
                            {
                                r.uuid = Guid.NewGuid();
                                r.mother_uuid = data.uuid;
                            });
                            temp.omegaruledowncascadelogics.ToList().ForEach(r =>
                            {
                                r.uuid = Guid.NewGuid();
                                r.mother_uuid = data.uuid;
                            });
                        }
                        else if (data is OmegaRuleServiceTable)
                        {
                            OmegaRuleServiceTable temp = data as OmegaRuleServiceTable;
                            temp.omegaruleoneservices.ToList().ForEach(r =>
                            {
                                r.uuid = Guid.NewGuid();
                                r.mother_uuid = data.uuid;
                            });
                        }
                        else if (data is OmegaRuleProcTable)
                        {
                            OmegaRuleProcTable temp = data as OmegaRuleProcTable;
                            temp.omegaruleoneprocs.ToList().ForEach(r =>
                            {
                                r.uuid = Guid.NewGuid();
                                r.mother_uuid = data.uuid;
                            });
                        }
                        else if (data is OmegaRulePerfTable)
                        {
                            OmegaRulePerfTable temp = data as OmegaRulePerfTable;
                            temp.omegaruleonecounters.ToList().ForEach(r =>
                            {
                                r.uuid = Guid.NewGuid();
                                r.mother_uuid = data.uuid;
                            });
                        }

                        //Wipe out update token
                        data.RowVersion = null;

                        //Lock the last param figure out any changes and send to transactional log
                        _repo.AddEntity(data, true);



                    });
                #endregion

                //Actual changes                
                List<string> names_to_restore = changeList;
                //Add new rules, update modified ones
                tableList.RemoveAll(m => !names_to_restore.Contains(m.name));
                // tableList has just been trimmed in place to the names in changeList, with a
                // case-sensitive match. Each remaining rule is matched again without case.
                // CreateOrFind returns a row whose header shows whether it is already stored
                // (is_generated_sn false) or newly made, and that choice picks UpdateEntity or
                // AddEntity.
                var modifiedList = tableList.Where(m => names_to_restore.Any(x => string.Compare(x, m.name, true) == 0)).ToList().Select(m =>
                {
                    BaselineRule data = null;

                    //Clone vs. create new one
                    try
                    {
                        data = _repo.CreateOrFind(m.name);
                        // isExisting is read before Clone, because Clone takes data as an out
                        // argument and so always assigns it anew.
                        bool isExisting = data.record_header.is_generated_sn == false;

                        //Clone each record and add to the DB
                        m.Clone(out data);

                        //Check to see if this a new object to add or just an update to an existing one
                        if (isExisting)
                            _repo.UpdateEntity(data);
                        else
                            _repo.AddEntity(data);
                    }
                    catch (Exception e)
                    {
                        // A failed rule is logged and counted as false, and the loop moves on to
                        // the next rule. The exception fills the {0} placeholder.
                        _log.ErrorFormat("Unable to convert from TO [{0}]", e);
                        return false;
                    }

                    _repo.CreateAddDirtyAuditRecordHelper(data);

                    _log.DebugFormat("Change in [{0}] with rule type [{1}] successful applied ", m.name, _type_name);

                    return true;
                }).ToList().All(ok => ok);
                // modifiedList is true only when every changed rule was applied. The inner ToList
                // makes every rule run before All looks at the results, so one failure does not
                // stop later rules. An empty list counts as SUCCESSFUL.
                _log.WarnFormat("Baseline rule type [{0}] to restore is [{1}]", _type_name, (modifiedList == true) ? "SUCCESSFUL" : "UNSUCCESSFUL");
            }
            catch (Exception e)
            {
                _log.ErrorFormat("Transakcia E R R O R : [{0}]", e);
                // The original exception's text, stack trace included, goes into the message of
                // the new exception, which is what callers catch.
                throw new Exception(String.Format("ERROR while applying change to DB rollback should be issued [{0}]", e));
            }
        }

        /// <summary>
        /// Builds a map from upper-cased name to modify time for the stored rules, and adds the
        /// deleted incoming rules not yet stored, each with its own time. It then lists the
        /// incoming names whose time is strictly later than the mapped one. Example: with DISK
        /// stored at 10:00, and Disk and New arriving at 10:05, only Disk is listed, since New has
        /// no entry. A deleted, unstored rule is mapped to its own time, so it never counts as
        /// later.
        /// </summary>
        private void EvaluateJsonChanges<T>(List<T> tableList, out Dictionary<string, DateTime> dict, out List<string> changeList) where T : OmegaBaselineRuleTable
        {
            var nameTimes = new Dictionary<string, DateTime>();
            dict = nameTimes;
            changeList = new List<string>();


            var volist_all = _repo.GetEntities();
            // Names that differ only in case share one key, and the last row read wins.
            volist_all.ForEach(m => nameTimes[m.name.ToUpper()] = m.modify_time_utc);
            _log.InfoFormat("Total DB record is : {0}", dict.Count);

            //Find All Delete records
            var all_delete = tableList.Where(m => m.isdel == true).ToList();
            all_delete.Where(m => !nameTimes.ContainsKey(m.name.ToUpper())).ToList().ForEach(m => nameTimes[m.name.ToUpper()] = m.modify_time_utc);

            _log.InfoFormat("Total DB + JSON record for same type is : {0}", dict.Count);

            //Find all difference
            var mergedList = tableList.Where(m => nameTimes.ContainsKey(m.name.ToUpper()) && m.modify_time_utc > nameTimes[m.name.ToUpper()]);
            changeList = mergedList.Select(m => m.name).ToList();

            _log.InfoFormat("Total Number of JSON record to write to DB is : {0}", changeList.Count);

            //CM-1803 Add deferred call
            _repo.SaveChanges();
        }


        #endregion

        #region Deal with Local JSON File

        /// <summary>
        /// List of uuids valid to make a decision
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tableList"></param>
        /// <param name="dict"></param>
        private void PrepareJson<T>(List<T> tableList, out Dictionary<string, DateTime> dict) where T : OmegaBaselineRuleTable
        {


            var volist = _repo.GetEntities();
            // Rules flagged isdel are removed from the caller's list in place, so
            // RemoveNotModified never looks them up. The log compares what is left with the stored
            // count.
            tableList.RemoveAll(m => m.isdel == true);
            _log.InfoFormat("Valid record for this agent to check: {0} out of {1}", tableList.Count, volist.Count);

            var nameTimes = new Dictionary<string, DateTime>();
            dict = nameTimes;
            // For duplicate names, compared without case, the time of the last one in the list is
            // kept.
            tableList.ForEach(m => nameTimes[m.name.ToUpper()] = m.record_header.modify_time_utc);
        }

        /// <summary>
        /// Check to see if there is any change before writing back to agent
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tableList"></param>
        /// <param name="isReadFromDbOnly"></param>
        /// <returns></returns>
        public List<T> RemoveNotModified<T>(List<T> tableList, bool isReadFromDbOnly) where T : OmegaBaselineRuleTable
        {
            Dictionary<string, DateTime> queryList;
            PrepareJson(tableList, out queryList);


            // The names passed here are the upper-cased keys from PrepareJson. Each stored rule
            // that comes back is then looked up in queryList by its own upper-cased name.
            var namedList_full = _repo.GetEntityByName(queryList.Keys.ToList());

            List<T> toSaveList = new List<T>();

            if (isReadFromDbOnly == false)
            {
                namedList_full.ForEach(m =>
                                {

                                    // A stored rule is cloned into the result only when its modify
                                    // time is later than the JSON copy's. For example, JSON at
                                    // 10:00 and database at 10:05 adds it, while equal times or a
                                    // newer JSON copy leave it out.
                                    if (queryList[m.name.ToUpper()] >= m.modify_time_utc) { }
                                    else
                                    {
                                        T data;
                                        m.Clone(out data);

                                        toSaveList.Add(data);
                                    }
                                });
                _log.InfoFormat("Difference between Database and JSON is : {0}", toSaveList.Count);
            }
            else
            {
                // With isReadFromDbOnly, every stored rule found is cloned whatever its time, so
                // the JSON is rebuilt from the database.
                namedList_full.ForEach(m =>
                {
                    T data;
                    m.Clone(out data);

                    toSaveList.Add(data);

                });
                _log.InfoFormat("Synchronized Database copy to JSON: {0}", toSaveList.Count);
            }

            // When nothing qualifies, the result is an empty list, not null.
            return toSaveList;
        }
        #endregion




    }
}
