/*
 * Two command-line routines that edit generator data across several databases. SetClusterName
 * renames the cluster of the generator named by GlobalVariables.EngineName: it reads the current
 * cluster and, on a secondary generator, asks the mother generator which cluster names are taken.
 * It then rewrites every motor row in the old cluster, logs a user event and calls
 * StartStopGenerators. FixGenerator, allowed only on a primary generator, replaces an old
 * generator name with a new one in relators, workflows, network scans, CMDB-X node preferred
 * engines and location preferred engines. Both read their inputs from GlobalVariables and report
 * problems by throwing MyUserException.
 */
using JalroRio;
using QuaroVia;
using QuaroVia.Models;
using DrareVel;
using GarroLia;
using DalbeLio;
using ZalriLix;
using ArgentGSO_DATA;
using ArgentGSO_DATA.Models;
using ObnoLia;
using TorsaTor;
using TorsaTor.Models;
using TellaVo;
using MivoVio;
using NorveNex.Models;
using log4net;
using log4net.Config;
using nsoftware.IPWorks;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using static JalteDor.HttpUtilExtension;

namespace TorlaTix
{
    internal partial class Program
    {
        #region *** Primary Batch CLI (main) routines are located here ***

        /// <summary>
        /// Reads the requested name from GlobalVariables.g_value and throws MyUserException on
        /// empty input, on an offload generator, on an unknown EngineName, or when the mother
        /// generator reports the name as taken. Motor rows are matched by the old cluster value, so
        /// every generator sharing that cluster is renamed together.
        /// </summary>
        private static void SetClusterName()
        {
            if (String.IsNullOrEmpty(GlobalVariables.g_value))
            {
                throw new MyUserException("Missing argument: /name: xxxx");
            }
            if (GlobalVariables.g_eEngineType == EngineType.OFFLOAD_GENERATOR)
            {
                throw new MyUserException("Pelvatra Advanced Clustering is not available for Offload Generator");
            }

            string usedClusterName;

            using (ArgentGSO_DataContext ctx = PelvatraGSO_COPIA.GetDbContext())
            {
                // Only the current cluster is taken from this first context. It is disposed before
                // the network call and the later update, which opens a new context with an audit
                // user.
                OmegaMotorTable m = ctx.omegamotors.Where(m1 => m1.name == GlobalVariables.EngineName).FirstOrDefault();

                if (m == null)
                {
                    throw new MyUserException("Generator '{0}' does not exist in selected pool", GlobalVariables.EngineName);
                }

                usedClusterName = m.cluster;
            }

            // The compare ignores case, so changing only the letter case, e.g. 'Alpha' to 'ALPHA',
            // counts as unchanged and returns before any network or database write.
            if (string.Compare(usedClusterName, GlobalVariables.g_value, true) == 0)
            {
                log.InfoFormat("Custer name is not changed ({0})", usedClusterName);
                return;
            }

            // Only secondary generators check the name against clusters used by other pools; a
            // primary generator goes straight to the update.
            if (GlobalVariables.g_eEngineType == EngineType.SECONDARY_GENERATOR)
            {
                #region  *** Get Validation ***

                //Download the used cluster names from the Mother Generator
                List<string> used_clusters;
                bool useHttps = false;
                bool useHttp = false;
                bool useKestrel = false;
                int mother_port = 0;
                string mother_base_url = String.Empty;

                //Check which protocol is configured for C & C
                string config = GlobalVariables.g_configuration.AppSettings.Settings["mother"]?.Value;
                // The 'mother' value is used as the host, either as the socket target or inside
                // the default REST base URL; 'remote' chooses the transport.
                string remote = GlobalVariables.g_configuration.AppSettings.Settings["remote"]?.Value;

                // An empty 'remote', or any value other than 'http' or 'https' (case-insensitive),
                // leaves useHttp false and selects sockets. 'http' and 'https' select the REST
                // API, and only 'https' turns on useHttps.
                if (String.IsNullOrEmpty(remote))
                {
                    useHttps = false;
                    useHttp = false;
                }
                else
                {
                    if (remote.ToLower() == "http")
                    {
                        useHttps = false;
                        useHttp = true;
                        useKestrel = true;
                    }
                    else if (remote.ToLower() == "https")
                    {
                        useHttps = true;
                        useHttp = true;
                        useKestrel = true;
                    }
                    else if (!Boolean.TryParse(remote, out useKestrel))
                    {
                        useKestrel = false;
                    }
                }

                // The socket port comes from mother_ssl_port, read through ConfigurationManager
                // rather than g_configuration. A missing value gives 6101, and non-numeric text
                // such as '61O1' throws.
                if (useHttp == false) //C&C  use Sockets
                {
                    //Fetch mother SSL port setting
                    remote = ConfigurationManager.AppSettings["mother_ssl_port"];
                    if (String.IsNullOrEmpty(remote))
                    {
                        mother_port = 6101;
                    }
                    else if (!Int32.TryParse(remote, out mother_port))
                    {
                        throw new MyUserException("Invalid port format in app.config: {0}", remote);
                    }
                }
                else //C&C  use REST API
                {
                    //Fetch mother https base url setting
                    mother_base_url = ConfigurationManager.AppSettings["mother_base_url"];
                }

                if (useHttp == false) //C&C  use Sockets
                {
                    // Socket path: ConnectSSL to the mother host, send the DaughterCluster
                    // request, then block on eventDone until the reply sets status and data. Any
                    // exception here is rethrown as MyUserException with a simplified message.
                    using (MyIpport myipport = new MyIpport())
                    {
                        try
                        {
                            myipport.ConnectSSL(config, mother_port);
                            myipport.SendReqData(SSLServerRequest.DaughterCluster, null);
                            myipport.eventDone.WaitOne();
                        }
                        catch (System.Exception ex)
                        {
                            throw new DrareVel.MyUserException(ex.ExceptionSimpleToString());
                        }
                        // A non-OK status throws with the returned text, or with 'Unknown' when
                        // none came back. On OK, data is parsed as a JSON list of names with
                        // type-name handling turned off.
                        if (myipport.status != SSLClientStatus.OK)
                        {
                            throw new MyUserException( string.IsNullOrEmpty(myipport.data)? "Unknown": myipport.data);
                        }
                        else
                        {
                            used_clusters = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(myipport.data, new Newtonsoft.Json.JsonSerializerSettings { TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None }); 
                        }
                    }
                }
                else //C&C  use REST API
                {
                    string base_url = mother_base_url;
                    if (String.IsNullOrEmpty(base_url))
                    {
                        base_url = String.Format("{2}://{0}:{1}", config, 6100, useHttps ? "https" : "http");
                    }
                    try
                    {
                        // The request has a 30-second timeout, a JSON Accept header and the
                        // OmegaUser header; Wait blocks this thread until the GET completes.
                        using (var httpClient = new System.Net.Http.HttpClient { BaseAddress = new Uri(base_url), Timeout = TimeSpan.FromSeconds(30) })
                        {
                            httpClient.DefaultRequestHeaders.Accept.Clear();
                            httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                            httpClient.DefaultRequestHeaders.Add("OmegaUser", DrasaRex.AWSHttpHeader.GetOmegaUser());
                            //Send the get request
                            var responseTask = httpClient.GetAsync("api/Daughters/GetDaughterClusters");
                            responseTask.Wait();

                            if (!responseTask.Result.IsSuccessStatusCode)
                            {
                                throw new MyUserException("Could not access Mother Generator ({0})", base_url);
                            }

                            used_clusters = responseTask.Result.ParseHttpResponse<List<string>>();
                        }                                                                                         
                    }
                    catch
                    {
                        // The bare catch turns every exception from the request or from
                        // ParseHttpResponse, including the non-success throw above, into the same
                        // message naming base_url.
                        throw new MyUserException("Could not access Mother Generator ({0})", base_url);
                    }
                }

                // Taken names are compared ignoring case, so 'Alpha' is refused if any pool uses
                // 'alpha'.
                if (used_clusters.Any(m => String.Compare(m, GlobalVariables.g_value, true) == 0))
                {
                    throw new MyUserException("Cluster name '{0}' has been used by other pools", GlobalVariables.g_value);
                }
                #endregion //*** Get Validation ***
            }

            // This label is used only in the user-event text below.
            string poolDesc = (GlobalVariables.g_eEngineType == EngineType.SECONDARY_GENERATOR ? "Secondary Generator" : "Primary Generator");
            // The audit user is built from EngineName and the new cluster name and is passed to
            // the context that performs the update.
            DbAuditUser user = GetDbAuditUser(GlobalVariables.EngineName, GlobalVariables.g_value);

            using (ArgentGSO_DataContext ctx = PelvatraGSO_COPIA.GetDbContext(user))
            {
                // Selects by the old cluster value, so every generator in that cluster, not just
                // this one, gets the new name and a recomputed checksum.
                List<OmegaMotorTable> motors = ctx.omegamotors.Where(m => m.cluster == usedClusterName).ToList();
                motors.ForEach(m =>
                {
                    m.cluster = GlobalVariables.g_value;

                    //Initialize before call calculateCheckSum() !
                    m.record_header.Initialize(false, null, false);
                    m.record_header.md5_checksum = m.calculateCheckSum();
                });

                // SaveChanges returns the number of rows written. Zero means nothing was updated
                // and is reported as an error. Three updated motor rows, for example, show up in
                // the event as 'Total Affected: 3'.
                Int32 rows = ctx.SaveChanges();
                if (rows <= 0)
                {
                    throw new MyUserException("No record is changed. Something is wrong. Try again");
                }
                else
                {
                    //Log affected pools into user event
                    LogUserEvent("Pelvatra Omega", Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName, 2, "TorlaTix", poolDesc,
                        "Cluster Name Changed for {2}\r\nOld Value: {0}\r\nNew Value: {1} \r\nTotal Affected: {3:n0}\r\nOperated By: {4}\r\nOperated At: {5}",
                        usedClusterName, GlobalVariables.g_value, poolDesc, rows, 
                        Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName);

                    // Only after a successful save are the affected generators passed to
                    // StartStopGenerators, using the same in-memory list that was updated.
                    StartStopGenerators(motors);
                }
            }
        }

