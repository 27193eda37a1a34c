/*
 * Collects remote warning-and-error logs into zip archives in the work folder, and finds groups of
 * inventory entities that describe the same machine. The three Zip methods each log a numbered
 * test case, build a UNC path to a remote share from database rows, and compress a log file into
 * the work folder. The other methods do the grouping: HandleRedundant either builds one set from
 * the /nodes list or asks GetRedudantWindows or GetRedudantUnix for every set. It then logs each
 * set, adds a row per set to g_RedundantItems when a CSV path is given, writes the CSV, and calls
 * Merge per set when g_CMDBX_Redundant_Merge is set. All settings and results pass through
 * GlobalVariables, so g_node_type and g_nodes must be set before HandleRedundant runs.
 */
using JalroRio;
using QuaroVia;
using QuaroVia.Models;
using DrareVel;
using ObnoLia;
using TorsaTor;
using TorsaTor.Models;
using CsvHelper;
using nsoftware.IPWorksZip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TorlaTix
{
    partial class Program
    {
        /// <summary>
        /// Walks every omegaagents row and zips that agent's warning-and-error logs into
        /// "&lt;name&gt;.Secondary.Warning_And_Errors.zip" in the work folder. Any exception from a
        /// single agent is caught inside the loop, so one unreachable machine does not stop the
        /// rest. The outer catch only sees failures in opening the context or reading the table.
        /// </summary>
        private static void ZipOffloadWarningAndErros(ref int TestCount)
        {
            LogTestCase(ref TestCount,
                "Retrieve Latest Warning And Errors of Offload Generators");
            try
            {
                using (TorsaTorContext omegaContext = PelvatraOmega_COPIA.GetDbContext())
                {
                    // ToList finishes the database read before any per-agent network access
                    // starts.
                    foreach (OmegaAgentTable item in omegaContext.omegaagents.ToList())
                    {
                        string unc;
                        // The NETBIOS name is preferred as the machine to contact, and the
                        // inventory name is the fallback.
                        string HostName = string.IsNullOrEmpty(item.NETBIOS) ?
                          item.name : item.NETBIOS;

                        // Three UNC forms are possible. A configured home_path goes through
                        // Utilities.GetUNCPath. Otherwise, when HostName equals name, the plain
                        // share is used. Otherwise the agent name is appended after '@'. The test
                        // uses ==, so it is case-sensitive. NETBIOS "SRV01" with name "srv01"
                        // therefore gives \\SRV01\PelvatraOmega@srv01.
                        if (!string.IsNullOrEmpty(item.home_path))
                        {
                            unc = Utilities.GetUNCPath(HostName, item.home_path, true);
                        }
                        else if (HostName == item.name)
                        {
                            unc = string.Format(@"\\{0}\{1}", HostName, "PelvatraOmega");
                        }
                        else
                        {
                            unc = string.Format(@"\\{0}\{1}@{2}", HostName, "PelvatraOmega", item.name);
                        }

                        try
                        {
                            // The archive is named after item.name, not HostName, so the file
                            // matches the inventory entry even when the machine is reached through
                            // its NETBIOS name.
                            bool ret_zip = ZipOneWarningAndErros(Path.Combine(GlobalVariables.g_interity_work_folder, 
                                string.Format("{0}.Secondary.Warning_And_Errors.zip", item.name)),
                                unc, false);

                            // The bool result only decides which line is logged. Nothing else
                            // depends on it.
                            if (ret_zip)
                            {
                                log.InfoFormat("{0} - Successful", item.name);
                            }
                            else
                            {
                                log.InfoFormat("{0} - Failed", item.name);
                            }
                        }
                        catch
                        {
                            log.WarnFormat("(Warning) {0} - Access Denied ({1})", item.name, unc);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The method name comes from reflection, and nothing is rethrown, so the caller
                // goes on with its next step after a fatal log.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }
        /// <summary>
        /// Reads the MAIL_CONFIG row, deserializes its XML value into MailConfig to get the
        /// Forwarder setting, and zips that forwarder's Email_Warning_And_Errors.txt from the
        /// PelvatraAlertMechanism share. A missing row, an empty Forwarder, a missing log file and
        /// an unreachable share each end with a log line instead of an exception.
        /// </summary>
        private static void ZipEmailForwarderWarningAndErros(ref int TestCount)
        {
            LogTestCase(ref TestCount,
                "Retrieve Latest Warning And Errors of Email Forwarder");
            try
            {
                string Forwarder;

                // The context is only kept open for the config lookup. It is disposed before any
                // remote file access begins.
                using (AAM_DAL.AAM_COPIA.GetDbContext())
                {
                    AAM_DATA.Models.ConfigTable configTable = AAM_DAL.AAM_COPIA.Get<AAM_DATA.Models.ConfigTable>(m => m.key_name == "MAIL_CONFIG", false);
                    // A missing config row is handled like an empty Forwarder, and both lead to
                    // the "NOT used" message.
                    if (configTable == null) Forwarder = null;
                    else
                    {
                        Forwarder = Utilities.XmlDeserializeFromString<AAMCommon.MailConfig>(configTable.key_value).Forwarder;
                    }
                }

                if (string.IsNullOrEmpty(Forwarder))
                {
                    log.Info("Email Forwarder is NOT used");
                }
                else
                {
                    string HostName;
                    string UserName;

                    // Splits at the first '@'. "ops@MAILHOST" gives HostName "MAILHOST" and
                    // UserName "ops". A value without '@' is the host alone. "@MAILHOST" gives
                    // index 0 and an empty UserName, so it falls back to the plain share form.
                    int calIndex = Forwarder.IndexOf('@');
                    if (calIndex >= 0)
                    {
                        HostName = Forwarder.Substring(calIndex + 1);
                        UserName = Forwarder.Substring(0, calIndex);
                    }
                    else
                    {
                        HostName = Forwarder;
                        UserName = string.Empty;
                    }

                    string unc;
                    // The user part, when present, is appended to the share name after '@'. For
                    // example, "ops@MAILHOST" becomes \\MAILHOST\PelvatraAlertMechanism@ops.
                    if (string.IsNullOrEmpty(UserName))
                    {
                        unc = string.Format(@"\\{0}\{1}", HostName, "PelvatraAlertMechanism");
                    }
                    else
                    {
                        unc = string.Format(@"\\{0}\{1}@{2}", HostName, "PelvatraAlertMechanism", UserName);
                    }

                    // Directory.Exists returns false both for a missing path and for one the
                    // process cannot reach, so both are reported as Access Denied.
                    if (Directory.Exists(unc))
                    {
                        // The relative log path is resolved under the share root.
                        string warning_errors = Path.Combine(unc, @"LOGS\Warning_And_Errors\Email_Warning_And_Errors.txt");
                        if (!File.Exists(warning_errors))
                        {
                            log.InfoFormat("{0} - No Warning and Errors", Forwarder);
                        }
                        else
                        {
                            // The archive is named after the user part when there is one,
                            // otherwise after the host. "ops@MAILHOST" gives
                            // "ops.EmailForwarder.Warning_And_Errors.zip".
                            string path = Path.Combine(GlobalVariables.g_interity_work_folder,
                                string.Format("{0}.EmailForwarder.Warning_And_Errors.zip",
                                    string.IsNullOrEmpty(UserName) ? HostName : UserName));

                            // The archive gets one entry. DecompressedName is the full source path
                            // on the share, and CompressedName is just the file name, so the
                            // archive holds a single flat entry with no UNC folders. Compress
                            // writes ArchiveFile.
                            using (Zip zipex = new Zip())
                            {
                                zipex.RuntimeLicense = "YOUR_IPWORKS_ZIP_RUNTIME_LICENSE";
                                zipex.ArchiveFile = path;

                                ZIPFile zipFile = new ZIPFile();
                                zipFile.DecompressedName = warning_errors;
                                zipFile.CompressedName = Path.GetFileName(warning_errors);
                                zipex.Files.Add(zipFile);
                                zipex.Compress();
                            }

                            log.InfoFormat("{0} - Successful", Forwarder);
                        }
                    }
                    else
                    {
                        log.WarnFormat("(Warning) {0} - Access Denied ({1})", Forwarder, unc);
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }
        /// <summary>
        /// Follows the same path as the email variant, but reads the GSM_CONFIG row into GSMConfig,
        /// collects SMS_Warning_And_Errors.txt and names the archive "&lt;user or
        /// host&gt;.SMSForwarder.Warning_And_Errors.zip".
        /// </summary>
        private static void ZipSMSForwarderWarningAndErros(ref int TestCount)
        {
            LogTestCase(ref TestCount,
                "Retrieve Latest Warning And Errors of SMS Forwarder");
            try
            {
                string Forwarder;

                using (AAM_DAL.AAM_COPIA.GetDbContext())
                {
                    AAM_DATA.Models.ConfigTable configTable = AAM_DAL.AAM_COPIA.Get<AAM_DATA.Models.ConfigTable>(m => m.key_name == "GSM_CONFIG", false);
                    // A missing GSM_CONFIG row leaves Forwarder null, which leads to the "NOT
                    // used" message below.
                    if (configTable == null) Forwarder = null;
                    else
                        Forwarder = Utilities.XmlDeserializeFromString<GSMConfig>(configTable.key_value).Forwarder;
                }

                if (string.IsNullOrEmpty(Forwarder))
                {
                    log.Info("SMS Forwarder is NOT used");
                }
                else
                {
                    string HostName;
                    string UserName;

                    // Splits at the first '@' into user and host parts. Without an '@', the whole
                    // value is the host and UserName is empty.
                    int calIndex = Forwarder.IndexOf('@');
                    if (calIndex >= 0)
                    {
                        HostName = Forwarder.Substring(calIndex + 1);
                        UserName = Forwarder.Substring(0, calIndex);
                    }
                    else
                    {
                        HostName = Forwarder;
                        UserName = string.Empty;
                    }

                    string unc;
                    if (string.IsNullOrEmpty(UserName))
                    {
                        unc = string.Format(@"\\{0}\{1}", HostName, "PelvatraAlertMechanism");
                    }
                    else
                    {
                        unc = string.Format(@"\\{0}\{1}@{2}", HostName, "PelvatraAlertMechanism", UserName);
                    }

                    // A false result covers both a missing share and one this process cannot open.
                    // Both are logged as Access Denied.
                    if (Directory.Exists(unc))
                    {
                        string warning_errors = Path.Combine(unc, @"LOGS\Warning_And_Errors\SMS_Warning_And_Errors.txt");
                        if (!File.Exists(warning_errors))
                        {
                            log.InfoFormat("{0} - No Warning and Errors", Forwarder);
                        }
                        else
                        {
                            // The archive file name uses UserName when present, otherwise
                            // HostName.
                            string path = Path.Combine(GlobalVariables.g_interity_work_folder, 
                                string.Format("{0}.SMSForwarder.Warning_And_Errors.zip", 
                                    string.IsNullOrEmpty(UserName) ? HostName : UserName));

                            // The archive gets one entry stored under the bare file name, so no
                            // share folders appear inside it.
                            using (Zip zipex = new Zip())
                            {
                                zipex.RuntimeLicense = "YOUR_IPWORKS_ZIP_RUNTIME_LICENSE";
                                zipex.ArchiveFile = path;

                                ZIPFile zipFile = new ZIPFile();
                                zipFile.DecompressedName = warning_errors;
                                zipFile.CompressedName = Path.GetFileName(warning_errors);
                                zipex.Files.Add(zipFile);
                                zipex.Compress();
                            }

                            log.InfoFormat("{0} - Successful", Forwarder);
                        }
                    }
                    else
                    {
                        log.WarnFormat("(Warning) {0} - Access Denied ({1})", Forwarder, unc);
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }
        /// <summary>
        /// Finds redundant machine sets and reports them. With g_nodes set, only the listed names
        /// form a single set. Otherwise every set of the type in g_node_type is looked up. Every
        /// set is logged and added to g_RedundantItems when g_csv is set. With a merge option
        /// present, each set is also passed to Merge while the context is still open. Any exception
        /// is logged and swallowed.
        /// </summary>
        private static void HandleRedundant()
        {
            try
            {
                Dictionary<string, List<EntityTable>> Redundant = null;

                using (QuaroViaContext context = JalroRio.PelvatraAtlas_COPIA.GetDbContext())
                {
                    // Explicit mode: the names given on the command line form one set, and no
                    // grouping by host is done.
                    if (GlobalVariables.g_nodes != null && GlobalVariables.g_nodes.Length > 0)
                    {
                        // Loads every entity whose name is one of the listed nodes.
                        List<EntityTable> Nodes = context.entitys.Where(m => GlobalVariables.g_nodes.ToList().Contains(m.name)).ToList();

                        bool windowsOrUnix = false;

                        // The first listed node is the anchor. It is matched case-insensitively,
                        // and its name is then replaced with the spelling given in the argument,
                        // so the set key and report use that spelling.
                        EntityTable EntityTable = Nodes.Where(m => string.Compare(m.name, GlobalVariables.g_nodes.First(), true) == 0).FirstOrDefault();
                        if (EntityTable != null)
                        {
                            EntityTable.name = GlobalVariables.g_nodes.First();

                            // The anchor must be a Windows or Unix server. It is moved to index 0
                            // so that its name becomes the set key. g_node_type is set to match,
                            // so the later log text says "Windows" or "LINUX/Unix".
                            if (EntityTable is WindowServerTable)
                            {
                                Nodes.Remove(EntityTable);
                                Nodes.Insert(0, EntityTable);
                                GlobalVariables.g_node_type = NODE_TYPES.WINDOWS;
                                windowsOrUnix = true;
                            }
                            else if (EntityTable is UnixServerTable)
                            {
                                Nodes.Remove(EntityTable);
                                Nodes.Insert(0, EntityTable);
                                GlobalVariables.g_node_type = NODE_TYPES.UNIX;
                                windowsOrUnix = true;
                            }
                        }

                        // A missing anchor, or an anchor of any other entity type, ends the method
                        // here, before any set is logged or any CSV is written.
                        if (!windowsOrUnix)
                        {
                            log.WarnFormat("There are no Windows or LINUX/Unix machines specified in argument /nodes:{0}", GlobalVariables.g_nodes_arg);
                            return;
                        }

                        // The single set is keyed by the first entity's name. With g_nodes
                        // {"SRV01","srv01.corp"} and SRV01 a Windows server, the key is "SRV01"
                        // and the set holds both entities.
                        Redundant = new Dictionary<string, List<EntityTable>>();
                        string key = Nodes.First().name;

                        Redundant[key] = Nodes;
                    }
                    else
                    {
                        // Automatic mode: the node type picks the grouping routine. Any other type
                        // leaves Redundant null, and the check below returns.
                        switch (GlobalVariables.g_node_type)
                        {
                            case NODE_TYPES.WINDOWS:
                                Redundant = GetRedudantWindows(context);
                                if (Redundant.Count <= 0)
                                    log.Info("*** Found no redundant Windows machines ***");
                                break;
                            case NODE_TYPES.UNIX:
                                Redundant = GetRedudantUnix(context);
                                if (Redundant.Count <= 0)
                                    log.Info("*** Found no redundant LINUX/Unix machines ***");
                                break;
                            default:
                                log.Info("Only Windows or LINUX/Unix machines are supported");
                                break;
                        }
                    }


                    // With no sets found, the method returns before the CSV step, so no file is
                    // written.
                    if (Redundant == null || Redundant.Count <= 0) return;

                    // Sorted keys give the numbered report a fixed order. Merge also runs in this
                    // order.
                    List<string> keys = Redundant.Keys.ToList();
                    keys.Sort();
                    log.Info(" ");
                    // A null merge setting means report only. Any other value makes each set go
                    // through Merge as well.
                    if (GlobalVariables.g_CMDBX_Redundant_Merge == null)
                    {
                        // A single set is logged without a number.
                        if (keys.Count == 1)
                        {
                            string key = keys.First();
                            List<string> BoundNames =
                                Redundant[key].Select(m => m.name).ToList();
                            BoundNames.Sort();

                            // The CSV row holds the key plus the sorted member names joined by
                            // commas. Members "HOSTB" and "HOSTA" give "HOSTA,HOSTB".
                            if (!string.IsNullOrEmpty(GlobalVariables.g_csv))
                                GlobalVariables.g_RedundantItems.Add(new RedundantItem()
                                {
                                    Name = key,
                                    Redudant = string.Join(",", BoundNames)
                                });
                            log.InfoFormat("Found redundant machine set: {0} - {1}", key, string.Join(",", BoundNames));
                        }
                        else
                        {
                            // {0:n0} prints the set count with group separators, so 1200 becomes
                            // "1,200" under an English culture.
                            log.InfoFormat("Found {0:n0} redundant {1} machine sets. They are listed as follows:",
                                keys.Count, GlobalVariables.g_node_type == NODE_TYPES.WINDOWS ?
                                "Windows" : "LINUX/Unix");

                            int index = 1;
                            foreach (string key in keys)
                            {
                                List<string> BoundNames = Redundant[key].Select(m => m.name).ToList();
                                BoundNames.Sort();

                                if (!string.IsNullOrEmpty(GlobalVariables.g_csv))
                                    GlobalVariables.g_RedundantItems.Add(new RedundantItem()
                                    {
                                        Name = key,
                                        Redudant = string.Join(",", BoundNames)
                                    });
                                log.InfoFormat("{0}. {1} - {2}", index++, key, string.Join(",", BoundNames));
                            }
                        }
                    }
                    else
                    {
                        if (keys.Count == 1)
                        {
                            log.InfoFormat("Found one redundant {0} machine set",
                                GlobalVariables.g_node_type == NODE_TYPES.WINDOWS ? "Windows" : "LINUX/Unix");
                        }
                        else
                        {
                            log.InfoFormat("Found {0:n0} redundant {1} machine sets",
                                keys.Count, GlobalVariables.g_node_type == NODE_TYPES.WINDOWS ?
                                "Windows" : "LINUX/Unix");
                        }
                        // Sets are numbered from 1 in sorted key order, and each one gets a
                        // separator block before Merge runs on it.
                        int index = 1;
                        foreach (string key in keys)
                        {
                            List<EntityTable> items = Redundant[key];
                            List<string> BoundNames = items.Select(m => m.name).ToList();
                            BoundNames.Sort();

                            if (!string.IsNullOrEmpty(GlobalVariables.g_csv))
                                GlobalVariables.g_RedundantItems.Add(new RedundantItem()
                                {
                                    Name = key,
                                    Redudant = string.Join(",", BoundNames)
                                });
                            log.Info(" ");
                            log.InfoFormat("{0}. {1} - {2}", index++, key, string.Join(",", BoundNames));
                            log.Info("\r\n=====================================================================\r\n");
                            // Merge runs inside the using block so that it works with the same
                            // open context that loaded the entities.
                            Merge(context, items);
                        }
                    }
                }

                // The CSV is written after the context is closed. It overwrites the file at g_csv
                // with every record in g_RedundantItems.
                if (!string.IsNullOrEmpty(GlobalVariables.g_csv))
                {
                    using (StreamWriter sw = new StreamWriter(GlobalVariables.g_csv))
                    {
                        using (CsvWriter csv = new CsvWriter(sw))
                        {
                            csv.WriteRecords(GlobalVariables.g_RedundantItems);
                        }
                    }
                    log.InfoFormat("\r\nSuccessfully exported redundant information to file: {0}", GlobalVariables.g_csv);
                }
            }
            catch (Exception ex)
            {
                // Failures anywhere in the method, including the CSV write, end here with an error
                // log. No exception reaches the caller.
                log.ErrorFormat("Failed to Process redundant machines. Exception: {0}", ex.ExceptionSimpleToString());
            }
        }
        /// <summary>
        /// Groups Windows servers by the upper-cased NETBIOS name, falling back to the name. With
        /// g_CMDBX_Redundant_Include_IP set, it adds IP devices by host name and by resolved
        /// address. It returns only groups with two or more members, keyed by host name.
        /// </summary>
        private static Dictionary<string, List<EntityTable>> GetRedudantWindows(QuaroViaContext context)
        {
            Dictionary<string, List<EntityTable>> dict_redudant = new Dictionary<string, List<EntityTable>>();
            foreach (WindowServerTable window in context.entitys.OfType<WindowServerTable>().ToList())
            {
                string hostName = (string.IsNullOrEmpty(window.NETBIOS) ? window.name : window.NETBIOS).ToUpper();
                List<EntityTable> entities;
                // The first lookup of a new key throws KeyNotFoundException, and the catch creates
                // and stores the empty list. This is how each group starts.
                try
                {
                    entities = dict_redudant[hostName];
                }
                catch
                {
                    entities = new List<EntityTable>();
                    dict_redudant[hostName] = entities;
                }
                entities.Add(window);
            }

            // The server whose name equals the group key, ignoring case, is moved to index 0. For
            // group "SRV01" holding [srv01.corp, SRV01], SRV01 becomes first.
            foreach (string NETBIOS in dict_redudant.Keys.ToList())
            {
                List<EntityTable> items = dict_redudant[NETBIOS];
                EntityTable item = items.Where(m => string.Compare(m.name, NETBIOS, true) == 0).FirstOrDefault();
                if (item != null && item is WindowServerTable)
                {
                    items.Remove(item);
                    items.Insert(0, item);
                }
            }

            if (GlobalVariables.g_CMDBX_Redundant_Include_IP)
            {
                // Only IP devices with no alternative address are read. For these the key is
                // always the upper-cased name.
                List<IpDeviceTable> ips =
                    context.entitys.OfType<IpDeviceTable>()
                    .Where(m => string.IsNullOrEmpty(m.alternative_ipaddress))
                    .ToList<IpDeviceTable>();

                foreach (IpDeviceTable ip in ips)
                {
                    string ip_name = (string.IsNullOrEmpty(ip.alternative_ipaddress) ? ip.name : ip.alternative_ipaddress).ToUpper();
                    try
                    {
                        System.Net.IPAddress.Parse(ip_name);
                        continue;
                    }
                    catch
                    {
                        List<EntityTable> entities;
                        try
                        {
                            entities = dict_redudant[ip_name];
                        }
                        catch
                        {
                            entities = new List<EntityTable>();
                            dict_redudant[ip_name] = entities;
                        }
                        entities.Add(ip);
                    }
                }

                // dict_host_ips maps a group key to a list of address strings, which the loop
                // below matches against device names.
                Dictionary<string, List<string>> dict_host_ips = ResolveHostIPList(ref dict_redudant);

                // Takes the dictionary by ref, so the keys are read again only after this call.
                CombineNBWithSameIPAddress(ref dict_redudant, dict_host_ips);

                List<string> NETBIOSList = dict_redudant.Keys.ToList<string>();
                foreach (string NETBIOS in NETBIOSList)
                {
                    if (dict_host_ips.ContainsKey(NETBIOS))
                    {
                        List<string> ipAddressList = dict_host_ips[NETBIOS];
                        List<IpDeviceTable> ip_selected = context.entitys.OfType<IpDeviceTable>()
                            .Where(m => ipAddressList.Contains(m.name) || ipAddressList.Contains(m.alternative_ipaddress))
                            .ToList<IpDeviceTable>();
                        dict_redudant[NETBIOS].AddRange(ip_selected);
                    }
                }
            }

            // The keys are copied first because removing entries while enumerating Keys would
            // throw. A group with a single member is not redundant, so it is dropped.
            foreach (string NETBIOS in dict_redudant.Keys.ToList())
            {
                if (dict_redudant[NETBIOS].Count <= 1)
                    dict_redudant.Remove(NETBIOS);
            }

            return dict_redudant;
        }
        /// <summary>
        /// Groups Unix servers and type-0 VMware objects by the upper-cased alternative address,
        /// falling back to the name. IP devices are added as in the Windows routine. Unlike the
        /// Windows result, this result is keyed by the name of each group's first entity.
        /// </summary>
        private static Dictionary<string, List<EntityTable>> GetRedudantUnix(QuaroViaContext context)
        {
            Dictionary<string, List<EntityTable>> dict_redudant = new Dictionary<string, List<EntityTable>>();

            // Unix servers are added first, so a group that contains one starts with a Unix
            // entity.
            foreach (UnixServerTable unix in context.entitys.OfType<UnixServerTable>().ToList())
            {
                string hostName = (string.IsNullOrEmpty(unix.alternative_ipaddress) ? unix.name : unix.alternative_ipaddress).ToUpper();
                List<EntityTable> entities;
                try
                {
                    entities = dict_redudant[hostName];
                }
                catch
                {
                    entities = new List<EntityTable>();
                    dict_redudant[hostName] = entities;
                }
                entities.Add(unix);
            }

            // VMware objects use the same key rule, so a Unix server and a VMware object that
            // share an alternative address end up in one group.
            foreach (VMwareObjectTable vmware in context.entitys.OfType<VMwareObjectTable>().Where(m => m.type == 0).ToList())
            {
                string hostName = (string.IsNullOrEmpty(vmware.alternative_ipaddress) ? vmware.name : vmware.alternative_ipaddress).ToUpper();
                List<EntityTable> entities;
                try
                {
                    entities = dict_redudant[hostName];
                }
                catch
                {
                    entities = new List<EntityTable>();
                    dict_redudant[hostName] = entities;
                }
                entities.Add(vmware);
            }

            if (GlobalVariables.g_CMDBX_Redundant_Include_IP)
            {
                // Only devices without an alternative address are read, so the key below always
                // comes from the name.
                List<IpDeviceTable> ips = context.entitys.OfType<IpDeviceTable>().Where(m => string.IsNullOrEmpty(m.alternative_ipaddress)).ToList();
                foreach (IpDeviceTable ip in ips)
                {
                    string ip_name = (string.IsNullOrEmpty(ip.alternative_ipaddress) ? ip.name : ip.alternative_ipaddress).ToUpper();
                    try
                    {
                        // Literal addresses are skipped here. Only device names that do not parse
                        // as an address are grouped by key.
                        System.Net.IPAddress.Parse(ip_name);
                        continue;
                    }
                    catch
                    {
                        List<EntityTable> entities;
                        try
                        {
                            entities = dict_redudant[ip_name];
                        }
                        catch
                        {
                            entities = new List<EntityTable>();
                            dict_redudant[ip_name] = entities;
                        }
                        entities.Add(ip);
                    }
                }

                Dictionary<string, List<string>> dict_host_ips = ResolveHostIPList(ref dict_redudant);

                // The dictionary is passed by ref, and the loop below re-reads its keys after the
                // call.
                CombineNBWithSameIPAddress(ref dict_redudant, dict_host_ips);

                List<string> hostnameList = dict_redudant.Keys.ToList<string>();
                foreach (string hostname in hostnameList)
                {
                    // Each group gains the IP devices whose name or alternative address appears in
                    // that key's address list.
                    List<string> ipAddressList = dict_host_ips[hostname];
                    List<IpDeviceTable> ip_selected = context.entitys.OfType<IpDeviceTable>()
                        .Where(m => ipAddressList.Contains(m.name) || ipAddressList.Contains(m.alternative_ipaddress))
                        .ToList<IpDeviceTable>();
                    dict_redudant[hostname].AddRange(ip_selected);
                }
            }

            Dictionary<string, List<EntityTable>> Results = new Dictionary<string, List<EntityTable>>();

            foreach (string hostname in dict_redudant.Keys.ToList())
            {
                List<EntityTable> entities = dict_redudant[hostname];
                // A group with one member is dropped. Only groups with at least two members are
                // copied into Results.
                if (entities.Count <= 1)
                    dict_redudant.Remove(hostname);
                else
                    Results[entities.First().name] = entities;
            }

            return Results;
        }
    }
}
