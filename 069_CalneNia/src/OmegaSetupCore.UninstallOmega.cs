/*
 * Tears down the Omega service and its dependent records, and also holds two data helpers.
 * UninstallOmega removes the local service first. For non-primary types it then asks the mother
 * generator, over HTTP or an SSL request, to drop this engine's record. For non-offload types it
 * cleans the local engine table and removes the agents bound to those engines once none remain.
 * For the primary type it also runs UninstallAAM and UninstallAOF, before clearing registry
 * entries and files. Settings are shared through GlobalVariables, and the secondary path
 * overwrites the AAM and AOF install paths and database fields that later steps read.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using log4net;

using NorriTix;
using DrareVel;
using TellaVo;
using DrasaRex;
using DaldeMex;
using PelreVel;

using ZalriLix;
using JalroRio;
using ObnoLia;
using MivoVio;

using ArgentGSO_DATA;
using ArgentGSO_DATA.Models;
using QuaroVia;
using TorsaTor;
using TorsaTor.Models;
using NorveNex;

using TalbeVo;

using Microsoft.Win32;

using DalbeLio;
using Utilities = DrareVel.Utilities;

using System.Net.Http.Headers;
using System.Net.Http;
using Newtonsoft.Json;
using System.Security.AccessControl;

using System.Management.Automation;
using nsoftware.IPWorksZip;

using System.Runtime.InteropServices;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        /// <summary>
        /// Adds or removes one HOME_PATH value under HKLM\Software\Pelvatra\regHiveKey on the given
        /// machine. The value is named HOME_PATH, or HOME_PATH@ plus the upper-cased alias, so
        /// alias "east" gives HOME_PATH@EAST. It returns false only when an exception escapes;
        /// missing keys during removal count as success.
        /// </summary>
        static bool PrepareProductRegHive(string machine, string alias, string regHiveKey, string InstallPath, bool bRemove)
        {
            try
            {
                // Opens HKLM on the named machine through the registry's remote API. The same key
                // object serves both the remove and the add branch.
                using (RegistryKey hklm = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, machine, RegistryView.Default))
                {
                    if (bRemove)
                    {
                        using (RegistryKey pHive = hklm.OpenSubKey(@"Software\Pelvatra", true))
                        {
                            if (pHive == null)
                                return true;

                            bool bNoMoreAlias = false;
                            using (RegistryKey prodHive = pHive.OpenSubKey(regHiveKey, true))
                            {
                                if (prodHive == null)
                                    return true;

                                string[] as_names = prodHive.GetValueNames();

                                string path_alias_name = "HOME_PATH";
                                if (!string.IsNullOrEmpty(alias))
                                {
                                    path_alias_name += "@" + alias.ToUpper();
                                }
                                // Passing false means an absent value is ignored rather than
                                // raising an exception.
                                prodHive.DeleteValue(path_alias_name, false);

                                // The product key stays while any value whose name starts with
                                // HOME_PATH remains, with or without an alias. Only the last one
                                // removed lets the key itself go.
                                bNoMoreAlias = (prodHive.GetValueNames().Where(m => m.StartsWith("HOME_PATH")).Count() <= 0);
                            }

                            if (bNoMoreAlias)
                            {
                                try
                                {
                                    // DeleteSubKey raises an exception when the key still has
                                    // subkeys. That is caught and logged, and the method still
                                    // returns true.
                                    pHive.DeleteSubKey(regHiveKey, false);
                                }
                                catch (Exception exp)
                                {
                                    log.WarnFormat("Could not remove regitry: SOFTWARE\\Pelvatra\\{0} ({1})",
                                        regHiveKey, exp.ExceptionToString());
                                }
                            }
                        }
                    }
                    else
                    {
                        // The Pelvatra key and the product key are opened writable, or created
                        // when absent. Repeated calls therefore just overwrite the value.
                        RegistryKey pHive = hklm.OpenSubKey(@"Software\Pelvatra", true);
                        if (pHive == null)
                        {
                            pHive = hklm.CreateSubKey(@"Software\Pelvatra");
                        }

                        // Disposes whichever Pelvatra key was obtained, opened or newly created.
                        using (pHive)
                        using (RegistryKey prodHive = pHive.OpenSubKey(regHiveKey, true) ?? pHive.CreateSubKey(regHiveKey))
                        {
                            if (string.IsNullOrEmpty(alias))
                            {
                                prodHive.SetValue("HOME_PATH", InstallPath);
                            }
                            else
                            {
                                prodHive.SetValue("HOME_PATH@" + alias.ToUpper(), InstallPath);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}",
                    MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes one Offload Generator agent: first its Windows service on the agent's machine,
        /// then its home folder through a UNC path. It returns true once the service removal
        /// succeeds, even if the folder could only be queued. It returns false after logging any
        /// exception.
        /// </summary>
        static bool UninstallOmegaAgent(OmegaAgentTable engine)
        {
            try
            {
                // The target machine is the NETBIOS name, falling back to engine.name when that is
                // empty.
                string eng_netbios = engine.NETBIOS;
                string eng_host = string.Empty;
                if (string.IsNullOrEmpty(eng_netbios))
                   eng_netbios = engine.name;

                // eng_host is filled only when NETBIOS is set and differs from name ignoring case.
                // For example, name "A1" with NETBIOS "B1" gives "A1", while "host" against "HOST"
                // leaves it empty. It is then passed to the service name helpers.
                if (!string.IsNullOrEmpty(engine.NETBIOS) && 0 != string.Compare(engine.name, engine.NETBIOS, true))
                {
                    eng_host = engine.name;
                }

                string eng_svc_internalName = Utilities.GetServiceInternalString("PelvatraOffloadGeneratorService",
                    eng_host);
                string eng_svc_fullDisplayName = Utilities.GetServiceDisplayString("Pelvatra Omega Offload Generator",
                    eng_host);

                GlobalVariables.g_fnShowProgress?.Invoke(30,
                    "Removing Windows service '{0}' on machine {1}",
                    eng_svc_fullDisplayName, eng_netbios);

                // If service removal raises an exception, the method skips folder deletion and
                // returns false.
                ServiceInstaller.Uninstall(eng_netbios, eng_svc_internalName);

                if (!string.IsNullOrEmpty(engine.home_path))
                {
                    string engine_homepath = engine.home_path;
                    // The home path is turned into a UNC path on the agent's machine, so the
                    // delete reaches that machine's disk from here.
                    string eng_path_unc = Utilities.GetUNCPath(eng_netbios, engine_homepath, true);
                    try
                    {
                        Directory.Delete(eng_path_unc, true);
                    }
                    catch (Exception exp1)
                    {
                        log.DebugFormat("Could not delete directory: {0} ({1})", eng_path_unc, exp1.ExceptionToString());
                        GlobalVariables.g_PostUninstallFolders.Add(eng_path_unc);
                    }
                }

                return true;
            }
            catch (Exception exp)
            {
                log.ErrorFormat("Failed to uninstall Offload Generator '{0}'. Exception: {1}",
                        engine.name, exp.ExceptionToString());
            }

            return false;
        }

        /// <summary>
        /// The mother is contacted and the database cleaned before the install folder is deleted.
        /// Both steps read the service configuration and SQL settings from g_OmegaInstallPath.
        /// </summary>
        public static void UninstallOmega()
        {
            try
            {
                if (GlobalVariables.g_bOmegaInstalled)
                {
                    GlobalVariables.g_fnShowProgress?.Invoke(1,
                        "Removing Windows service '" + GlobalVariables.OmegaServiceDisplayName + "'");
                    ServiceInstaller.Uninstall(Environment.MachineName, GlobalVariables.OmegaServiceName);
                    GlobalVariables.g_fnShowProgress?.Invoke(10,
                        "Removed Windows service '" + GlobalVariables.OmegaServiceDisplayName + "'");

                    #region Deactivate Engines on Mother
                    // Non-primary types ask the mother to delete their record. Every failure in
                    // this region, including the MyUserExceptions thrown inside it, is only logged
                    // by the catch at its end, so uninstall goes on.
                    if (GlobalVariables.g_eOmegaServiceType != EngineType.PRIMARY_GENERATOR)
                    {
                        try
                        {
                            string mother;
                            string mother_base_url;
                            Configuration omegaConfigFile = GlobalVariables.GetOmegaSvcMainConfiguration(GlobalVariables.g_OmegaInstallPath);
                            if (null == omegaConfigFile)
                            {
                                throw new MyUserException("Could not load {0}",
                                    GlobalVariables.g_OmegaInstallPath + "\\" + GlobalVariables.OmegaProcess + ".config");
                            }

                            // A missing mother setting yields null through the ?. operator and is
                            // rejected just below.
                            mother = omegaConfigFile.AppSettings.Settings["mother"]?.Value;
                            if (string.IsNullOrEmpty(mother))
                            {
                                throw new MyUserException("Could not determine Mother Generator");
                            }
                            string alias;
                            // ParseMotherAlias returns the host part and hands back the alias
                            // separately through the out parameter.
                            mother = Utilities.ParseMotherAlias(mother, out alias);

                            string remote = omegaConfigFile.AppSettings.Settings["remote"]?.Value;
                            // HTTP is used when the remote setting equals "webapi" in any case, or
                            // when UseHttp is set. Otherwise the request goes over the SSL client.
                            if ((remote?.ToLower() == "webapi") || GlobalVariables.UseHttp)
                            {
                                mother_base_url = omegaConfigFile.AppSettings.Settings["mother_base_url"]?.Value;
                                if (string.IsNullOrEmpty(mother_base_url))
                                {
                                    mother_base_url = string.Format("http://{0}:{1}", mother, GlobalVariables.HttpPort);
                                }
                                
                                try
                                {
                                    // SECONDARY_GENERATOR deletes through the Daughters endpoint
                                    // and every other non-primary type through TrustedAgents. The
                                    // engine name is appended to the query string as it stands.
                                    string query = ((GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR) ? 
                                         "/api/Daughters/Delete?name=" : "/api/TrustedAgents/Delete?name=") 
                                        + GlobalVariables.EngineName;
                                    using (HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) })
                                    {
                                        client.BaseAddress = new Uri(mother_base_url);
                                        client.DefaultRequestHeaders.Accept.Clear();
                                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                                        client.DefaultRequestHeaders.Add("OmegaUser", AWSHttpHeader.GetOmegaUser());

                                        Task<HttpResponseMessage> asyncWork1 = client.GetAsync(query);
                                        // Wait blocks synchronously. A timeout after the 30
                                        // seconds set above surfaces as an exception, which the
                                        // catch below handles.
                                        asyncWork1.Wait();
                                        if (!asyncWork1.Result.IsSuccessStatusCode)
                                        {
                                            // On a non-success status the body is read. Its
                                            // Message is used when it parses as
                                            // SimpleHttpResponse, otherwise the raw body text is
                                            // used.
                                            Task<string> asyncWork2 = asyncWork1.Result.Content.ReadAsStringAsync();
                                            asyncWork2.Wait();
                                            string errMsg;
                                            if (asyncWork2.Result != null)
                                            {
                                                try
                                                {
                                                    errMsg = JsonConvert.DeserializeObject<SimpleHttpResponse>(asyncWork2.Result).Message;
                                                }
                                                catch
                                                {
                                                    errMsg = asyncWork2.Result;
                                                }
                                            }
                                            else
                                            {
                                                errMsg = asyncWork1.ToString();
                                            }

                                            throw new MyUserException("Could not delete database entry for Generator '{0}' ({1})",
                                                               GlobalVariables.EngineName, errMsg);
                                        }
                                    }
                                }
                                catch (Exception exp)
                                {
                                    // This catch takes both transport errors and the status
                                    // exception thrown above, so every HTTP failure leaves with
                                    // this message format.
                                    throw new MyUserException("Could not delete database entry for Generator '{0}' ({1})",
                                        GlobalVariables.EngineName, exp.ExceptionSimpleToString());
                                }

                            }
                            else
                            {
                                // The port comes from ssl_port when it parses. Otherwise port plus
                                // one is used: ssl_port absent and port "5000" gives 5001. With
                                // both settings absent, SSLPort is kept.
                                int mother_port = GlobalVariables.SSLPort;
                                string sslp = omegaConfigFile.AppSettings.Settings["ssl_port"]?.Value;
                                if (null == sslp || !int.TryParse(sslp, out mother_port))
                                {
                                    sslp = omegaConfigFile.AppSettings.Settings["port"]?.Value;
                                    if (null != sslp && int.TryParse(sslp, out mother_port))
                                    {
                                        ++mother_port;
                                    }
                                }

                                using (MyIpport Rptr = new MyIpport())
                                {
                                    OmegaDeleteEngineInfo delinfo = new OmegaDeleteEngineInfo()
                                    {
                                        engine = GlobalVariables.EngineName,
                                        is_SECONDARY_GENERATOR = (GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR)
                                    };
                                    // Null fields are left out of the JSON sent with the
                                    // DeleteEngine request.
                                    string json = JsonConvert.SerializeObject(delinfo, Formatting.None, 
                                        new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                                    try
                                    {
                                        Rptr.ConnectSSL(mother, mother_port);
                                        Rptr.SendReqData(SSLServerRequest.DeleteEngine, json);
                                        // WaitOne has no timeout, so this blocks until the client
                                        // signals eventDone. After that, status and data describe
                                        // the outcome.
                                        Rptr.eventDone.WaitOne();
                                    }
                                    catch (Exception exp)
                                    {
                                        throw new MyUserException(exp.ExceptionSimpleToString());
                                    }

                                    // An empty reply is reported as "Unknown".
                                    if (Rptr.status != SSLClientStatus.OK)
                                    {
                                        throw new MyUserException("Could not delete database entry for Generator '{0}' ({1})",
                                                               GlobalVariables.EngineName, string.IsNullOrEmpty(Rptr.data) ? "Unknown" : Rptr.data);
                                    }
                                }
                            }
                        }
                        catch (Exception exp)
                        {
                            log.Error(exp.ExceptionSimpleToString());
                        }
                    }
                    #endregion

                    #region Uninstall Database for Omega daughter
                    // Every type except OFFLOAD_GENERATOR has local database records to clear. A
                    // secondary generator reads its SQL settings from the @DAUGHTER key, and its
                    // AAM and AOF install paths are pointed at the Omega install folder.
                    if (GlobalVariables.g_eOmegaServiceType != EngineType.OFFLOAD_GENERATOR)
                    {
                        string regHiveKey = @"Software\Pelvatra\PELVATRA_OMEGA";
                        if (GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR)
                        {
                            regHiveKey += "@DAUGHTER";
                            GlobalVariables.g_AAMInstallPath = GlobalVariables.g_OmegaInstallPath;
                            GlobalVariables.g_AOFInstallPath = GlobalVariables.g_OmegaInstallPath;
                        }

                        // All database cleanup below is skipped when the SQL settings cannot be
                        // read from this key.
                        if (OmegaSetupHelper.GetSqlSettings(regHiveKey, GlobalVariables.g_OmegaInstallPath))
                        {

                            List<string> motors = null;
                            if (GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR)
                            {
                                // A secondary generator uses the Omega database for both AAM and
                                // AOF.
                                GlobalVariables.g_AAM_Database = GlobalVariables.GetOmegaDatabase();
                                GlobalVariables.g_AOF_Database = GlobalVariables.GetOmegaDatabase();
                            }
                            else
                            {
                                // The other types fill in a file database path only when the field
                                // is empty and the SQL type is SQLite (.db) or SQL Server Compact
                                // (.sdf). For example, g_AAMInstallPath "C:\P\AAM" with SQLite
                                // gives "C:\P\AAM\AAM.db". Other SQL types leave the field empty.
                                if (string.IsNullOrEmpty(GlobalVariables.g_AAM_Database))
                                {
                                    if (string.IsNullOrEmpty(GlobalVariables.g_AOFInstallPath))
                                    {
                                        throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AAMInstallPath");
                                    }

                                    if (GlobalVariables.g_SqlType == MySQLType.SQLite)
                                    {
                                        GlobalVariables.g_AAM_Database = GlobalVariables.g_AAMInstallPath
                                            + "\\AAM.db";
                                    }
                                    else if (GlobalVariables.g_SqlType == MySQLType.SQLServerCompact)
                                    {
                                        if (string.IsNullOrEmpty(GlobalVariables.g_AAMInstallPath))
                                        {
                                            throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AAMInstallPath");
                                        }

                                        GlobalVariables.g_AAM_Database = GlobalVariables.g_AAMInstallPath + "\\AAM.sdf";
                                    }
                                }

                                if (string.IsNullOrEmpty(GlobalVariables.g_AOF_Database))
                                {
                                    if (string.IsNullOrEmpty(GlobalVariables.g_AOFInstallPath))
                                    {
                                        throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AOFInstallPath");
                                    }

                                    if (GlobalVariables.g_SqlType == MySQLType.SQLite)
                                    {
                                        GlobalVariables.g_AOF_Database = GlobalVariables.g_AOFInstallPath + "\\AOF.db";
                                    }
                                    else if (GlobalVariables.g_SqlType == MySQLType.SQLServerCompact)
                                    {
                                        GlobalVariables.g_AOF_Database = GlobalVariables.g_AOFInstallPath + "\\AOF.sdf";
                                    }
                                }
                            }

                            // InitializeCOPIA and CheckObjectDB on the engine table run before any
                            // query on that table.
                            InitializeCOPIA();
                            PelvatraGSO_COPIA.CheckObjectDB<OmegaMotorTable>(true);

                            try
                            {
                                // All engine names are captured before this engine's row is
                                // deleted, so agents scheduled by this engine still match below.
                                // If the query fails, the list holds only this engine.
                                motors = PelvatraGSO_COPIA.Query<OmegaMotorTable>().Select(m => m.name).ToList();
                            }
                            catch (Exception)
                            {
                                motors = new List<string>();
                                motors.Add(GlobalVariables.EngineName);
                            }

                            // A failed delete is only logged. The remaining-engines check below
                            // then still sees this row.
                            try
                            {

                                PelvatraGSO_COPIA.Delete<OmegaMotorTable>(m => m.name == GlobalVariables.EngineName);
                            }
                            catch (Exception ex)
                            {
                                log.WarnFormat("Could not remove engine record '{0}': {1}", GlobalVariables.EngineName, ex.ExceptionToString());
                            }

                            // Agents are removed only when no engine rows remain after the delete.
                            // The query is materialized with ToList before the loop, so deleting
                            // records inside the loop does not disturb the enumeration.
                            if (!PelvatraGSO_COPIA.Query<OmegaMotorTable>().Any())
                            {
                                // Only local agents (remote false) whose scheduler is one of the
                                // captured engines are selected. Each record is deleted only after
                                // UninstallOmegaAgent returns true, and failures deleting the
                                // record are ignored.
                                foreach (OmegaAgentTable engine in PelvatraOmega_COPIA.Query<OmegaAgentTable>(m => m.remote == false && motors.Contains(m.scheduler)).ToList())
                                {
                                    if (UninstallOmegaAgent(engine))
                                    {
                                        try
                                        {
                                            PelvatraOmega_COPIA.Delete<OmegaAgentTable>(m => m.name == engine.name);
                                        }
                                        catch (Exception)
                                        {

                                        }
                                    }
                                }
                            }

                        }
                    }
                    #endregion

                    #region Uninstall Database for Omega Mother
                    // On the primary generator, AAM and AOF are removed too. The base progress
                    // advances by 100 / g_TotalComponentsToInstall after each, using integer
                    // division, so 3 components adds 33 each time.
                    if (GlobalVariables.g_eOmegaServiceType == EngineType.PRIMARY_GENERATOR) // Omega reference appliance
                    {
                        UninstallAAM();
                        GlobalVariables.g_BaseProgressPer += 100 / GlobalVariables.g_TotalComponentsToInstall;

                        UninstallAOF();

                        GlobalVariables.g_BaseProgressPer += 100 / GlobalVariables.g_TotalComponentsToInstall;
                    }
                    #endregion

                    GlobalVariables.g_fnShowProgress?.Invoke(50, "Removing product system registry entries...");

                    //Update Registry
                    string productHiveKey = "PELVATRA_OMEGA";
                    // Uses the same @DAUGHTER suffix as the SQL key, so a secondary generator's
                    // entries are cleared under their own name. The last argument is true only for
                    // OFFLOAD_GENERATOR.
                    if (GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR)
                    {
                        productHiveKey += "@DAUGHTER";
                    }

                    OmegaSetupHelper.ConfigureProducts(GlobalVariables.g_OmegaInstallPath,
                        productHiveKey, true, GlobalVariables.g_eOmegaServiceType == EngineType.OFFLOAD_GENERATOR);

                    GlobalVariables.g_fnShowProgress?.Invoke(50, "Removed");

                    GlobalVariables.g_fnShowProgress?.Invoke(80, "Deleting product files...");

                    List<string> temp_folders = new List<string>();
                    // The share is removed first. If the recursive folder delete then fails, the
                    // folder is queued in g_PostUninstallFolders instead of ending the uninstall.
                    DrareVel.Utilities.DeleteShareFolder(GetOmegaShare());

                    try
                    {
                        Directory.Delete(GlobalVariables.g_OmegaInstallPath, true);
                    }
                    catch (Exception exp1)
                    {
                        log.DebugFormat("Could not delete directory: {0} ({1})", GlobalVariables.g_OmegaInstallPath, exp1.ExceptionToString());
                        GlobalVariables.g_PostUninstallFolders.Add(GlobalVariables.g_OmegaInstallPath);
                    }

                    GlobalVariables.g_fnShowProgress?.Invoke(90, "Deleted product files in folder '" + GlobalVariables.g_OmegaInstallPath + "'");

                    log.InfoFormat("Successfully uninstalled {0} service at machine {1}",
                        GlobalVariables.OmegaServiceDisplayName, Environment.MachineName);
                }
                else
                {
                    log.InfoFormat("{0} service is not installed at machine {1}",
                        GlobalVariables.OmegaServiceDisplayName, Environment.MachineName);
                }
            }
            catch (Exception exp)
            {
                throw new MyUserException("Failed to uninstall {0} service. Exception: {1}",
                    GlobalVariables.OmegaServiceDisplayName, exp.ExceptionToString());
            }
        }

        /// <summary>
        /// Picks the checksum routine from the rule's runtime type. Each branch casts the rule and
        /// calls calculateCheckSum on that concrete type.
        /// </summary>
        public static string calculateCheckSum<T>(this T rule) where T : OmegaBaselineRuleTable
        {
            // The tests run in the order listed and the first match returns, so order decides the
            // result if one rule type derives from another.
            if(rule is OmegaRuleSLATable)
            {
                return (rule as OmegaRuleSLATable).calculateCheckSum();
            }

            if (rule is OmegaRuleCommandTable)
            {
                return (rule as OmegaRuleCommandTable).calculateCheckSum();
            }

            if (rule is OmegaRuleAS400StatusTable)
            {
                return (rule as OmegaRuleAS400StatusTable).calculateCheckSum();
            }

            if (rule is OmegaRuleAS400PerfTable)
            {
                return (rule as OmegaRuleAS400PerfTable).calculateCheckSum();
            }

            if (rule is OmegaRuleAS400TextTable)
            {
                return (rule as OmegaRuleAS400TextTable).calculateCheckSum();
            }

            if (rule is OmegaRuleAS400MsgQTable)
            {
                return (rule as OmegaRuleAS400MsgQTable).calculateCheckSum();
            }

            if (rule is OmegaRuleWUSTable)
            {
                return (rule as OmegaRuleWUSTable).calculateCheckSum();
            }

            if (rule is OmegaRulePrinterTable)
            {
                return (rule as OmegaRulePrinterTable).calculateCheckSum();
            }

            if (rule is OmegaRuleRegTable)
            {
                return (rule as OmegaRuleRegTable).calculateCheckSum();
            }

            if (rule is OmegaRuleFileTable)
            {
                return (rule as OmegaRuleFileTable).calculateCheckSum();
            }

            if (rule is OmegaRuleConnectTable)
            {
                return (rule as OmegaRuleConnectTable).calculateCheckSum();
            }

            if (rule is OmegaRuleSSLCertTable)
            {
                return (rule as OmegaRuleSSLCertTable).calculateCheckSum();
            }

            if (rule is OmegaRulePSTable)
            {
                return (rule as OmegaRulePSTable).calculateCheckSum();
            }

            if (rule is OmegaRuleWMITable)
            {
                return (rule as OmegaRuleWMITable).calculateCheckSum();
            }

            if (rule is OmegaRuleUnixTable)
            {
                return (rule as OmegaRuleUnixTable).calculateCheckSum();
            }

            if (rule is OmegaRuleDownTable)
            {
                return (rule as OmegaRuleDownTable).calculateCheckSum();
            }

            if (rule is OmegaRuleServiceTable)
            {
                return (rule as OmegaRuleServiceTable).calculateCheckSum();
            }

            if (rule is OmegaRuleProcTable)
            {
                return (rule as OmegaRuleProcTable).calculateCheckSum();
            }

            if (rule is OmegaRulePerfTable)
            {
                return (rule as OmegaRulePerfTable).calculateCheckSum();
            }

            // Any rule type not listed above, including a plain OmegaBaselineRuleTable, ends here.
            throw new MyUserException("Not implemented");
        }

        /// <summary>
        /// Either normalizes the existing omegausers rows or rebuilds them from defaults. Rows are
        /// seeded when bRefresh is true, after deleting every row, or when the table is found
        /// empty.
        /// </summary>
        private static void SeedUserTable(bool bRefresh)
        {
            using (var dbContext = PelvatraGSO_COPIA.GetDbContext())
            {
                List<OmegaUserTable> omegaUsers = dbContext.omegausers.ToList();
                // Normalization keeps the display form in original_name and stores its upper-case
                // in name. For example, name "Ops" with no original_name becomes original_name
                // "Ops" and name "OPS".
                if (!bRefresh)
                {
                    if (omegaUsers.Count <= 0)
                    {
                        bRefresh = true;
                    }
                    else
                    {
                        foreach(OmegaUserTable ou in omegaUsers)
                        {
                            if (string.IsNullOrEmpty(ou.original_name))
                            {
                                ou.original_name = ou.name;
                                ou.name = ou.name.ToUpper();
                            }
                            else
                            {
                                ou.name = ou.original_name.ToUpper();
                            }
                        }
                        dbContext.SaveChanges();
                    }
                }
                else
                {
                    dbContext.omegausers.RemoveRange(omegaUsers);
                    dbContext.SaveChanges();
                }

                if (bRefresh)
                {
                    // The Administrators group is added and saved first with the Administrator
                    // role. The checksum is computed after name, roles and the record header are
                    // set.
                    OmegaUserTable user = new OmegaUserTable
                    {
                        uuid = Guid.NewGuid(),
                        original_name = "Administrators",
                        user_type = (int)OmegaUserType.GROUP,
                        not_allowed = false
                    };
                    user.name = user.original_name.ToUpper();
                    user.roles = "Administrator";
                    user.record_header.Initialize(true, null, false);
                    user.record_header.md5_checksum = user.calculateCheckSum();

                    dbContext.omegausers.Add(user);
                    dbContext.SaveChanges();
                    log.InfoFormat("Added Windows group '{0}' as Pelvatra Omega logon account", user.original_name);

                    // The service account gets its own user row only when neither a gMSA nor the
                    // local service account is in use.
                    if (!GlobalVariables.g_bUseGMSA && !GlobalVariables.g_bUseLocalServiceAccount)
                    {
                        user = new OmegaUserTable
                        {
                            uuid = Guid.NewGuid(),
                            original_name = GlobalVariables.g_ServiceAcct,
                            user_type = (int)OmegaUserType.USER,
                            not_allowed = false
                        };
                        user.name = user.original_name.ToUpper();
                        user.roles = "Administrator";
                        user.record_header.Initialize(true, null, false);
                        user.record_header.md5_checksum = user.calculateCheckSum();

                        dbContext.omegausers.Add(user);
                    }

                    string interactiveUser;
                    if (0 == string.Compare(Environment.UserDomainName, Environment.MachineName, true))
                    {
                        interactiveUser = Environment.UserName;
                    }
                    else
                    {
                        interactiveUser = Environment.UserDomainName + "\\" + Environment.UserName;
                    }

                    // The interactive user is skipped when it matches the service account ignoring
                    // case, so the same account is not added twice.
                    if (0 != string.Compare(GlobalVariables.g_ServiceAcct, interactiveUser, true))
                    {
                        user = new OmegaUserTable
                        {
                            uuid = Guid.NewGuid(),
                            original_name = interactiveUser,
                            user_type = (int)OmegaUserType.USER,
                            not_allowed = false
                        };
                        user.name = user.original_name.ToUpper();
                        user.roles = "Administrator";
                        user.record_header.Initialize(true, null, false);
                        user.record_header.md5_checksum = user.calculateCheckSum();

                        dbContext.omegausers.Add(user);
                    }

                    // This saves the service account and interactive user rows together. The log
                    // names whichever user was assigned last.
                    dbContext.SaveChanges();
                    log.InfoFormat("Added Windows group '{0}' as Pelvatra Omega logon account", user.original_name);
                }
            }
        }
    }
}