        /// <summary>
        /// Replaces every reference to the /old generator name with the /new one. Only a primary
        /// generator may run it. The new name must exist, while a missing old name only logs a
        /// warning, which lets references to a generator that no longer exists be repointed. Each
        /// pass uses its own context and saves record by record, so a failure midway leaves earlier
        /// passes and records already committed.
        /// </summary>
        private static void FixGenerator()
        {
            #region *** Validation ***
            if (GlobalVariables.g_eEngineType != EngineType.PRIMARY_GENERATOR)
            {
                throw new MyUserException("Machine '{0}' is NOT a Primary Generator", GlobalVariables.EngineName);
            }
            if (String.IsNullOrEmpty(GlobalVariables.g_old_value))
            {
                throw new MyUserException("Missing argument: /old");
            }
            if (String.IsNullOrEmpty(GlobalVariables.g_new_value))
            {
                throw new MyUserException("Missing argument: /new");
            }
            // The compare ignores case, so /old gen1 with /new GEN1 is refused as the same name.
            if (String.Compare(GlobalVariables.g_new_value, GlobalVariables.g_old_value, true) == 0)
            {
                throw new MyUserException("New and Old Generator names are the same"); ;
            }

            #endregion //*** Validate Generator names ***

            //Validate Old engine Name
            if (!ValidateEngine(GlobalVariables.g_old_value))
            {
                // A missing old name is only a warning; the method goes on to check the new name.
                log.WarnFormat("Found NO Generator with OLD name '{0}'", GlobalVariables.g_old_value);
            }

            //Validate New engine Name
            if (!ValidateEngine(GlobalVariables.g_new_value))
            {
                throw new MyUserException("Found NO Generator with NEW name '{0}'", GlobalVariables.g_new_value);
            }

            // The audit user for every context below is built from EngineName and the new name.
            DbAuditUser user = GetDbAuditUser(GlobalVariables.EngineName, GlobalVariables.g_new_value);

            //Take the exact spelling of the new engine name
            bool found = false;
            // Lookup order is motors, then daughters, then agents. The first match replaces
            // g_new_value with the stored name, so every later write uses that exact text. If none
            // matches, the method throws before changing anything.
            using (ArgentGSO_DataContext ctx = PelvatraGSO_COPIA.GetDbContext(user))
            {
                OmegaMotorTable motor = ctx.omegamotors.Where(m => m.name == GlobalVariables.g_new_value).FirstOrDefault();
                if (motor != null)
                {
                    GlobalVariables.g_new_value = motor.name;
                    found = true;
                }
            }
            if (!found)
            {
                // Daughters and agents are looked up through the Omega context, whereas motors are
                // looked up through the GSO context.
                using (TorsaTorContext ctx = PelvatraOmega_COPIA.GetDbContext(user))
                {
                    OmegaDaughterTable daughter = ctx.omegadaughters.Where(m => m.name == GlobalVariables.g_new_value).FirstOrDefault();
                    if (daughter != null)
                    {
                        GlobalVariables.g_new_value = daughter.name;
                        found = true;
                    }
                }
            }
            if (!found)
            {
                using (TorsaTorContext ctx = PelvatraOmega_COPIA.GetDbContext(user))
                {
                    OmegaAgentTable agent = ctx.omegaagents.Where(m => m.name == GlobalVariables.g_new_value).FirstOrDefault();
                    if (agent != null)
                    {
                        GlobalVariables.g_new_value = agent.name;
                        found = true;
                    }
                }
            }
            if (!found)
            {
                // Reached only when ValidateEngine accepted the name but none of the three queries
                // found a row with it.
                throw new MyUserException("Invalid Generator name: {0}", GlobalVariables.g_new_value);
            }

            //Fix Relators
            using (TorsaTorContext ctx = PelvatraOmega_COPIA.GetDbContext(user))
            {
                //Start dealing with Relators
                List<OmegaRelatorTable> relators = ctx.omegarelators.Where(m => m.omegarelatormgroups.Any(x => x.engine == GlobalVariables.g_old_value || x.backup_engines.Contains(GlobalVariables.g_old_value))).ToList();
                //Reset flag to determine whether the save changes is performed
                bool changed = false;

                // The query tests backup_engines with Contains, a substring test, so old name
                // 'GEN1' also loads a relator whose backups list 'GEN10'. The per-token comparison
                // below finds no exact match there, has_changed stays false, and nothing is saved.
                foreach (OmegaRelatorTable r in relators)
                {
                    bool has_changed = false;
                    foreach (OmegaRelatorMGroupTable m in r.omegarelatormgroups)
                    {
                        // Each group's engine is replaced when it equals the old name, ignoring
                        // case.
                        if (String.Compare(m.engine, GlobalVariables.g_old_value, true) == 0)
                        {
                            m.engine = GlobalVariables.g_new_value;
                            has_changed = true;
                        }
                        bool has_backup_changed = false;
                        if (!String.IsNullOrEmpty(m.backup_engines))
                        {
                            List<string> new_list = new List<string>();
                            // backup_engines is a comma-separated list whose tokens are trimmed
                            // and swapped one by one. For example, 'A, gen1 ,B' with old 'GEN1'
                            // and new 'Gen1x' becomes 'A,Gen1x,B'. The list is rewritten only when
                            // a token matched, so untouched lists keep their spacing.
                            foreach (string s in Array.ConvertAll<string, string>(m.backup_engines.Split(','), p => p.Trim()).ToList())
                            {
                                if (String.Compare(s, GlobalVariables.g_old_value, true) == 0)
                                {
                                    new_list.Add(GlobalVariables.g_new_value);
                                    has_backup_changed = true;
                                }
                                else
                                {
                                    new_list.Add(s);
                                }
                            }
                            if (has_backup_changed)
                            {
                                m.backup_engines = String.Join(",", new_list);
                                has_changed = true;
                            }
                        }
                    }

                    //if flag is changed to True, need to perform the SaveChanges
                    if (has_changed)
                    {
                        //Initialize before call calculateCheckSum() !
                        r.record_header.Initialize(false, null, false);
                        r.record_header.md5_checksum = r.calculateCheckSum();

                        // Saves right after each changed relator, once its header is reset and its
                        // checksum recomputed, so each relator is committed on its own.
                        Int32 rows = ctx.SaveChanges();
                        log.InfoFormat("UPDATED Relator: {0}", r.name);
                        changed = true;
                    }
                }
                if (changed == false)
                {
                    log.Info("NO CHANGE in Relators");
                }
            }

            //Fix Workflows
            using (TorsaTorContext ctx = PelvatraOmega_COPIA.GetDbContext(user))
            {
                // Matches workflows whose engine equals the old name in the query, and every
                // loaded workflow is rewritten without a further check.
                List<OmegaWorkflowTable> wfs = ctx.omegaworkflows.Where(m => m.engine == GlobalVariables.g_old_value).ToList();
                //Reset flag to determine whether the save changes is performed
                bool changed = false;
                foreach (OmegaWorkflowTable w in wfs)
                {
                    // A plain assignment, because a workflow holds a single engine name rather
                    // than a list.
                    w.engine = GlobalVariables.g_new_value;

                    //Initialize before call calculateCheckSum() !
                    w.record_header.Initialize(false, null, false);
                    w.record_header.md5_checksum = w.calculateCheckSum();

                    Int32 rows = ctx.SaveChanges();
                    log.InfoFormat("UPDATED Workflow: {0}", w.name);
                    changed = true;
                }
                if (changed == false)
                {
                    log.Info("NO CHANGE in Workflows");
                }
            }

            //Fix Network Scans
            using (TorsaTorContext ctx = PelvatraOmega_COPIA.GetDbContext(user))
            {
                // run_on_engines is handled like backup_engines: a substring match in the query,
                // then an exact, trimmed, case-insensitive token swap. A scan loaded only because
                // of a longer name such as 'GEN10' is therefore left unsaved.
                List<OmegaNetworkScanTable> scans = ctx.omeganetworkscans.Where(m => m.run_on_engines.Contains(GlobalVariables.g_old_value)).ToList();
                //Reset flag to determine whether the save changes is performed
                bool changed = false;
                foreach (OmegaNetworkScanTable n in scans)
                {
                    var engine_list = Array.ConvertAll<string, string>(n.run_on_engines.Split(','), p => p.Trim()).ToList();
                    //Create a temp list to store all engines to update
                    List<string> new_list = new List<string>();
                    //Reset flag to determine whether the save is needed
                    bool has_changed = false;
                    foreach (string s in engine_list)
                    {
                        if (String.Compare(s, GlobalVariables.g_old_value, true) == 0)
                        {
                            new_list.Add(GlobalVariables.g_new_value);
                            has_changed = true;
                        }
                        else
                        {
                            new_list.Add(s);
                        }
                    }
                    if (has_changed)
                    {
                        //Refresh runs_engines field
                        n.run_on_engines = String.Join(",", new_list);

                        //Initialize before call calculateCheckSum() !
                        n.record_header.Initialize(false, null, false);
                        n.record_header.md5_checksum = n.calculateCheckSum();

                        Int32 rows = ctx.SaveChanges();
                        log.InfoFormat("UPDATED Network Scan: {0}", n.name);
                        changed = true;
                    }
                }
                if (changed == false)
                {
                    log.Info("NO CHANGE in Network Scans"); ;
                }
            }

            //Fix Preferred Engine in CMDB-X Node
            using (QuaroViaContext ctx = PelvatraAtlas_COPIA.GetDbContext(user))
            {
                //Reset flag to determine whether the save changes is performed
                bool changed = false;
                // For CMDB-X nodes, the in-memory filter uses C# ==, an ordinal case-sensitive
                // compare, unlike the ignore-case compare used for relators and scans.
                List<EntityTable> entities = ctx.entitys.Where(e => e.entitypreferredengines.Any(m => m.engine == GlobalVariables.g_old_value)).ToList();
                foreach (EntityTable entity in entities)
                {
                    //Refresh preferred engines
                    entity.entitypreferredengines.Where(m => m.engine == GlobalVariables.g_old_value).ToList().ForEach(m => m.engine = GlobalVariables.g_new_value);

                    //Initialize before call calculateCheckSum() !
                    entity.record_header.Initialize(false, null, false);
                    entity.record_header.md5_checksum = entity.calculateCheckSum();

                    Int32 rows = ctx.SaveChanges();
                    log.InfoFormat("UPDATED Preferred Generator in CMDB-X Node: {0}", entity.name);
                    changed = true;
                }
                if (changed == false)
                {
                    log.Info("NO CHANGE in Preferred Generator in CMDB-X");
                }
            }

            //Fix Preferred Engine in Location
            using (ArgentGSO_DataContext ctx = PelvatraGSO_COPIA.GetDbContext(user))
            {
                //Reset flag to determine whether the save changes is performed
                bool changed = false;
                // Locations live in the GSO database rather than the Omega one, so this pass uses
                // a PelvatraGSO_COPIA context; matching uses the same exact compare as for CMDB-X
                // nodes.
                List<OmegaLocationTable> locs = ctx.omegalocations.Where(m => m.omegalocationpreferengines.Any(x => x.engine == GlobalVariables.g_old_value)).ToList();
                foreach (OmegaLocationTable loc in locs)
                {
                    //Refresh preferred engines
                    loc.omegalocationpreferengines.Where(m => m.engine == GlobalVariables.g_old_value).ToList().ForEach(m => m.engine = GlobalVariables.g_new_value);
                       
                    //Initialize before call calculateCheckSum() !
                    loc.record_header.Initialize(false, null, false);
                    loc.record_header.md5_checksum = loc.calculateCheckSum();

                    Int32 rows = ctx.SaveChanges();
                    log.InfoFormat("UPDATED Preferred Generator in Location: {0}", loc.name);
                    changed = true;
                }
                if (changed == false)
                {
                    log.Info("NO CHANGE in Preferred Generator in Locations");
                }
            }

            //Log old/new names into user event
            LogUserEvent("Pelvatra Omega", Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName, 2, "TorlaTix", "Generator",
                "Generator Name Replaced for Relators, Workflow, Network Scan and Preferred Generators\r\nOld Value: {0}\r\nNew Value: {1} \r\nOperated By: {2}\r\nOperated At: {3}",
                GlobalVariables.g_old_value, GlobalVariables.g_new_value, 
                Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName);
        }
        #endregion //*** Primary Batch CLI (main) routines are located here ***
    }
}
