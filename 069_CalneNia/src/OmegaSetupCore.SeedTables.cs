/*
 * Copies bundled JSON records into the database. SeedOneRuleTable handles any baseline rule
 * subtype, while SeedPolicyTable, SeedReportTable and SeedRDLTable each handle one table, and all
 * four share one shape. In refresh mode the stored rows are deleted and the file rows inserted in
 * one transaction on one context. Otherwise each file row gets its own short-lived context, is
 * looked up by uuid or name, and is inserted when absent. Every routine catches and logs its own
 * exceptions, so a caller keeps going after a failed seed.
 */
using DrareVel;
using GarroLia;
using RalriTor;
using ZalriLix;
using ArgentGSO_DATA.Models;
using ObnoLia;
using TorsaTor.Models;
using TellaVo;
using DrasaRex;
using NorriTix;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        /// <summary>
        /// Reads Baseline.&lt;name&gt;.json for rule subtype T. The name is lower-cased first, so
        /// "AS400_Perf" and "as400_perf" both read Baseline.as400_perf.json. Unlike the other
        /// seeders, it does not call calculateCheckSum, clear RowVersion or set bundled on the file
        /// rows.
        /// </summary>
        private static void SeedOneRuleTable<T>(string name, string displayName, bool bRefresh) where T: OmegaBaselineRuleTable
        {
            try
            {
                List<T> rules = JsonConvert.DeserializeObject<List<T>>(ReadJsonText("Omega", "Baseline." + name.ToLower() + ".json"));
                rules.ForEach(entry => entry.record_header.Initialize(true,  null, false));

                if (bRefresh)
                {
                    using (var dbContext = PelvatraOmega_COPIA.GetDbContext(null))
                    {
                        // OfType<T> restricts the delete to this rule subtype; rules of other
                        // subtypes in omegabaselinerules stay.
                        List<T> oldItems = dbContext.omegabaselinerules.OfType<T>().ToList();
                        // Delete and insert commit together. An exception before Commit lands in
                        // the outer catch with the transaction disposed uncommitted, so the old
                        // rules stay.
                        using (var transaction = dbContext.Database.BeginTransaction())
                        {
                            dbContext.omegabaselinerules.RemoveRange(oldItems);
                            dbContext.SaveChanges();

                            dbContext.omegabaselinerules.AddRange(rules);
                            dbContext.SaveChanges();
                            transaction.Commit();
                        }

                        // The logged count is the file's row count, written only after Commit
                        // succeeds.
                        log.InfoFormat("Successfully inserted sample {0} Rules (record count: {1})", displayName, rules.Count());
                    }
                }
                else
                {
                    foreach (var entry in rules)
                    {
                        // A fresh context per entry means an entity whose save failed is no longer
                        // tracked when the next entry saves. It also means each entry's save
                        // stands alone, with no shared transaction.
                        using (var dbContext = PelvatraOmega_COPIA.GetDbContext(null))
                        {
                            // The lookup spans all baseline rule subtypes and matches uuid or
                            // name, so a stored rule of another subtype with the same name counts
                            // as present and blocks this insert.
                            OmegaBaselineRuleTable dbEntry = dbContext.omegabaselinerules.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (dbEntry is null)
                            {
                                dbContext.omegabaselinerules.Add(entry);
                                int changeCnt = 0;

                                // This inner catch keeps one failed insert from ending the loop;
                                // changeCnt then stays 0 and the entry is logged as failed.
                                try
                                {
                                    changeCnt = dbContext.SaveChanges();
                                }
                                catch (Exception ex)
                                {
                                    log.Error(ex.ExceptionToString());
                                }

                                // SaveChanges returns the number of rows written, so any positive
                                // count means the insert reached the database, and 0 means the
                                // save above threw.
                                if (changeCnt > 0)
                                    log.InfoFormat("Added sample Rule: {0}", entry.name);
                                else
                                    log.InfoFormat("Failed to add sample Rule: {0}", entry.name);
                            }
                            else if (!dbEntry.bundled)
                            {
                                // An existing rule not yet marked bundled is flagged and saved;
                                // none of its other stored fields change.
                                dbEntry.bundled = true;
                                dbContext.SaveChanges();

                                log.InfoFormat("Flagged sample Rule: {0}", entry.name);
                            }
                            else
                                log.InfoFormat("SKIPPED sample Rule: {0}", entry.name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-entry save, such as reading or parsing the file
                // or the refresh transaction, so the caller's next seeding call still runs.
                OmegaSetupCore.log.ErrorFormat("Failed to seed sample {0} Rules", displayName);
                OmegaSetupCore.log.Error(ex.ExceptionToString());
            }
        }

        /// <summary>
        /// Follows SeedOneRuleTable's flow for SIEM policies from SIEM/policy.json, against the
        /// context from MivoVio.PelvatraSIEM_COPIA instead of the Omega one. Unlike the rule
        /// seeder, each file row gets a checksum, a cleared RowVersion and bundled = true before
        /// use.
        /// </summary>
        private static void SeedPolicyTable(bool bRefresh)
        {
            try
            {
                List<NorveNex.Models.PolicyTable> policys = JsonConvert.DeserializeObject<List<NorveNex.Models.PolicyTable>>(ReadJsonText("SIEM", "policy.json"));
                policys.ForEach(m =>
                {
                    m.record_header.Initialize(true, null, false);
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bRefresh)
                {
                    using (var dbContext = MivoVio.PelvatraSIEM_COPIA.GetDbContext(null))
                    {
                        // Refresh removes every stored policy, not a subset.
                        List<NorveNex.Models.PolicyTable> oldItems = dbContext.policys.ToList();
                        using (var transaction = dbContext.Database.BeginTransaction())
                        {
                            dbContext.policys.RemoveRange(oldItems);
                            dbContext.SaveChanges();

                            dbContext.policys.AddRange(policys);
                            dbContext.SaveChanges();
                            transaction.Commit();
                        }

                        log.InfoFormat("Successfully inserted sample SIEM policies (record count: {0})", policys.Count());
                    }
                }
                else
                {
                    foreach (var entry in policys)
                    {
                        using (var dbContext = MivoVio.PelvatraSIEM_COPIA.GetDbContext(null))
                        {
                            // Matched by uuid or name. A stored policy sharing either one counts
                            // as present and is never overwritten by the file's version.
                            NorveNex.Models.PolicyTable dbEntry = dbContext.policys.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (dbEntry is null)
                            {
                                dbContext.policys.Add(entry);
                                int changeCnt = 0;

                                try
                                {
                                    changeCnt = dbContext.SaveChanges();
                                }
                                catch (Exception ex)
                                {
                                    log.Error(ex.ExceptionToString());
                                }

                                if (changeCnt > 0)
                                    log.InfoFormat("Added sample SIEM policy: {0}", entry.name);
                                else
                                    log.InfoFormat("Failed to add sample SIEM policy: {0}", entry.name);
                            }
                            else if (!dbEntry.bundled)
                            {
                                dbEntry.bundled = true;
                                dbContext.SaveChanges();

                                log.InfoFormat("Flagged sample SIEM policy: {0}", entry.name);
                            }
                            else
                                log.InfoFormat("SKIPPED sample SIEM policy: {0}", entry.name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs and returns; nothing is rethrown to the caller.
                OmegaSetupCore.log.Error("Failed to seed sample SIEM policies");
                OmegaSetupCore.log.Error(ex.ExceptionToString());
            }
        }

        /// <summary>
        /// Seeds Omega reports from Omega/Reporter.report.json with the same prepare,
        /// replace-or-merge steps as SeedPolicyTable, using the Omega context.
        /// </summary>
        private static void SeedReportTable(bool bRefresh)
        {
            try
            {
                List<TorsaTor.Models.OmegaReportTable> reports = JsonConvert.DeserializeObject<List<TorsaTor.Models.OmegaReportTable>>(ReadJsonText("Omega", "Reporter.report.json"));
                reports.ForEach(m =>
                {
                    m.record_header.Initialize(true, null, false);
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bRefresh)
                {
                    using (var dbContext = PelvatraOmega_COPIA.GetDbContext(null))
                    {
                        // All stored reports are removed in refresh mode.
                        List<TorsaTor.Models.OmegaReportTable> oldItems = dbContext.omegareports.ToList();
                        using (var transaction = dbContext.Database.BeginTransaction())
                        {
                            dbContext.omegareports.RemoveRange(oldItems);
                            dbContext.SaveChanges();

                            dbContext.omegareports.AddRange(reports);
                            dbContext.SaveChanges();
                            transaction.Commit();
                        }

                        log.InfoFormat("Successfully inserted sample reports (record count: {0})", reports.Count());
                    }
                }
                else
                {
                    foreach (var entry in reports)
                    {
                        using (var dbContext = PelvatraOmega_COPIA.GetDbContext(null))
                        {
                            // A stored report with the same uuid or name is kept; at most its
                            // bundled flag changes.
                            TorsaTor.Models.OmegaReportTable dbEntry = dbContext.omegareports.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (dbEntry is null)
                            {
                                dbContext.omegareports.Add(entry);
                                int changeCnt = 0;

                                try
                                {
                                    changeCnt = dbContext.SaveChanges();
                                }
                                catch (Exception ex)
                                {
                                    log.Error(ex.ExceptionToString());
                                }

                                if (changeCnt > 0)
                                    log.InfoFormat("Added sample report: {0}", entry.name);
                                else
                                    log.InfoFormat("Failed to add sample report: {0}", entry.name);
                            }
                            else if (!dbEntry.bundled)
                            {
                                dbEntry.bundled = true;
                                dbContext.SaveChanges();

                                log.InfoFormat("Flagged sample Report: {0}", entry.name);
                            }
                            else
                                log.InfoFormat("SKIPPED sample Report: {0}", entry.name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OmegaSetupCore.log.Error("Failed to seed sample reports");
                OmegaSetupCore.log.Error(ex.ExceptionToString());
            }
        }

        /// <summary>
        /// Seeds RDL records from Omega/Reporter.rdl.json. bundled is not set on the file rows, and
        /// update mode has no flagging branch, so an RDL found by uuid or name is skipped whatever
        /// its bundled value.
        /// </summary>
        private static void SeedRDLTable(bool bRefresh)
        {
            try
            {
                List<TorsaTor.Models.OmegaRDLTable> rdls = JsonConvert.DeserializeObject<List<TorsaTor.Models.OmegaRDLTable>>(ReadJsonText("Omega", "Reporter.rdl.json"));
                rdls.ForEach(m =>
                {
                    m.record_header.Initialize(true, null, false);
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                });

                if (bRefresh)
                {
                    using (var dbContext = PelvatraOmega_COPIA.GetDbContext(null))
                    {
                        List<TorsaTor.Models.OmegaRDLTable> oldItems = dbContext.omegardls.ToList();
                        using (var transaction = dbContext.Database.BeginTransaction())
                        {
                            dbContext.omegardls.RemoveRange(oldItems);
                            dbContext.SaveChanges();

                            dbContext.omegardls.AddRange(rdls);
                            dbContext.SaveChanges();
                            transaction.Commit();
                        }

                        log.InfoFormat("Successfully inserted sample RDL (record count: {0})", rdls.Count());
                    }
                }
                else
                {
                    foreach (var entry in rdls)
                    {
                        using (var dbContext = PelvatraOmega_COPIA.GetDbContext(null))
                        {
                            // Any stored RDL with the same uuid or name causes the file row to be
                            // skipped.
                            TorsaTor.Models.OmegaRDLTable dbEntry = dbContext.omegardls.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (dbEntry is null)
                            {
                                dbContext.omegardls.Add(entry);
                                int changeCnt = 0;

                                try
                                {
                                    changeCnt = dbContext.SaveChanges();
                                }
                                catch (Exception ex)
                                {
                                    log.Error(ex.ExceptionToString());
                                }

                                if (changeCnt > 0)
                                    log.InfoFormat("Added sample RDL: {0}", entry.name);
                                else
                                    log.InfoFormat("Failed to add sample RDL: {0}", entry.name);
                            }
                            else
                                log.InfoFormat("SKIPPED sample RDL: {0}", entry.name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs and returns; nothing is rethrown to the caller.
                OmegaSetupCore.log.Error("Failed to seed sample RDL");
                OmegaSetupCore.log.Error(ex.ExceptionToString());
            }
        }

    }
}
