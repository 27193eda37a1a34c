/*
 * Loads the bundled baseline data for the Omega database from JSON files and writes it through the
 * Omega database context. SeedOmegaBaslineDatabase first hands nineteen rule kinds to
 * SeedOneRuleTable, then handles relators and six network scan kinds itself, each in its own try
 * block so that a failing kind is logged and the rest still run. The bFresh flag picks the mode
 * for every kind. When it is true, the stored rows of that kind are deleted and replaced by the
 * file's rows inside one transaction. When it is false, stored rows that match a file row by uuid
 * or name are only flagged as bundled, and apart from one named relator nothing is inserted here.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using log4net;
using DrareVel;
using NorriTix;
using GarroLia;
using System.Management.Automation;
using ObnoLia;
using Newtonsoft.Json;
using System.Collections.Generic;
using TorsaTor.Models;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {

        
        /// <summary>
        /// Returns the whole text of the named file as one string, read through the reader from
        /// GetJsonStreamReader and disposed once the text is read; folder and fileName are passed
        /// through unchanged, as in ("Omega", "Baseline.relator.json").
        /// </summary>
        private static string ReadJsonText(string folder, string fileName)
        {
            using (var reader = GetJsonStreamReader(folder, fileName))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The context opened here serves only the relator and scan blocks. Each SeedOneRuleTable
        /// call opens its own context, so every rule kind has been saved or has failed before any
        /// relator work starts. bFresh true means replace stored rows; false means keep them and
        /// only mark matches as bundled.
        /// </summary>
        private static void SeedOmegaBaslineDatabase(bool bFresh)
        {
            using (var db = PelvatraOmega_COPIA.GetDbContext(null))
            {
                // Each call reads Baseline.<name>.json, so "sla" reads Baseline.sla.json; the
                // display name appears only in log text. A failure inside one call is logged there
                // and the next call still runs.
                SeedOneRuleTable<OmegaRuleSLATable>("sla", "Service Level Agreement", bFresh);
                SeedOneRuleTable<OmegaRuleCommandTable>("command", "System Command", bFresh);
                SeedOneRuleTable<OmegaRuleAS400StatusTable>("as400_status", "iSeries Status", bFresh);
                SeedOneRuleTable<OmegaRuleAS400PerfTable>("as400_perf", "iSeries Performance", bFresh);
                SeedOneRuleTable<OmegaRuleAS400TextTable>("as400_text", "iSeries System Text", bFresh);
                SeedOneRuleTable<OmegaRuleAS400MsgQTable>("as400_msgq", "iSeries Message Queue", bFresh);
                SeedOneRuleTable<OmegaRuleWUSTable>("wus", "WUS", bFresh);
                SeedOneRuleTable<OmegaRulePrinterTable>("printer", "Printer", bFresh);
                SeedOneRuleTable<OmegaRuleRegTable>("registry", "Registry", bFresh);
                SeedOneRuleTable<OmegaRuleFileTable>("file", "System File", bFresh);
                SeedOneRuleTable<OmegaRuleConnectTable>("connect", "System Connectivity", bFresh);
                SeedOneRuleTable<OmegaRuleSSLCertTable>("sslcert", "SSL Certificate", bFresh);
                SeedOneRuleTable<OmegaRulePSTable>("ps", "PowerShell", bFresh);
                SeedOneRuleTable<OmegaRuleWMITable>("wmi", "WMI", bFresh);
                SeedOneRuleTable<OmegaRuleUnixTable>("unix", "LINUX/Unix", bFresh);
                SeedOneRuleTable<OmegaRuleDownTable>("down", "System Down", bFresh);
                SeedOneRuleTable<OmegaRuleServiceTable>("service", "Service", bFresh);
                SeedOneRuleTable<OmegaRuleProcTable>("proc", "Program", bFresh);
                SeedOneRuleTable<OmegaRulePerfTable>("perf", "Performance", bFresh);
                
                // Let's add relators too
                if (!bFresh){
                    // Update mode keeps existing relators. The only row that can be inserted is
                    // ENTERPRISE_APPLICATION_OBJECT_STATUS, and only when the database lacks it
                    // and the file holds it.
                    try
                    {
                        
                        var _relators = JsonConvert.DeserializeObject<List<OmegaRelatorTable>>(ReadJsonText("Omega", "Baseline.relator.json"));
                        // Every file row gets a freshly initialized record header, a checksum
                        // computed after that header is set, a cleared RowVersion and bundled set
                        // to true, so the file's own values for RowVersion and bundled are
                        // overwritten before any insert.
                        _relators.ForEach(m => { m.record_header.Initialize(true); m.record_header.md5_checksum = m.calculateCheckSum();m.RowVersion = null; m.bundled = true; });
                        // Looked up by name only; if several stored rows carry this name,
                        // FirstOrDefault takes one of them.
                        var existingRelator = db.omegarelators.Where(m => m.name == "ENTERPRISE_APPLICATION_OBJECT_STATUS").FirstOrDefault();
                        if (existingRelator == null)
                        {
                            existingRelator = _relators.Where(m => m.name == "ENTERPRISE_APPLICATION_OBJECT_STATUS").FirstOrDefault();
                            if(existingRelator != null)
                            {
                                // The file's row is added and saved at once. It already has
                                // bundled = true, so the flagging loop below finds it and leaves
                                // it unchanged.
                                db.omegarelators.Add(existingRelator);
                                db.SaveChanges();
                                MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted sample Relators ({0})", "ENTERPRISE_APPLICATION_OBJECT_STATUS"));
                            }
                        }
                        // Flags each stored relator that matches a file row by uuid or by name and
                        // is not yet bundled. File rows with no stored match are not inserted in
                        // this mode, and stored fields other than bundled keep their values.
                        foreach (var entry in _relators)
                        {
                            var existingEntry = db.omegarelators.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if( (existingEntry != null && existingEntry.bundled== false))
                            {
                                existingEntry.bundled = true;
                                // Saved per entry with no transaction, so entries flagged before
                                // an exception stay saved when the catch below ends the loop.
                                db.SaveChanges();
                                log.InfoFormat("Flagged sample Relator: {0}", entry.name);
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        // Any failure while reading, parsing or saving is only logged; the network
                        // scan blocks below still run.
                        log.Error(ex.ToString());
                    }
                }
                else
                {
                    // Replace mode removes every stored relator, not only those named in the file,
                    // and then inserts the full file list.
                    try
                    {

                        var _relators = JsonConvert.DeserializeObject<List<OmegaRelatorTable>>(ReadJsonText("Omega", "Baseline.relator.json"));
                        _relators.ForEach(m => { m.record_header.Initialize(true); m.record_header.md5_checksum = m.calculateCheckSum(); m.RowVersion = null; m.bundled = true; });
                        var oldBaselineData = db.omegarelators.OrderBy(a => a.name).ToList();
                        // Delete and insert share one transaction. If the insert's SaveChanges
                        // throws, control leaves the using block without Commit, the delete is
                        // rolled back and the old relators remain.
                        using (var transaction = db.Database.BeginTransaction())
                        {
                            db.omegarelators.RemoveRange(oldBaselineData);
                            // The delete is written before the rows are added, inside the same
                            // transaction, so the inserts reach the database only after the old
                            // rows are gone.
                            db.SaveChanges();
                            db.omegarelators.AddRange(_relators);
                            db.SaveChanges();
                            transaction.Commit();
                        }
                        // The count is the number of rows read from the file, so a file holding 12
                        // relators logs "record count: 12". It is logged only after Commit, so a
                        // failed transaction never reports a count.
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted sample Relators (record count: {0})", _relators.Count()));
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.ToString());
                    }

                }
                // Adding network scans
                try
                {
                    

                    // Active Directory scans follow the relator pattern, except that update mode
                    // inserts nothing at all. This block, like the five after it, has its own try,
                    // so a failure here does not stop the printer, cluster, IP, SNMP or Vim scans.
                    var _networkScanAD = JsonConvert.DeserializeObject<List<OmegaNetworkScanADTable>>(ReadJsonText("Omega", "Baseline.networkscan_ad.json"));
                    _networkScanAD.ForEach(m => { m.record_header.Initialize(true); m.record_header.md5_checksum = m.calculateCheckSum(); m.RowVersion = null; m.bundled = true; });

                    if (bFresh)
                    {
                        // OfType limits the delete to scans of this kind, so refreshing one kind
                        // leaves the other kinds in the shared omeganetworkscans set untouched.
                        var oldNetworkScanAD = db.omeganetworkscans.OfType<OmegaNetworkScanADTable>().OrderBy(a => a.name).ToList();
                        using (var transaction = db.Database.BeginTransaction())
                        {
                            db.omeganetworkscans.RemoveRange(oldNetworkScanAD);
                            db.SaveChanges();
                            db.omeganetworkscans.AddRange(_networkScanAD);
                            db.SaveChanges();
                            transaction.Commit();
                        }
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted sample Active Directory Network Scan (record count: {0})", _networkScanAD.Count()));
                    }else
                    {
                        // Update mode only marks stored scans as bundled; file rows with no stored
                        // match are never added here.
                        foreach (var entry in _networkScanAD)
                        {
                            // Unlike the delete above, this lookup runs over the whole
                            // omeganetworkscans set, so a stored scan of any kind with the same
                            // uuid or name counts as the match.
                            var existingEntry = db.omeganetworkscans.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if ((existingEntry != null && existingEntry.bundled == false))
                            {
                                existingEntry.bundled = true;
                                db.SaveChanges();
                                log.InfoFormat("Flagged sample Network Scan: {0}", entry.name);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logged only; processing moves on to the printer scans.
                    log.Error(ex.ToString());
                }
                try
                {

                   

                    // Printer scans use the same load, replace and flag steps as the Active
                    // Directory block, reading Baseline.networkscan_printer.json.
                    var _networkScanPrinter = JsonConvert.DeserializeObject<List<OmegaNetworkScanPrinterTable>>(ReadJsonText("Omega", "Baseline.networkscan_printer.json"));
                    _networkScanPrinter.ForEach(m => { m.record_header.Initialize(true); m.record_header.md5_checksum = m.calculateCheckSum(); m.RowVersion = null; m.bundled = true; });
                    if (bFresh)
                    {
                        // Only printer-kind rows are deleted in replace mode.
                        var oldNetworkScanPrinter = db.omeganetworkscans.OfType<OmegaNetworkScanPrinterTable>().OrderBy(a => a.name).ToList();
                        using (var transaction = db.Database.BeginTransaction())
                        {
                            db.omeganetworkscans.RemoveRange(oldNetworkScanPrinter);
                            db.SaveChanges();
                            db.omeganetworkscans.AddRange(_networkScanPrinter);
                            db.SaveChanges();
                            transaction.Commit();
                        }
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted sample Printer Network Scan (record count: {0})", _networkScanPrinter.Count()));
                    }
                    else
                    {
                        foreach (var entry in _networkScanPrinter)
                        {
                            var existingEntry = db.omeganetworkscans.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if ((existingEntry != null && existingEntry.bundled == false))
                            {
                                existingEntry.bundled = true;
                                db.SaveChanges();
                                log.InfoFormat("Flagged sample Network Scan: {0}", entry.name);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure here is logged and the cluster scans still run.
                    log.Error(ex.ToString());
                }
                try
                {

                   
                    // Cluster scans come from Baseline.networkscan_cluster.json and follow the
                    // same steps.
                    var _networkScanCluster = JsonConvert.DeserializeObject<List<OmegaNetworkScanClusterTable>>(ReadJsonText("Omega", "Baseline.networkscan_cluster.json"));
                    _networkScanCluster.ForEach(m => { m.record_header.Initialize(true); m.record_header.md5_checksum = m.calculateCheckSum(); m.RowVersion = null; m.bundled = true; });
                    if (bFresh)
                    {
                        // Only cluster-kind rows are removed before the insert.
                        var oldNetworkScanCluster = db.omeganetworkscans.OfType<OmegaNetworkScanClusterTable>().OrderBy(a => a.name).ToList();
                        using (var transaction = db.Database.BeginTransaction())
                        {
                            db.omeganetworkscans.RemoveRange(oldNetworkScanCluster);
                            db.SaveChanges();
                            db.omeganetworkscans.AddRange(_networkScanCluster);
                            db.SaveChanges();
                            transaction.Commit();
                        }
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted sample Cluster Network Scan (record count: {0})", _networkScanCluster.Count()));
                    }
                    else
                    {
                        foreach (var entry in _networkScanCluster)
                        {
                            var existingEntry = db.omeganetworkscans.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if ((existingEntry != null && existingEntry.bundled == false))
                            {
                                existingEntry.bundled = true;
                                db.SaveChanges();
                                log.InfoFormat("Flagged sample Network Scan: {0}", entry.name);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure here is logged and the IP scans still run.
                    log.Error(ex.ToString());
                }
                try
                {

                   
                    // IP scans come from Baseline.networkscan_ip.json; replace mode touches only
                    // the IP kind.
                    var _networkScanIP = JsonConvert.DeserializeObject<List<OmegaNetworkScanIPTable>>(ReadJsonText("Omega", "Baseline.networkscan_ip.json"));
                    _networkScanIP.ForEach(m => { m.record_header.Initialize(true); m.record_header.md5_checksum = m.calculateCheckSum(); m.RowVersion = null; m.bundled = true; });
                    if (bFresh)
                    {
                        var oldNetworkScanIP = db.omeganetworkscans.OfType<OmegaNetworkScanIPTable>().OrderBy(a => a.name).ToList();
                        using (var transaction = db.Database.BeginTransaction())
                        {
                            db.omeganetworkscans.RemoveRange(oldNetworkScanIP);
                            db.SaveChanges();
                            db.omeganetworkscans.AddRange(_networkScanIP);
                            db.SaveChanges();
                            transaction.Commit();
                        }
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted sample IP Network Scan (record count: {0})", _networkScanIP.Count()));
                    }
                    else
                    {
                        foreach (var entry in _networkScanIP)
                        {
                            var existingEntry = db.omeganetworkscans.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if ((existingEntry != null && existingEntry.bundled == false))
                            {
                                existingEntry.bundled = true;
                                db.SaveChanges();
                                log.InfoFormat("Flagged sample Network Scan: {0}", entry.name);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure here is logged and the SNMP scans still run.
                    log.Error(ex.ToString());
                }
                try
                {

                    
                    // SNMP scans come from Baseline.networkscan_snmp.json; replace mode touches
                    // only the SNMP kind.
                    var _networkScanSnmp = JsonConvert.DeserializeObject<List<OmegaNetworkScanSnmpTable>>(ReadJsonText("Omega", "Baseline.networkscan_snmp.json"));
                    _networkScanSnmp.ForEach(m => { m.record_header.Initialize(true); m.record_header.md5_checksum = m.calculateCheckSum(); m.RowVersion = null; m.bundled = true; });
                    if (bFresh)
                    {
                        var oldNetworkScanSnmp = db.omeganetworkscans.OfType<OmegaNetworkScanSnmpTable>().OrderBy(a => a.name).ToList();
                        using (var transaction = db.Database.BeginTransaction())
                        {
                            db.omeganetworkscans.RemoveRange(oldNetworkScanSnmp);
                            db.SaveChanges();
                            db.omeganetworkscans.AddRange(_networkScanSnmp);
                            db.SaveChanges();
                            transaction.Commit();
                        }
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted sample SNMP Network Scan (record count: {0})", _networkScanSnmp.Count()));
                    }
                    else
                    {
                        foreach (var entry in _networkScanSnmp)
                        {
                            var existingEntry = db.omeganetworkscans.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if ((existingEntry != null && existingEntry.bundled == false))
                            {
                                existingEntry.bundled = true;
                                db.SaveChanges();
                                log.InfoFormat("Flagged sample Network Scan: {0}", entry.name);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure here is logged and the Vim scans still run.
                    log.Error(ex.ToString());
                }
                try
                {

       
                    // This is the last seeding block; after its catch the outer using disposes the
                    // context opened at the start.
                    var _networkScanV = JsonConvert.DeserializeObject<List<OmegaNetworkScanVimTable>>(ReadJsonText("Omega", "Baseline.networkscan_vim.json"));
                    _networkScanV.ForEach(m => { m.record_header.Initialize(true); m.record_header.md5_checksum = m.calculateCheckSum(); m.RowVersion = null; m.bundled = true; });
                    if (bFresh)
                    {
                        var oldNetworkScanV = db.omeganetworkscans.OfType<OmegaNetworkScanVimTable>().OrderBy(a => a.name).ToList();
                        using (var transaction = db.Database.BeginTransaction())
                        {
                            db.omeganetworkscans.RemoveRange(oldNetworkScanV);
                            db.SaveChanges();
                            db.omeganetworkscans.AddRange(_networkScanV);
                            db.SaveChanges();
                            transaction.Commit();
                        }
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted sample Vim Network Scan (record count: {0})", _networkScanV.Count()));
                    }
                    else
                    {
                        foreach (var entry in _networkScanV)
                        {
                            var existingEntry = db.omeganetworkscans.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if ((existingEntry != null && existingEntry.bundled == false))
                            {
                                existingEntry.bundled = true;
                                db.SaveChanges();
                                log.InfoFormat("Flagged sample Network Scan: {0}", entry.name);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logged only; the method then returns normally to its caller.
                    log.Error(ex.ToString());
                }


            }
        }
        

        }
}
