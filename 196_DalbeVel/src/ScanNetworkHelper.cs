/*
 * Discovers computers, printer queues, cluster objects, network devices and cloud or
 * virtualization resources from several sources, and returns each find as an
 * OmegaCMDBXNetworkScanFoundItem list. Each public DoScan…Helper method runs one kind of scan for
 * a request identified by reqUuid. Each one reports progress through UpdateScanResponse, which
 * appends timestamped messages to that request's entry in GlobalVariables.g_ScanResponses, or only
 * logs them when the id is Guid.Empty. The directory scans share GetDirectoryEntry and a rootDSE
 * lookup of defaultNamingContext. The ping and SNMP range scans share the byte-array address
 * helpers, fan work out to the thread pool, count running workers on a shared result object under
 * lock, and poll every few hundred milliseconds for IsTaskCancelled or g_eventStop. The
 * PowerShell-based scans open a runspace, connect, run a script, map the emitted objects by
 * property name and disconnect in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.DirectoryServices;
using System.Management;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Printing;
using DrareVel;
using NorviRa;
using ValroVan;
using DalbeVel;
using Newtonsoft.Json;
using log4net;

namespace DalbeVel
{
    /// <summary>
    /// Holds only static members; the only state kept in the class itself is the logger, while scan
    /// state lives in GlobalVariables and in per-scan result objects that are handed to worker
    /// threads.
    /// </summary>
    public class ScanNetworkHelper
    {
        /// <summary>
        /// Logger for this class, used by UpdateScanResponse when a message has no request to
        /// attach to.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Records one progress message for a scan request. With Guid.Empty there is no pending
        /// result, so the message only goes to the log; otherwise it is echoed to the console and
        /// appended to the request's ScanPendingResult.
        /// </summary>
        public static void UpdateScanResponse(Guid reqUuid, string message)
        {
            if (reqUuid == Guid.Empty)
            {
                log.Info(message);
                return;
            }
            // Console output happens before and outside the lock, so it is written even when the
            // request is not registered.
            Console.WriteLine(message);

            // The global response map is itself the lock object, so every writer, including the
            // many ping and SNMP worker threads, appends to a request's messages one at a time.
            lock (GlobalVariables.g_ScanResponses)
            {
                // Any failure in the lookup or the update, such as a reqUuid that was never
                // registered, is swallowed, so reporting progress can never abort a scan.
                try
                {
                    ScanPendingResult result = GlobalVariables.g_ScanResponses[reqUuid];
                    // The update time is recorded in UTC, while the message prefix uses the local
                    // clock; a message added at 14:03:07 local time reads "14:03:07 Found …".
                    result.dtLastUpdateUtc = DateTime.UtcNow;
                    result.bTouched = true;
                    result.messages.Add(DateTime.Now.ToString("HH:mm:ss") + " " + message);
                }
                catch(Exception)
                {
                }
            }
        }

        /// <summary>
        /// The text goes through string.Format before delegating, so the placeholders in format
        /// must match args, and a literal brace in the text has to be doubled.
        /// </summary>
        public static void UpdateScanResponse(Guid reqUuid, string format, params object[] args)
        {
            ScanNetworkHelper.UpdateScanResponse(reqUuid, string.Format(format, args));
        }

        /// <summary>
        /// Batch form: with no request, each message is logged separately; otherwise all of them
        /// are echoed in one console write and appended under a single lock acquisition, so no
        /// other thread's message can land inside the batch.
        /// </summary>
        public static void UpdateScanResponse(Guid reqUuid, string[] messages)
        {
            if (reqUuid == Guid.Empty)
            {
                foreach(string message in messages)
                {
                    log.Info(message);
                }
                return;
            }
            Console.WriteLine(string.Join(Environment.NewLine, messages));

            lock (GlobalVariables.g_ScanResponses)
            {
                try
                {
                    ScanPendingResult result = GlobalVariables.g_ScanResponses[reqUuid];
                    result.dtLastUpdateUtc = DateTime.UtcNow;
                    result.bTouched = true;
                    foreach(string message in messages)
                    {
                        // Each message in the batch gets its own timestamp prefix, read from the
                        // local clock as it is added.
                        result.messages.Add(DateTime.Now.ToString("HH:mm:ss") + " " + message);
                    }
                }
                catch(Exception)
                {
                }
            }
        }

        private static bool IsSameSegment(byte[] start, byte[] end, byte[] mask)
        {
            for(int i = 0; i < start.Length; ++i)
            {
                if ((start[i] & mask[i]) != (end[i] & mask[i]))
                {
                    return false;
                }
            }
            return true;
        }

        private static void NextIPAddress(ref byte[] ip)
        {
            for(int i = ip.Length - 1; i >= 0; --i)
            {
                int octet = ip[i];
                if (octet < 255)
                {
                    ip[i] = (byte)(octet + 1);
                    return;
                }
                ip[i] = 0;
            }
        }

        private static int CompareIPAddress(byte[] ip_1, byte[] ip_2)
        {
            for(int i = 0; i < ip_1.Length; ++i)
            {
                int octet_1 = ip_1[i];
                int octet_2 = ip_2[i];
                if (octet_1 > octet_2) return 1;
                if (octet_1 < octet_2) return -1;
            }
            return 0;
        }

        /// <summary>
        /// Passes explicit credentials only when both user and password are non-empty; if either is
        /// missing, the entry binds with the calling process's security context.
        /// </summary>
        private static DirectoryEntry GetDirectoryEntry(string path, string user, string password)
        {
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
            {
                return new DirectoryEntry(path);
            }
            return new DirectoryEntry(path, user, password);
        }

        /// <summary>
        /// Maps every attribute of the named schema class, including those GetAllProperties returns
        /// from parent classes, to true when its syntax is Int or Int64 and to false otherwise. It
        /// reads the schema of the current forest, and failures in the schema lookup propagate to
        /// the caller.
        /// </summary>
        public static Dictionary<string, bool> GetAttributeList(string className)
        {
            Dictionary<string, bool> attribs = new Dictionary<string, bool>();

            var classProperties = System.DirectoryServices.ActiveDirectory
                .ActiveDirectorySchema.GetCurrentSchema()
                .FindClass(className).GetAllProperties();

            foreach (System.DirectoryServices.ActiveDirectory.ActiveDirectorySchemaProperty property in classProperties)
            {
                var syntax = property.Syntax;
                if (syntax == System.DirectoryServices.ActiveDirectory.ActiveDirectorySyntax.Int ||
                    syntax == System.DirectoryServices.ActiveDirectory.ActiveDirectorySyntax.Int64)
                {
                    // Assignment by indexer means a name seen twice keeps its last classification
                    // instead of throwing.
                    attribs[property.Name] = true;
                }
                else
                {
                    attribs[property.Name] = false;
                }
            }

            return attribs;
        }

        public static string ComposeLDAPPath(string domainController, string ad_path, int? ad_type, bool append_to_ad_path, string user, string password)
        {
            if (ad_path?.ToUpper().StartsWith("LDAP://") == true)
            {
                ad_type = 1;
                ad_path = ad_path.Substring("LDAP://".Length);
            }
            else if (ad_path?.ToUpper().StartsWith("GC://") == true)
            {
                ad_type = 2;
                ad_path = ad_path.Substring("GC://".Length);
            }

            string path;
            if (string.IsNullOrEmpty(domainController))
            {
                if (string.IsNullOrEmpty(ad_path))
                {
                    path = ad_type == 2 ? "GC://" : "LDAP://";
                    append_to_ad_path = true;
                }
                else
                {
                    path = ad_type == 2 ? "GC://" + ad_path : "LDAP://" + ad_path; 
                }
            }
            else
            {
                if (string.IsNullOrEmpty(ad_path))
                {
                    // The trailing slash is what later selects plain concatenation instead of a
                    // comma join.
                    path = ad_type == 2 ? $"GC://{domainController}/" : $"LDAP://{domainController}/"; 
                    append_to_ad_path = true;
                }
                else
                {
                    path = ad_type == 2 ? $"GC://{domainController}/{ad_path}" : $"LDAP://{domainController}/{ad_path}";
                }
            }

            if (append_to_ad_path)
            {
                string rootDSEPath;
                if (string.IsNullOrEmpty(domainController))
                {
                    // The rootDSE query always uses LDAP, even when the composed path is a GC
                    // path, and it targets the named server when there is one.
                    rootDSEPath = $"LDAP://rootDSE";
                }
                else
                {
                    rootDSEPath = $"LDAP://{domainController}/rootDSE";
                }

                // The rootDSE entry is disposed as soon as the naming context has been read; it
                // uses the same credentials as the search that follows.
                using (DirectoryEntry rootDSE = GetDirectoryEntry(rootDSEPath, user, password))
                {
                    // defaultNamingContext is the domain's root distinguished name, such as
                    // DC=corp,DC=local.
                    string defaultNamingContext = rootDSE.Properties["defaultNamingContext"].Value?.ToString();
                    if (path.EndsWith("/"))
                    {
                        path += defaultNamingContext;
                    }
                    else
                    {
                        path = path + "," + defaultNamingContext;
                    }
                }
            }

            return path;
        }

        /// <summary>
        /// Samples the values of one attribute across directory objects. It builds the search root
        /// with ComposeLDAPPath and filters by objectClass, a custom filter or both. It then
        /// collects up to req.limit pairs of distinguished name and value, and throws
        /// MyUserException when no object has the attribute.
        /// </summary>
        public static OmegaCMDBXADScanAttributeValue GetAttributeValue(OmegaCMDBXADScanAttributeParams req)
        {
            OmegaCMDBXADScanAttributeValue value = new OmegaCMDBXADScanAttributeValue()
            {
                attrib_name = req.attrib_name,
                distinguishedNames = new List<string>(),
                attrib_values = new List<string>(),
            };

            string path = ScanNetworkHelper.ComposeLDAPPath(
                req.domainController,
                req.ad_path,
                req.ad_type,
                req.append_to_ad_path,
                req.user,
                req.password);

            // The search root binds with the request's credentials through the same rule as every
            // other entry in this class.
            using (DirectoryEntry entry = ScanNetworkHelper.GetDirectoryEntry(path, req.user, req.password))
            {
                string filter = null;
                // Filter cases: a class alone gives objectClass=user; a custom filter alone is
                // used as given; both give (&(objectClass=user)(cn=a*)) for the custom text cn=a*,
                // because the custom text is wrapped in one more pair of parentheses; neither
                // leaves the filter null.
                if (string.IsNullOrEmpty(req.class_name_value))
                {
                    filter = null;
                }
                else
                {
                    filter = string.Format("objectClass={0}", req.class_name_value);
                }

                if (!string.IsNullOrEmpty(req.custom_filter))
                {
                    if (string.IsNullOrEmpty(filter))
                    {
                        filter = req.custom_filter;
                    }
                    else
                    {
                        string tmp = filter;
                        filter = string.Format("(&({0})({1}))", tmp, req.custom_filter);
                    }
                }

                // The search asks only for the distinguished name and the requested attribute; the
                // values are then read through each result's DirectoryEntry.
                string[] props = new string[]
                {
                    "distinguishedName",
                    req.attrib_name,
                };

                // The searcher and its result collection are disposed together, and FindAll
                // searches the whole subtree below entry.
                using (DirectorySearcher deSearch = new DirectorySearcher(entry, filter, props))
                using (SearchResultCollection results = deSearch.FindAll())
                {
                    foreach (SearchResult result in results)
                    {
                        DirectoryEntry machine = result.GetDirectoryEntry();
                        string sDistinguishedName = machine.Properties["distinguishedName"].Value?.ToString();
                        PropertyValueCollection oValue = machine.Properties[req.attrib_name];
                        // Objects without the attribute are skipped and do not count toward the
                        // limit.
                        if (oValue?.Count > 0)
                        {
                            // type is overwritten on every match, so it ends up as the runtime
                            // type of the first value of the last object collected.
                            value.type = oValue[0].GetType().ToString();
                            value.distinguishedNames.Add(sDistinguishedName);
                            value.attrib_values.Add(oValue.Value?.ToString());
                            // Stops as soon as limit values are held and sets more, so more means
                            // the limit was reached, not that another match was seen. A limit of 0
                            // or less stops after the first match.
                            if (value.attrib_values.Count >= req.limit)
                            {
                                value.more = true;
                                break;
                            }
                        }
                    }
                }
                // An empty result is reported as a user-facing error rather than returned as an
                // empty list.
                if (value.attrib_values.Count <= 0)
                {
                    throw new MyUserException("No value found for attribute '{0}'", req.attrib_name);
                }
            }

            return value;
        }

        /// <summary>
        /// Lists the ADsPath of every organizational unit in the domain. It reads
        /// defaultNamingContext from rootDSE on the given server, or on the default one, and then
        /// searches the whole domain from that root.
        /// </summary>
        public static List<string> GetOUList(OmegaCMDBXADScanParams req)
        {
            string path1;
            if (string.IsNullOrEmpty(req.domainController))
            {
                path1 = $"LDAP://rootDSE";
            }
            else
            {
                path1 = $"LDAP://{req.domainController}/rootDSE";
            }

            string path2;
            using (DirectoryEntry rootDSE = GetDirectoryEntry(path1, req.user, req.password))
            {
                string defaultNamingContext = rootDSE.Properties["defaultNamingContext"].Value?.ToString();
                if (string.IsNullOrEmpty(req.domainController))
                {
                    path2 = "LDAP://" + defaultNamingContext;
                }
                else
                {
                    path2 = $"LDAP://{req.domainController}/{defaultNamingContext}";
                }
            }

            List<string> ouList = new List<string>();
            using (DirectoryEntry entry = ScanNetworkHelper.GetDirectoryEntry(path2, req.user, req.password))
            {
                using (DirectorySearcher deSearch = new DirectorySearcher(entry, "(objectCategory=organizationalUnit)"))
                using (SearchResultCollection results = deSearch.FindAll())
                {
                    foreach (SearchResult result in results)
                    {
                        ouList.Add(result.Path);
                    }
                }
            }
            return ouList;
        }

        /// <summary>
        /// Scans the computer accounts of the domain and returns them as windows items. The results
        /// can be narrowed by OU suffix, by OS text or pattern, to servers only, and to machines
        /// that answer a ping. They can also be extended with the printer queues published under
        /// each computer. Computers are keyed by their upper-case short host name, so duplicates
        /// collapse, and the list is sorted by name before printers are added.
        /// </summary>
        public static List<OmegaCMDBXNetworkScanFoundItem> DoScanActiveDirectoryHelper(OmegaCMDBXADScanParams req, Guid reqUuid)
        {
            using (new BenchmarkTest(System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                // Keyed by upper-case short name; in liveOnly mode the same dictionary becomes the
                // work queue that the ping workers empty.
                Dictionary<string, OmegaCMDBXNetworkScanFoundItem> dictItem = new Dictionary<string, OmegaCMDBXNetworkScanFoundItem>();
                string path1;
                if (string.IsNullOrEmpty(req.domainController))
                {
                    path1 = $"LDAP://rootDSE";
                }
                else
                {
                    path1 = $"LDAP://{req.domainController}/rootDSE";
                }

                string path2;
                // Same rootDSE lookup as in GetOUList: the search root is the domain's default
                // naming context on the chosen server.
                using (DirectoryEntry rootDSE = GetDirectoryEntry(path1, req.user, req.password))
                {
                    string defaultNamingContext = rootDSE.Properties["defaultNamingContext"].Value?.ToString();
                    if (string.IsNullOrEmpty(req.domainController))
                    {
                        path2 = "LDAP://" + defaultNamingContext;
                    }
                    else
                    {
                        path2 = $"LDAP://{req.domainController}/{defaultNamingContext}";
                    }
                }

                // The resolved root and the requested OU are reported first, so the request's
                // messages show where the scan looked.
                ScanNetworkHelper.UpdateScanResponse(reqUuid, "ADPath: {0}", path2);
                ScanNetworkHelper.UpdateScanResponse(reqUuid, "OU: {0}", req.ou);
                string ou = string.Empty;
                string comp_ou_full;
                if (!string.IsNullOrEmpty(req.ou))
                {
                    comp_ou_full = req.ou.ToUpper();
                    if (comp_ou_full.StartsWith("LDAP://"))
                    {
                        comp_ou_full = comp_ou_full.Substring("LDAP://".Length);
                    }
                    // The parts are trimmed only to pick the first RDN for the ou field; the
                    // suffix test still uses the untrimmed string.
                    var arrOU = Array.ConvertAll(comp_ou_full.Split(','), p => {return p.Trim(); });
                    if (arrOU.Length > 0)
                    {
                        string first_ou = arrOU[0];
                        // If the first component is not an OU, for example CN=Computers, ou stays
                        // empty while the suffix filter still applies.
                        if (first_ou.ToUpper().StartsWith("OU="))
                        {
                            ou = first_ou.Substring("OU=".Length);
                        }
                    }
                }
                else
                {
                    comp_ou_full = string.Empty;
                }

                Dictionary<string, string> primaryDicItem = new Dictionary<string, string>();
                using (DirectoryEntry entry = ScanNetworkHelper.GetDirectoryEntry(path2, req.user, req.password))
                {
                    // Distinguished names of the domain controllers, used only to set
                    // is_domain_controller on the computer items.
                    List<string> DCList = new List<string>();

                    {
                        string[] props = new string[]
                        {
                            "distinguishedName",
                        };
                        // The matching-rule clause tests userAccountControl for the 8192 bit;
                        // matches are reported as domain controllers and their distinguished names
                        // kept in DCList. PageSize 1000 makes the search paged, so results beyond
                        // the server's size limit still arrive.
                        using (DirectorySearcher deSearch = new DirectorySearcher(entry, "(&(objectCategory=computer)(objectClass=computer)(userAccountControl:1.2.840.113556.1.4.803:=8192))", props) { PageSize = 1000 })
                        using (SearchResultCollection results = deSearch.FindAll())
                        {
                            // The count is reported before any filtering, and every returned
                            // controller with a distinguished name is remembered.
                            ScanNetworkHelper.UpdateScanResponse(reqUuid, $"Found {results.Count} Domain Controllers in Active Directory");
                            foreach (SearchResult result in results)
                            {
                                DirectoryEntry machine = result.GetDirectoryEntry();
                                string value = machine.Properties["distinguishedName"].Value?.ToString();
                                if (!string.IsNullOrEmpty(value))
                                {
                                    DCList.Add(value);
                                }
                            }
                        }
                    }

                    {
                        string[] props = new string[]
                        {
                            "ADsPath", "name", "operatingSystemVersion", "operatingSystem", "description", "displayName", "dNSHostName", "distinguishedName", 
                        };
                        // Every computer object in the domain is fetched in pages of 1000 with
                        // only the listed attributes requested; OU narrowing happens afterwards on
                        // the client.
                        using (DirectorySearcher deSearch = new DirectorySearcher(entry, "(ObjectClass=computer)", props) { PageSize = 1000 })
                        using (SearchResultCollection results = deSearch.FindAll())
                        {
                            ScanNetworkHelper.UpdateScanResponse(reqUuid, $"Found {results.Count} entries in Active Directory");
                            // The OS filter is active unless os is empty or *. It is a
                            // case-insensitive regex when os_regex is set, a wildcard pattern
                            // converted by IsLikeRegEx when os contains * or ?, and otherwise a
                            // plain case-insensitive substring test, for which osRegEx stays null.
                            bool osfilter = !string.IsNullOrEmpty(req.os) && req.os != "*";
                            Regex osRegEx = null;
                            if (osfilter)
                            {
                                if (req.os_regex)
                                {
                                    osRegEx = new Regex(req.os, RegexOptions.IgnoreCase);
                                }
                                else if (req.os.IndexOf('*') >= 0 || req.os.IndexOf('?') >= 0)
                                {
                                    // The three false flags are passed to IsLikeRegEx as they
                                    // stand.
                                    osRegEx = DrareVel.Utilities.IsLikeRegEx(req.os, false, false, false);
                                }
                            }

                            foreach (SearchResult result in results)
                            {
                                DirectoryEntry machine = result.GetDirectoryEntry();
                                string distinguishedName = machine.Properties["distinguishedName"].Value?.ToString();

                                // Every candidate is reported before any filter runs, so the
                                // request's messages show each computer followed by its IGNORED
                                // reason when it is dropped.
                                ScanNetworkHelper.UpdateScanResponse(reqUuid, $"distinguishedName: {distinguishedName}");
                                if (!string.IsNullOrEmpty(comp_ou_full))
                                {
                                    // When an OU filter is set, an entry without a distinguished
                                    // name cannot be placed and is skipped without a message.
                                    if (string.IsNullOrEmpty(distinguishedName))
                                    {
                                        continue;
                                    }
                                    else if (!distinguishedName.ToUpper().EndsWith(comp_ou_full))
                                    {
                                        ScanNetworkHelper.UpdateScanResponse(reqUuid, "IGNORED (Unmatched OU)");
                                        continue;
                                    }
                                }

                                string value_dns_host_name = machine.Properties["dNSHostName"].Value?.ToString();
                                // A computer without a dNSHostName is dropped, since its name and
                                // domain are both taken from that value.
                                if (string.IsNullOrEmpty(value_dns_host_name))
                                {
                                    ScanNetworkHelper.UpdateScanResponse(reqUuid, "IGNORED (Empty dNSHostName)");
                                    continue;
                                }

                                // Only the first two labels are used: host1.corp.local gives name
                                // HOST1 and domain CORP, and a single-label host gives an empty
                                // domain.
                                string[] valArr = value_dns_host_name.Split(new char[] { '.' });
                                string value_name = valArr[0].ToUpper();
                                string value_domain;
                                if (valArr.Length > 1)
                                {
                                    value_domain = valArr[1].ToUpper();
                                }
                                else
                                {
                                    value_domain = string.Empty;
                                }

                                // These attributes are copied as read, and a missing one stays
                                // null on the item.
                                string value_os = machine.Properties["operatingSystem"].Value?.ToString();
                                string value_os_ver = machine.Properties["operatingSystemVersion"].Value?.ToString();
                                string value_description = machine.Properties["description"].Value?.ToString();
                                string value_displayName = machine.Properties["displayName"].Value?.ToString();
                                // A display name ending in $ is cleared and stored as empty.
                                if (!string.IsNullOrEmpty(value_displayName) && value_displayName.EndsWith("$"))
                                {
                                    value_displayName = string.Empty;
                                }

                                if (!string.IsNullOrEmpty(value_os))
                                {
                                    // Server-only keeps OS strings that contain "server" in any
                                    // case. Passing it does not bypass the OS filter, because the
                                    // else-if runs whenever the server test did not reject the
                                    // machine.
                                    if (req.server_only && value_os.ToLower().IndexOf("server") < 0)
                                    {
                                        ScanNetworkHelper.UpdateScanResponse(reqUuid, $"IGNORED: {value_os} (Not Windows Server)");
                                        continue;
                                    }
                                    else if (osfilter)
                                    {
                                        bool m;

                                        // Example with os "Server 2019" and no wildcard: "Windows
                                        // Server 2019 Standard" matches by substring; with
                                        // os_include false the match is inverted, and that machine
                                        // is dropped.
                                        if (osRegEx == null)
                                        {
                                            m = value_os.ToUpper().IndexOf(req.os.ToUpper()) >= 0;
                                        }
                                        else
                                        {
                                            m = osRegEx.IsMatch(value_os);
                                        }

                                        if (!req.os_include)
                                        {
                                            // Invert the logic
                                            m = !m;
                                        }

                                        if (!m)
                                        {
                                            ScanNetworkHelper.UpdateScanResponse(reqUuid, $"IGNORED: {value_os} (Unmatched OS)");
                                            continue;
                                        }
                                    }
                                }
                                else if (req.server_only || osfilter)
                                {
                                    // A machine with no OS value passes only when neither
                                    // server_only nor an OS filter is active, because there is
                                    // nothing to test.
                                    ScanNetworkHelper.UpdateScanResponse(reqUuid, $"IGNORED: {value_os} (Empty OS)");
                                    continue;
                                }

                                // Duplicate short names: the later computer replaces the stored
                                // one only when the stored one has no OS, and is skipped
                                // otherwise. The DUPLICATED message is reported in both cases.
                                string primaryKey = value_name.ToUpper();
                                if (dictItem.ContainsKey(primaryKey))
                                {
                                    ScanNetworkHelper.UpdateScanResponse(reqUuid, $"*** DUPLICATED: {value_name} ({distinguishedName})");
                                    var currentItem = dictItem[primaryKey];
                                    if (!string.IsNullOrEmpty(currentItem.os))
                                    {
                                        continue;
                                    }
                                }

                                // Each accepted computer becomes a windows item with a fixed make;
                                // is_domain_controller is true when its distinguished name came
                                // back from the domain-controller search.
                                OmegaCMDBXNetworkScanFoundItem item = new OmegaCMDBXNetworkScanFoundItem()
                                {
                                    name = value_name,
                                    domain = value_domain,
                                    os = value_os,
                                    osver = value_os_ver,
                                    make = "Microsoft",
                                    description = value_description,
                                    displayName = value_displayName,
                                    type = "windows",
                                    is_domain_controller = (DCList.IndexOf(distinguishedName) >= 0),
                                    ou = ou,
                                };

                                // Assignment by indexer, so a replacement overwrites the entry
                                // that had no OS.
                                dictItem[primaryKey] = item;

                                // Uses the same short name as key, so a replacement also replaces
                                // the printer search path.
                                primaryDicItem[value_name] = "LDAP://" + distinguishedName;
                            }
                        }
                    }
                }

                List<OmegaCMDBXNetworkScanFoundItem> items;
                // Result selection: printers-only starts from an empty list; without liveOnly, all
                // collected computers are returned untested; with liveOnly, they are pinged first.
                if (req.bSavePrintersOnly)
                {
                    items = new List<OmegaCMDBXNetworkScanFoundItem>();
                }
                else if (!req.liveOnly)
                {
                    items = dictItem.Values.ToList();
                }
                else
                {
                    // Skip non-live machines
                    ScanNetworkHelper.UpdateScanResponse(reqUuid, $"About to test live machines of total {dictItem.Keys.Count:n0} AD entries");
                    List<string> nameList = dictItem.Keys.ToList();
                    // global.dictItem is the same dictionary object as dictItem, so removals by
                    // the workers and by this loop drain one shared queue, always under lock on
                    // global.
                    PingLiveGlobalVariables global = new PingLiveGlobalVariables()
                    {
                        dictItem = dictItem,
                    };
                    // Starts at most 10 workers, each seeded with one machine removed from the
                    // queue; with 3 machines only 3 start. runningTotal is raised before each
                    // worker is queued, so the wait loop below cannot see zero before a worker has
                    // begun.
                    for (int idx = 0; idx < 10; ++idx)
                    {
                        lock (global)
                        {
                            // The key list is copied on each pass because the dictionary is
                            // modified inside the loop.
                            List<string> keys = dictItem.Keys.ToList();
                            if (keys.Count <= 0)
                            {
                                break;
                            }
                            string key = keys.First();
                            PingLiveParam param = new PingLiveParam()
                            {
                                reqUuid = reqUuid,
                                global = global,
                                machine = dictItem[key],
                            };
                            // Removing the key under the lock is what hands this machine to
                            // exactly one worker.
                            dictItem.Remove(key);
                            ++global.runningTotal;
                            ScanNetworkHelper.UpdateScanResponse(reqUuid, $"+++ Threads = {global.runningTotal}");
                            ThreadPool.QueueUserWorkItem(new WaitCallback(TestLiveHost), param);
                        }
                    }

                    // Polls every 500 ms, waiting on g_eventStop when it exists, until
                    // runningTotal falls to zero; a stop signal ends the wait early.
                    for (;;)
                    {
                        if (GlobalVariables.g_eventStop == null)
                        {
                            Thread.Sleep(500);
                        }
                        else if (GlobalVariables.g_eventStop.WaitOne(500))
                        {
                            break;
                        }
                        lock (global)
                        {
                            ScanNetworkHelper.UpdateScanResponse(reqUuid, $"*** Threads = {global.runningTotal}");
                            if (global.runningTotal <= 0)
                            {
                                break;
                            }
                        }
                    }

                    // alive is a nullable flag: true for a reply, false for no reply, and null if
                    // no worker ever set it.
                    ScanNetworkHelper.UpdateScanResponse(reqUuid, $"Live = {global.live_machines.Where(m => m.alive == true).Count():n0}");
                    ScanNetworkHelper.UpdateScanResponse(reqUuid, $"Dead = {global.live_machines.Where(m => m.alive == false).Count():n0}");
                    if (global.live_machines.Where(m => m.alive == null).Count() > 0)
                    {
                        ScanNetworkHelper.UpdateScanResponse(reqUuid, $"*** NOT TESTED = {global.live_machines.Where(m => m.alive == null).Count():n0}");
                    }
                    // Names from the original key list that no worker reported back are listed as
                    // skipped.
                    foreach(string name in nameList.Except(global.live_machines.Select(m => m.name)).ToList())
                    {
                        ScanNetworkHelper.UpdateScanResponse(reqUuid, $"*** SKIPPED: {name}");
                    }
                    lock (global)
                    {
                        // The workers have emptied dictItem, so it is rebuilt from the tested
                        // machines under the same upper-case keys for the printer lookup below.
                        dictItem = global.live_machines.ToDictionary(m => m.name.ToUpper());
                    }
                    // bIncludeDeadMachines keeps machines whose alive is false or null; otherwise
                    // only those with alive true remain.
                    if (req.bIncludeDeadMachines)
                    {
                        items = global.live_machines.ToList();
                    }
                    else
                    {
                        items = global.live_machines.Where(m => m.alive == true).ToList();
                    }
                }

                // Sorting happens before printers are added, so printer items follow the computers
                // in discovery order.
                items.Sort((m1, m2) => string.Compare(m1.name, m2.name, ignoreCase:true));

                // Printer pass: for each accepted computer, searches for printQueue objects under
                // that computer's own directory entry, and adds only queues that have a share
                // name.
                if (req.bIncludePrinters || req.bSavePrintersOnly)
                {
                    foreach (string machineKey in primaryDicItem.Keys)
                    {
                        string ATPath = primaryDicItem[machineKey];
                        string machineDomain;
                        // Machines found dead (alive false) are skipped, while untested ones
                        // (alive null) are still searched. A computer missing from dictItem, which
                        // happens when no worker tested it in a liveOnly run, is searched with a
                        // null domain.
                        try
                        {
                            var machine = dictItem[machineKey.ToUpper()];
                            if (machine.alive == false)
                            {
                                continue;
                            }
                            machineDomain = machine.domain;
                        }
                        catch
                        {
                            machineDomain = null;
                        }
                        using (DirectoryEntry entry = ScanNetworkHelper.GetDirectoryEntry(ATPath, req.user, req.password))
                        {
                            string[] props = new string[]
                            {
                            "name", "printsharename", "model", "description", 
                            };
                            using (DirectorySearcher deSearch = new DirectorySearcher(entry, "(objectClass=printQueue)", props) { PageSize = 1000 })
                            using (SearchResultCollection results = deSearch.FindAll())
                            {
                                ScanNetworkHelper.UpdateScanResponse(reqUuid, $"Found {results.Count} printers of machine: {machineKey}");
                                foreach (SearchResult result in results)
                                {
                                    DirectoryEntry machine = result.GetDirectoryEntry();
                                    string printer_local_name = machine.Properties["name"].Value?.ToString();
                                    string printer_share_name = machine.Properties["printsharename"].Value?.ToString();
                                    if (!string.IsNullOrEmpty(printer_share_name))
                                    {
                                        // The internal name is the UNC share path built from the
                                        // computer's short name, for example \\HOST1\Laser2.
                                        string printer_internal_name = $"\\\\{machineKey}\\{printer_share_name}";
                                        string printer_model = machine.Properties["model"].Value?.ToString();
                                        string printer_description = machine.Properties["description"].Value?.ToString();
                                        // Printer items carry the owning computer's domain and the
                                        // queue name in upper case.
                                        OmegaCMDBXNetworkScanFoundItem item = new OmegaCMDBXNetworkScanFoundItem()
                                        {
                                            name = printer_local_name.ToUpper(),
                                            internalName = printer_internal_name,
                                            domain = machineDomain,
                                            make = "Microsoft",
                                            model = printer_model,
                                            description = printer_description,
                                            displayName = printer_share_name,
                                            type = "printer_queue",
                                        };
                                        items.Add(item);
                                    }
                                }
                            }
                        }
                    }
                }

                return items;
            }
        }

        /// <summary>
        /// Thread-pool worker for the liveOnly ping pass. It pings its current machine, adds the
        /// outcome to the shared live_machines list, then takes the next machine from the shared
        /// queue, and repeats until the queue is empty. The finally block always lowers
        /// runningTotal, which is what lets DoScanActiveDirectoryHelper stop waiting.
        /// </summary>
        public static void TestLiveHost(object obj)
        {
            PingLiveParam param = (PingLiveParam)obj;
            try
            {
                // Each probe uses DontFragment, a 32-byte ASCII payload and a 1000 ms timeout.
                PingOptions options = new PingOptions();
                options.DontFragment = true;

                string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
                byte[] buffer = Encoding.ASCII.GetBytes(data);
                int timeout = 1000;

                using (Ping pingSender = new Ping())
                for(;;)
                {
                    bool bFound = false;
                    // Makes up to four attempts (i from 0 to 3), and the first success ends them.
                    // An exception from Send, such as a name that does not resolve, also ends the
                    // attempts, and the machine is counted as unreachable.
                    for (int i = 0; i <= 3; ++i)
                    {
                        try
                        {
                            PingReply reply = pingSender.Send(param.machine.name, timeout, buffer, options);
                            if (reply.Status == IPStatus.Success)
                            {
                                bFound = true;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            break;
                        }
                    }

                    if (bFound)
                    {
                        param.machine.alive = true;
                        ScanNetworkHelper.UpdateScanResponse(param.reqUuid, "{0} - Pinged", param.machine.name);
                    }
                    else
                    {
                        param.machine.alive = false;
                        ScanNetworkHelper.UpdateScanResponse(param.reqUuid, "{0} - Failed to reach", param.machine.name);
                    }

                    // All access to the shared list and queue happens under lock on the shared
                    // state object, the same lock the starter loop uses.
                    lock (param.global)
                    {
                        param.machine.alive = bFound;
                        param.global.live_machines.Add(param.machine);

                        // The key list is copied to read its count and first key; the chosen
                        // machine is removed before the lock is released, so no other worker can
                        // take it.
                        List<string> keys = param.global.dictItem.Keys.ToList();
                        ScanNetworkHelper.UpdateScanResponse(param.reqUuid, "*** Machines Left = {0:n0} ", keys.Count);

                        if (keys.Count <= 0)
                        {
                            break;
                        }

                        string key = keys.First();
                        param.machine = param.global.dictItem[key];
                        param.global.dictItem.Remove(key);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception outside the ping attempts ends this worker; the machines it would
                // have taken stay in the queue for the other workers.
                ScanNetworkHelper.UpdateScanResponse(param.reqUuid, "Exception: {0}", ex.ExceptionSimpleToString());
            }
            finally
            {
                lock (param.global)
                {
                    --param.global.runningTotal;
                    ScanNetworkHelper.UpdateScanResponse(param.reqUuid, $"--- Threads = {param.global.runningTotal}");
                }
            }
        }

        /// <summary>
        /// Returns the names of the managed service accounts that get-adserviceaccount lists in a
        /// local runspace. Any failure, including a missing cmdlet, returns whatever names were
        /// gathered so far, possibly none, and the method never throws.
        /// </summary>
        public static List<string> GetGMSAAccounts()
        {
            List<string> gsmaList = new List<string>();
            try
            {
                using (Runspace runspace = RunspaceFactory.CreateRunspace())
                {
                    runspace.Open();
                    Pipeline pipeline = runspace.CreatePipeline("get-adserviceaccount -Filter *");
                    foreach (var result in pipeline.Invoke())
                    {
                        try
                        {
                            string gsma = result.Properties["Name"].Value?.ToString();
                            gsmaList.Add(gsma);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
            return gsmaList;
        }

        /// <summary>
        /// Enumerates the computers visible through the WinNT provider. Each child of WinNT: is a
        /// domain or workgroup, and each Computer child of it becomes a windows item. Computers
        /// whose names match a managed service account from GetGMSAAccounts are left out. workgroup
        /// narrows the scan to one domain, ignoring case, unless it is empty or *.
        /// </summary>
        public static List<OmegaCMDBXNetworkScanFoundItem> DoScanBrowserNetworkHelper(string workgroup, Guid reqUuid)
        {
            using (new BenchmarkTest(System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                List<OmegaCMDBXNetworkScanFoundItem> items = new List<OmegaCMDBXNetworkScanFoundItem>();
                List<string> gsmaList = GetGMSAAccounts();
                using (DirectoryEntry deEntry = new DirectoryEntry("WinNT:"))
                {
                    foreach (DirectoryEntry domain in deEntry.Children)
                    {
                        // Cancellation is checked once per domain, so a domain is enumerated in
                        // full before the next check; a cancel returns the partial list.
                        if (GlobalVariables.IsTaskCancelled(reqUuid))
                        {
                            return items;
                        }

                        foreach (DirectoryEntry computer in domain.Children)
                        {
                            if (computer.SchemaClassName == "Computer")
                            {
                                string sDomainName = string.Empty;
                                if (computer.Path.Substring(0, 8).ToLower() == "winnt://")
                                {
                                    sDomainName = computer.Path.Substring(8);
                                    int pos = sDomainName.IndexOf('/');
                                    if (pos > 0)
                                    {
                                        sDomainName = sDomainName.Substring(0, pos);
                                    }
                                }

                                if (!string.IsNullOrEmpty(workgroup) &&
                                    workgroup != "*" &&
                                    string.Compare(workgroup, sDomainName, ignoreCase:true) != 0)
                                {
                                    continue;
                                }

                                if (!gsmaList.Any(m => string.Compare(computer.Name, m, ignoreCase:true) == 0))
                                {
                                    OmegaCMDBXNetworkScanFoundItem item = new OmegaCMDBXNetworkScanFoundItem()
                                    {
                                        name = computer.Name,
                                        domain = sDomainName,
                                        make = "Microsoft",
                                        type = "windows",
                                    };
                                    items.Add(item);
                                    ScanNetworkHelper.UpdateScanResponse(reqUuid, $"Found machine '{computer.Name}'");
                                }
                            }
                        }
                    }
                }
                if (items.Count <= 0)
                {
                    ScanNetworkHelper.UpdateScanResponse(reqUuid, "Found no computers by network browser");
                }
                return items;
            }
        }

        /// <summary>
        /// Lists the print queues on a machine through System.Printing. Shared queues are always
        /// kept, unshared ones only with bIncludePrivate, and any queue whose name excludeFilter
        /// matches is dropped. Items are named MACHINE-QUEUE in upper case and tagged
        /// printer_method 0.
        /// </summary>
        public static List<OmegaCMDBXNetworkScanFoundItem> DoScanPrinterQueueHelperByNative(string machine, string logon, string password, bool bIncludePrivate, StringFilter excludeFilter, Guid reqUuid)
        {
            using (new BenchmarkTest(System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                List<OmegaCMDBXNetworkScanFoundItem> items = new List<OmegaCMDBXNetworkScanFoundItem>();

                // Connects to \\machine asking for AdministrateServer access; the queue list is
                // copied with ToList, and each queue is disposed after its own iteration.
                using (PrintServer localPrintServer = new PrintServer("\\\\" + machine, PrintSystemDesiredAccess.AdministrateServer))
                using (PrintQueueCollection printQueues = localPrintServer.GetPrintQueues())
                foreach (PrintQueue printer in printQueues.ToList())
                using (printer)
                {
                    if (printer.IsShared)
                    {
                        ScanNetworkHelper.UpdateScanResponse(reqUuid, $"Found network printer queue: \\\\{machine}\\{printer.ShareName}");
                    }
                    else if (bIncludePrivate)
                    {
                        ScanNetworkHelper.UpdateScanResponse(reqUuid, $"Found private printer: {printer.Name}");
                    }
                    else
                    {
                        continue;
                    }

                    // The exclude test runs after the found message, so an excluded shared queue
                    // is still reported as found but is not returned.
                    if (excludeFilter?.Test(printer.Name) == true)
                    {
                        continue;
                    }

                    // domain is the domain of the account running this process, not that of the
                    // scanned machine.
                    OmegaCMDBXNetworkScanFoundItem item = new OmegaCMDBXNetworkScanFoundItem()
                    {
                        name = (machine + "-" + printer.Name).ToUpper(),
                        domain = Environment.UserDomainName,
                        printer_computer = machine,
                        printer_share_name = printer.IsShared ? printer.ShareName : null,
                        printer_local_name = printer.Name,
                        printer_method = 0,
                        description = printer.Description,
                        displayName = printer.Name,
                        type = "printer_queue",
                    };
                    items.Add(item);
                }
                if (items.Count <= 0)
                {
                    ScanNetworkHelper.UpdateScanResponse(reqUuid, $"Found no network printer queue on machine '{machine}'");
                }
                return items;
            }
        }

        /// <summary>
        /// WMI version of the queue scan: reads Win32_Printer on the machine and applies the same
        /// shared, private and exclude rules, with the exclude test first, so excluded queues are
        /// not reported. Items use Caption as display name and printer_method 1.
        /// </summary>
        public static List<OmegaCMDBXNetworkScanFoundItem> DoScanPrinterQueueHelperByWMI(string machine, string logon, string password, bool bIncludePrivate, StringFilter excludeFilter, Guid reqUuid)
        {
            using (new BenchmarkTest(System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                List<OmegaCMDBXNetworkScanFoundItem> items = new List<OmegaCMDBXNetworkScanFoundItem>();
                bool bIsLocal = Utilities.IsLocalMachine(machine);
                ConnectionOptions oConn = new ConnectionOptions();
                // Without a logon, the connection impersonates the caller; otherwise the given
                // user name and password are sent.
                if (string.IsNullOrEmpty(logon))
                {
                    oConn.Impersonation = ImpersonationLevel.Impersonate;
                }
                else
                {
                    oConn.Username = logon;
                    oConn.Password = password;
                }
                string path;
                // A local machine uses the namespace path with no server part, and a remote one
                // uses \\machine\root\cimv2.
                if (bIsLocal)
                {
                    path = @"\root\cimv2";
                }
                else
                {
                    path = @"\\" + machine + @"\root\cimv2";
                }
                ManagementScope objScope = new ManagementScope(path, oConn);
                ObjectQuery objQuery = new ObjectQuery("SELECT * FROM Win32_Printer");

                // The enumerator is disposed by the using block; each row's values are read by
                // property name and may be null.
                using (ManagementObjectCollection.ManagementObjectEnumerator objWin32Printer = new ManagementObjectSearcher(objScope, objQuery).Get().GetEnumerator())
                {
                    while(objWin32Printer.MoveNext())
                    {
                        ManagementObject queryObj = (ManagementObject)objWin32Printer.Current;
                        string printer_local_name = queryObj["Name"]?.ToString();
                        string printer_share_name = queryObj["ShareName"]?.ToString();
                        string description = queryObj["Description"]?.ToString();
                        string displayName = queryObj["Caption"]?.ToString();

                        if (excludeFilter?.Test(printer_local_name) == true)
                        {
                            continue;
                        }

                        if (!string.IsNullOrEmpty(printer_share_name))
                        {
                            ScanNetworkHelper.UpdateScanResponse(reqUuid, $"Found network printer queue: \\\\{machine}\\{printer_share_name}");
                        }
                        else if (bIncludePrivate)
                        {
                            ScanNetworkHelper.UpdateScanResponse(reqUuid, $"Found private printer: {printer_local_name}");
                        }
                        else
                        {
                            continue;
                        }

                        items.Add(new OmegaCMDBXNetworkScanFoundItem()
                            {
                                name = (machine + "-" + printer_local_name).ToUpper(),
                                domain = Environment.UserDomainName,
                                printer_computer = machine,
                                printer_share_name = printer_share_name,
                                printer_local_name = printer_local_name,
                                printer_method = 1,
                                description = description,
                                displayName = displayName,
                                type = "printer_queue",
                            });
                    }
                }
                if (items.Count <= 0)
                {
                    ScanNetworkHelper.UpdateScanResponse(reqUuid, $"Found no network printer queue on machine '{machine}'");
                }
                return items;
            }
        }

        /// <summary>
        /// PowerShell-remoting version: opens a remote runspace on the machine with the given port
        /// and HTTPS choice, runs Get-Printer there, and maps the results like the WMI version,
        /// with printer_method 2. If the runspace fails to open, the error is reported and an empty
        /// list is returned without the no-queue message.
        /// </summary>
        public static List<OmegaCMDBXNetworkScanFoundItem> DoScanPrinterQueueHelperByPS(string machine, string logon, string password, bool bHttps, int port, bool bIncludePrivate, StringFilter excludeFilter, Guid reqUuid)
        {
            using (new BenchmarkTest(System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                List<OmegaCMDBXNetworkScanFoundItem> items = new List<OmegaCMDBXNetworkScanFoundItem>();

                using (Runspace runspace = PSExtensions.GetPSRemotingRunspace(machine, logon, password, port, bHttps, true))
                {
                    try
                    {
                        runspace.Open();
                    }
                    catch(Exception ex)
                    {
                        ScanNetworkHelper.UpdateScanResponse(reqUuid, $"PS Exception: {ex.ExceptionSimpleToString()}");
                        return items;
                    }

                    using (Pipeline pipeline = runspace.CreatePipeline("Get-Printer"))
                    {
                        foreach (var result in pipeline.Invoke())
                        {
                            // A result that fails to map is skipped without a message.
                            try
                            {
                                string printer_local_name = result.Properties["Name"].Value?.ToString();
                                string printer_share_name = result.Properties["ShareName"].Value?.ToString();

                                if (excludeFilter?.Test(printer_local_name) == true)
                                {
                                    continue;
                                }

                                if (!string.IsNullOrEmpty(printer_share_name))
                                {
                                    ScanNetworkHelper.UpdateScanResponse(reqUuid, $"Found network printer queue: \\\\{machine}\\{printer_share_name}");
                                }
                                else if (bIncludePrivate)
                                {
                                    ScanNetworkHelper.UpdateScanResponse(reqUuid, $"Found private printer: {printer_local_name}");
                                }
                                else
                                {
                                    continue;
                                }

                                items.Add(new OmegaCMDBXNetworkScanFoundItem()
                                    {
                                        name = (machine + "-" + printer_local_name).ToUpper(),
                                        domain = Environment.UserDomainName,
                                        displayName = printer_local_name,
                                        printer_computer = machine,
                                        printer_local_name = printer_local_name,
                                        printer_share_name = printer_share_name,
                                        printer_method = 2,
                                        type = "printer_queue",
                                    });
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                if (items.Count <= 0)
                {
                    ScanNetworkHelper.UpdateScanResponse(reqUuid, $"Found no network printer queue on machine '{machine}'");
                }
                return items;
            }
        }

        /// <summary>
        /// Lists the devices of every organization that MerakiApi returns, and turns each device
        /// with a LAN IP into an ip item named by that address. For each such device, it also asks
        /// for the clients its network saw in the last 15 minutes and keeps those whose
        /// recentDeviceSerial equals the device's serial. These clients are returned through
        /// mrkIP2Neighbors, keyed by the device IP.
        /// </summary>
        public static List<OmegaCMDBXNetworkScanFoundItem> DoScanMrkHelper(string apiKey, Guid reqUuid, string EngineName, out Dictionary<string, List<FoundNeighbor>> mrkIP2Neighbors)
        {
            using (new BenchmarkTest(System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                mrkIP2Neighbors = new Dictionary<string, List<FoundNeighbor>>();
                List<OmegaCMDBXNetworkScanFoundItem> items = new List<OmegaCMDBXNetworkScanFoundItem>();

                // The API key is set on a static class before any call, so it applies to every
                // later MerakiApi call in the process.
                MerakiApi.MrkInfrastructure.SetApiKey(apiKey);

                var organizations = MerakiApi.MrkInfrastructure.GetOrganizations(EngineName, 5);
                foreach (var organization in organizations.organizations)
                {
                    foreach(var device in organization.devices)
                    {
                        // A device without a LAN IP gets no item, since the item is named by that
                        // IP.
                        if (string.IsNullOrEmpty(device.lanIp))
                        {
                            UpdateScanResponse(reqUuid, $"IGNORED Meraki Device '{device.name}' (No associated IP address)");
                            continue;
                        }

                        UpdateScanResponse(reqUuid, $"Found Meraki Device '{device.lanIp}' ({device.name})");

                        // vendor and make are fixed strings, and bUseMeraki is true on every item
                        // this method creates.
                        OmegaCMDBXNetworkScanFoundItem item = new OmegaCMDBXNetworkScanFoundItem()
                        {
                            name = device.lanIp,
                            type = "ip",
                            displayName = device.name,
                            bUseMeraki = true,

                            vendor = "CISCO",
                            make = "Meraki",
                            model = device.model,
                        };
                        items.Add(item);
                        string serial = device.serial;
                        string networkId = device.networkId;

                        try
                        {
                            var clients = MerakiApi.MrkNetwork.GetClients(networkId, false, TimeSpan.FromMinutes(15));
                            // The serial match ignores case; a client's sysname is its mDNS name
                            // when present, and its description otherwise.
                            List<FoundNeighbor> neighbors = clients.Where(m => string.Compare(m.recentDeviceSerial, serial, ignoreCase: true) == 0).Select(m => new FoundNeighbor()
                            {
                                ip_address = m.ip,
                                mac_address = m.mac,
                                sysname = !string.IsNullOrEmpty(m.mdnsName) ? m.mdnsName : m.description,
                            }).ToList();

                            if (neighbors?.Count > 0)
                            {
                                // Two devices that report the same LAN IP share one key, and the
                                // later assignment wins.
                                mrkIP2Neighbors[device.lanIp] = neighbors;

                                UpdateScanResponse(reqUuid, $"{device.lanIp} - {neighbors.Count:n0} client{(neighbors.Count > 1 ? "s" : "")}");
                            }
                            else
                            {
                                UpdateScanResponse(reqUuid, $"{device.lanIp} - No clients");
                            }
                        }
                        catch(Exception ex)
                        {
                            // A failed client lookup is reported per device; the device item has
                            // already been added and stays in the result.
                            UpdateScanResponse(reqUuid, $"{device.lanIp} - Error in discovering clients ({ex.ExceptionSimpleToString()})");
                        }
                    }
                }

                return items;
            }
        }

        /// <summary>
        /// Sweeps IP ranges for hosts that answer, using FastScanPingHelper, or a thread-pool sweep
        /// written here when g_UseOldPingImpl is set. Either way, the found addresses land in
        /// result.foundIPAddressList, keyed by address string with a display name as the value, and
        /// are turned into ip items at the end.
        /// </summary>
        public static List<OmegaCMDBXNetworkScanFoundItem> DoScanPingHelper(OmegaCMDBXIPScanParams param, Guid reqUuid)
        {
            using (new BenchmarkTest(System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                List<OmegaCMDBXNetworkScanFoundItem> items = new List<OmegaCMDBXNetworkScanFoundItem>();

                // A timeout below 1 becomes 1 and a negative retry becomes 0; these values are
                // what the old-path workers read from result.
                PingNetworkScanResults result = new PingNetworkScanResults()
                {
                    timeout = param.timeout > 0 ? param.timeout : 1,
                    retry = param.retry > 0 ? param.retry : 0,
                };

                // Thread limits: an unset limit becomes 1024 under the old implementation and 30
                // under the new one. A given limit is capped at 100 for the old and at 1024 for
                // the new, so 500 becomes 100 or stays 500.
                if (param.threadLimit <= 0)
                {
                    param.threadLimit = CommonGlobalVariables.g_UseOldPingImpl ? 1024 : 30;
                }
                else if (CommonGlobalVariables.g_UseOldPingImpl)
                {
                    if (param.threadLimit > 100)
                    {
                        param.threadLimit = 100;
                    }
                }
                else
                {
                    if (param.threadLimit > 1024)
                    {
                        param.threadLimit = 1024;
                    }
                }

                if (!CommonGlobalVariables.g_UseOldPingImpl)
                {
                    // The fast path receives the request's own timeout and retry values and every
                    // range, and fills the shared foundIPAddressList directly.
                    FastScanPingHelper.FastScanIP(new FastScanPingHelper()
                    {
                        reqUuid = reqUuid,
                        timeout = param.timeout,
                        retry = param.retry,
                        threadLimit = param.threadLimit,
                        ipranges = param.ipranges.ToList(),

                        foundIPAddressList = result.foundIPAddressList,
                    });
                }
                else
                {
                    foreach (ScanNetworkSegment scanSegment in param.ipranges)
                    {
                        // The mask and start address must have the same byte length, so pairing an
                        // IPv4 mask with an IPv6 address throws Bad parameters here, while the
                        // SNMP scan only skips such a segment.
                        byte[] mask = System.Net.IPAddress.Parse(scanSegment.network_mask).GetAddressBytes();
                        byte[] start_ip_address = System.Net.IPAddress.Parse(scanSegment.start_ip_address).GetAddressBytes();
                        if (mask.Length != start_ip_address.Length)
                        {
                            throw new Exception("Bad parameters");
                        }

                        byte[] end_ip_address;
                        if (string.IsNullOrEmpty(scanSegment.end_ip_address))
                        {
                            end_ip_address = null;
                        }
                        else
                        {
                            end_ip_address = System.Net.IPAddress.Parse(scanSegment.end_ip_address).GetAddressBytes();
                            if (mask.Length != end_ip_address.Length)
                            {
                                throw new Exception("Bad parameters");
                            }
                        }

                        // Works on a copy, so start_ip_address stays fixed as the subnet reference
                        // for IsSameSegment.
                        byte[] ip_address = start_ip_address.ToArray();
                        // The loop ends at the first address past end_ip_address or the first one
                        // outside the start's subnet, whichever comes first.
                        while (end_ip_address == null || CompareIPAddress(ip_address, end_ip_address) <= 0)
                        {
                            if (!IsSameSegment(ip_address, start_ip_address, mask))
                            {
                                break;
                            }

                            // Make sure that thead number does not exceed limits
                            for (;;)
                            {
                                if (GlobalVariables.IsTaskCancelled(reqUuid))
                                {
                                    return items;
                                }

                                // A slot is claimed by raising runningCount under lock on result.
                                // At the limit, the sweep sleeps 500 ms and retries, and it
                                // returns the still-empty items list on cancel or on a stop
                                // signal.
                                lock (result)
                                {
                                    if (result.runningCount < param.threadLimit)
                                    {
                                        ++result.runningCount;
                                        break;
                                    }
                                }

                                if (GlobalVariables.g_eventStop == null)
                                {
                                    Thread.Sleep(500);
                                }
                                else if (GlobalVariables.g_eventStop.WaitOne(500))
                                {
                                    return items;
                                }
                            }

                            // Queues one work item per address with a new IPAddress for the
                            // current bytes; the runningCount slot claimed above belongs to that
                            // item.
                            ThreadPool.QueueUserWorkItem(new WaitCallback(PingNetworkScanResults.PingHost), new PingWorkItem() { reqUuid = reqUuid, ip = new System.Net.IPAddress(ip_address), result = result });

                            ScanNetworkHelper.NextIPAddress(ref ip_address);
                        }
                    }

                    // After the last address is queued, waits until runningCount drops to zero,
                    // checking for cancel and stop every 500 ms.
                    for (;;)
                    {
                        lock (result)
                        {
                            if (result.runningCount <= 0)
                            {
                                break;
                            }
                        }
                        if (GlobalVariables.IsTaskCancelled(reqUuid))
                        {
                            return items;
                        }

                        if (GlobalVariables.g_eventStop == null)
                        {
                            Thread.Sleep(500);
                        }
                        else if (GlobalVariables.g_eventStop.WaitOne(500))
                        {
                            return items;
                        }
                    }
                }

                // Turns every found address into an ip item whose displayName is the value stored
                // for that address.
                foreach (string addressKey in result.foundIPAddressList.Keys)
                {
                    OmegaCMDBXNetworkScanFoundItem item = new OmegaCMDBXNetworkScanFoundItem()
                    {
                        name = addressKey,
                        type = "ip",
                        displayName = result.foundIPAddressList[addressKey],
                    };
                    items.Add(item);
                }

                return items;
            }
        }

        /// <summary>
        /// Opens a failover cluster by name and enumerates its nodes, groups, networks, network
        /// interfaces and resources by index until ERROR_NO_MORE_ITEMS. Nodes become windows items;
        /// the others become windows_cluster items whose subtype names the object kind, all tagged
        /// with the cluster name. Handle failures throw; any other enumeration error is reported
        /// and ends the loop with the items gathered so far.
        /// </summary>
        public static List<OmegaCMDBXNetworkScanFoundItem> DoScanClusterHelper(string cluster, Guid reqUuid)
        {
            using (new BenchmarkTest(System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                List<OmegaCMDBXNetworkScanFoundItem> items = new List<OmegaCMDBXNetworkScanFoundItem>();
                using (SafeHCluster Cluster = SafeNativeMethods.OpenCluster(cluster))
                {
                    if (Cluster.IsInvalid)
                    {
                        throw new Exception(string.Format("Failed to call API 'OpenCluster' ({0})", cluster));
                    }

                    // The flags are combined so that one enumeration returns all five object
                    // kinds; pdwType then tells which kind each entry is.
                    using(SafeHClusEnum hEnum = SafeNativeMethods.ClusterOpenEnum(Cluster, ClusterEnum.Node | ClusterEnum.Resource | ClusterEnum.Group | ClusterEnum.Network | ClusterEnum.NetInterface))
                    {
                        if (hEnum.IsInvalid)
                        {
                            throw new Exception(string.Format("Failed to call API 'ClusterOpenEnum' ({0})", cluster));
                        }

                        uint dwIndex = 0;

                        for(;;)
                        {
                            if (GlobalVariables.IsTaskCancelled(reqUuid))
                            {
                                return items;
                            }

                            uint pdwType;
                            // The buffer and its length are recreated on each pass because cchName
                            // is passed by reference and the call may change it.
                            StringBuilder objectName = new StringBuilder(1024);
                            uint cchName = 1024;
                            // ClusterEnum returns a Win32 status; NO_ERROR means objectName holds
                            // the next entry and pdwType its kind.
                            uint result = SafeNativeMethods.ClusterEnum(hEnum, dwIndex, out pdwType, objectName, ref cchName);
                            if (result == (uint)Win32ErrorCode.ERROR_NO_MORE_ITEMS)
                            {
                                break;
                            }
                            if (result != (uint)Win32ErrorCode.NO_ERROR)
                            {
                                ScanNetworkHelper.UpdateScanResponse(reqUuid, "API 'ClusterEnum' return error: {0}", result);
                                break;
                            }
                            OmegaCMDBXNetworkScanFoundItem item;
                            switch (pdwType)
                            {
                                case (uint)ClusterEnum.Node:
                                    item = new OmegaCMDBXNetworkScanFoundItem()
                                    {
                                        name = objectName.ToString(),
                                        make = "Microsoft",
                                        cluster = cluster,
                                        type = "windows",
                                    };
                                    break;
                                case (uint)ClusterEnum.Group:
                                    item = new OmegaCMDBXNetworkScanFoundItem()
                                    {
                                        name = objectName.ToString(),
                                        make = "Microsoft",
                                        cluster = cluster,
                                        type = "windows_cluster",
                                        subtype = "cluster group",
                                    };
                                    break;
                                case (uint)ClusterEnum.Network:
                                    item = new OmegaCMDBXNetworkScanFoundItem()
                                    {
                                        name = objectName.ToString(),
                                        make = "Microsoft",
                                        cluster = cluster,
                                        type = "windows_cluster",
                                        subtype = "cluster network",
                                    };
                                    break;
                                case (uint)ClusterEnum.NetInterface:
                                    item = new OmegaCMDBXNetworkScanFoundItem()
                                    {
                                        name = objectName.ToString(),
                                        make = "Microsoft",
                                        cluster = cluster,
                                        type = "windows_cluster",
                                        subtype = "cluster interface",
                                    };
                                    break;
                                case (uint)ClusterEnum.Resource:
                                    item = new OmegaCMDBXNetworkScanFoundItem()
                                    {
                                        name = objectName.ToString(),
                                        make = "Microsoft",
                                        cluster = cluster,
                                        type = "windows_cluster",
                                        subtype = "cluster resource",
                                    };
                                    break;
                                default:
                                    item = null;
                                    break;
                            }
                            // Unrecognised kinds give a null item and are skipped, while dwIndex
                            // still advances. Node items have no subtype, so their progress
                            // message reads "Found : NAME".
                            if (item != null)
                            {
                                ScanNetworkHelper.UpdateScanResponse(reqUuid, $"Found {item.subtype}: {item.name}");
                                items.Add(item);
                            }
                            ++dwIndex;
                        }
                    }
                }
                return items;
            }
        }

        /// <summary>
        /// Sweeps IP ranges with SNMP through SnmpNetworkScanResults.PingHost workers. It then
        /// enriches each responding address with vendor, model and make from the product tables,
        /// and can derive links between devices from the neighbor and port data the workers
        /// gathered. scanResults is returned too, carrying the raw per-address maps and
        /// dictConnctions.
        /// </summary>
        public static List<OmegaCMDBXNetworkScanFoundItem> DoScanSnmpHelper(OmegaCMDBXSnmpScanParams param, Guid reqUuid, out SnmpNetworkScanResults scanResults)
        {
            using (new BenchmarkTest(System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                // timeout defaults to 3 when unset and a negative retry becomes 0; the neighbor,
                // down-port and console settings are passed through for the workers.
                scanResults = new SnmpNetworkScanResults()
                {
                    runningCount = 0,
                    timeout = param.timeout > 0 ? param.timeout : 3,
                    retry = param.retry > 0 ? param.retry : 0,
                    poll_neighbors = param.poll_neighbors,
                    set_downport_flag = param.set_downport_flag,
                    console_logon = param.console_logon,
                    console_password = param.console_password,
                };

                // An unset thread limit becomes 30; unlike the ping scan, no upper cap is applied.
                if (param.threadLimit <= 0)
                {
                    param.threadLimit = 30;
                }
                List<OmegaCMDBXNetworkScanFoundItem> items = new List<OmegaCMDBXNetworkScanFoundItem>();

                foreach (ScanNetworkSegment scanSegment in param.segments)
                {
                    ScanNetworkHelper.UpdateScanResponse(reqUuid, $"Start Scanning Network Segment: {scanSegment.start_ip_address} - {scanSegment.end_ip_address} (Mask: {scanSegment.network_mask})");

                    byte[] mask = System.Net.IPAddress.Parse(scanSegment.network_mask).GetAddressBytes();
                    byte[] start_ip_address = System.Net.IPAddress.Parse(scanSegment.start_ip_address).GetAddressBytes();
                    // A mask whose length differs from the start or end address is reported, and
                    // only that segment is skipped.
                    if (mask.Length != start_ip_address.Length)
                    {
                        ScanNetworkHelper.UpdateScanResponse(reqUuid, "Bad parameters: {0} (Start IP Address) {1} (Mask)", scanSegment.start_ip_address, scanSegment.network_mask);
                        continue;
                    }

                    byte[] end_ip_address;
                    if (string.IsNullOrEmpty(scanSegment.end_ip_address))
                    {
                        end_ip_address = null;
                    }
                    else
                    {
                        end_ip_address = System.Net.IPAddress.Parse(scanSegment.end_ip_address).GetAddressBytes();
                        if (mask.Length != end_ip_address.Length)
                        {
                            ScanNetworkHelper.UpdateScanResponse(reqUuid, "Bad parameters: {0} (End IP Address) {1} (Mask)", scanSegment.end_ip_address, scanSegment.network_mask);
                            continue;
                        }
                    }

                    byte[] ip_address = start_ip_address.ToArray();
                    // Each pass of this loop sleeps 100 ms, so addresses are handed out at about
                    // ten per second at most; a 256-address range takes at least 25.6 seconds to
                    // enumerate.
                    while (true)
                    {
                        if (GlobalVariables.IsTaskCancelled(reqUuid))
                        {
                            return items;
                        }

                        if (GlobalVariables.g_eventStop == null)
                        {
                            Thread.Sleep(100);
                        }
                        else if (GlobalVariables.g_eventStop.WaitOne(100))
                        {
                            return items;
                        }

                        // Back-pressure: while 256 or more addresses wait in IPsToScan, the loop
                        // sleeps another 500 ms and retries the same address without advancing.
                        lock (scanResults)
                        {
                            if (scanResults.IPsToScan.Count >= 256)
                            {
                                Thread.Sleep(500);
                                continue;
                            }
                        }

                        // The bounds are tested after the waits, so no address outside the range
                        // or the subnet is ever started or queued.
                        if ((end_ip_address != null && CompareIPAddress(ip_address, end_ip_address) > 0) || !IsSameSegment(ip_address, start_ip_address, mask))
                        {
                            break;
                        }

                        lock (scanResults)
                        {
                            // Addresses already in IPsScanned are skipped. Below the thread limit,
                            // a worker starts at once and is counted in runningCount; at the
                            // limit, the address is queued in IPsToScan for the drain loop.
                            if (!scanResults.IPsScanned.ContainsKey(new System.Net.IPAddress(ip_address).ToString()))
                            {
                                if (scanResults.runningCount < param.threadLimit)
                                {
                                    ++scanResults.runningCount;

                                    // The work item carries the request's credentials and port and
                                    // the shared scanResults that the worker reports into.
                                    ThreadPool.QueueUserWorkItem(new WaitCallback(SnmpNetworkScanResults.PingHost), new PingWorkItem() { reqUuid = reqUuid, ip = new System.Net.IPAddress(ip_address), credentials = param.credentials, port = param.port, result = scanResults });
                                }
                                else
                                {
                                    scanResults.IPsToScan.Add(new System.Net.IPAddress(ip_address));
                                }
                            }
                        }

                        ScanNetworkHelper.NextIPAddress(ref ip_address);
                    }
                }

                // Drain loop: ends when no worker is running and nothing is queued. Each pass
                // starts at most one queued address, discarding entries already scanned. It then
                // sleeps 100 ms after a start or 500 ms otherwise, and returns early on cancel or
                // stop.
                for (;;)
                {
                    bool bThreadUp = false;
                    lock (scanResults)
                    {
                        if (scanResults.runningCount <= 0 && scanResults.IPsToScan.Count <= 0)
                        {
                            break;
                        }

                        while (scanResults.IPsToScan.Count > 0 && scanResults.runningCount < param.threadLimit)
                        {
                            // The queue is first in, first out, taken from index 0.
                            System.Net.IPAddress ip = scanResults.IPsToScan[0];
                            scanResults.IPsToScan.RemoveAt(0);
                            if (scanResults.IPsScanned.ContainsKey(ip.ToString()))
                            {
                                continue;
                            }

                            ++scanResults.runningCount;

                            ThreadPool.QueueUserWorkItem(new WaitCallback(SnmpNetworkScanResults.PingHost), new PingWorkItem() { reqUuid = reqUuid, ip = ip, credentials = param.credentials, port = param.port, result = scanResults });
                            bThreadUp = true;
                            break;
                        }
                    }

                    if (GlobalVariables.IsTaskCancelled(reqUuid))
                    {
                        return items;
                    }

                    if (GlobalVariables.g_eventStop == null)
                    {
                        Thread.Sleep(bThreadUp ? 100 : 500);
                    }
                    else if (GlobalVariables.g_eventStop.WaitOne(bThreadUp ? 100 : 500))
                    {
                        return items;
                    }
                }

                // The product tables are loaded once per process, while g_oid2Product is empty.
                // Keys containing * go to g_oid2Vendor as vendor patterns, and all other keys go
                // to g_oid2Product as exact sysObjectID entries.
                lock (GlobalVariables.g_oid2Product)
                {
                    if (GlobalVariables.g_oid2Product.Count <= 0)
                    {
                        Dictionary<string, string> dItem = GlobalVariables.LoadProducts();
                        if (dItem != null)
                        {
                            foreach (var kvp in dItem)
                            {
                                if (kvp.Key.IndexOf('*') >= 0)
                                {
                                    GlobalVariables.g_oid2Vendor[kvp.Key] = kvp.Value;
                                }
                                else
                                {
                                    GlobalVariables.g_oid2Product[kvp.Key] = kvp.Value;
                                }
                            }
                        }
                    }
                }

                // Each responding address becomes an ip item; sysobjectid and displayName are read
                // from the per-address maps the workers filled.
                foreach (string addressKey in scanResults.foundIPAddressList)
                {
                    OmegaCMDBXNetworkScanFoundItem item = new OmegaCMDBXNetworkScanFoundItem()
                    {
                        name = addressKey,
                        type = "ip",
                        sysobjectid = scanResults.IP2SysObjectId[addressKey],
                        displayName = scanResults.IP2SysName[addressKey],
                    };

                    // Credentials are attached only when a worker recorded which set worked; a
                    // missing entry is ignored.
                    try
                    {
                        item.SnmpCredential = scanResults.IP2Credentials[addressKey];
                    }
                    catch
                    {
                    }

                    lock (GlobalVariables.g_oid2Product)
                    {
                        try
                        {
                            // The product value is vendor, model and make separated by colons.
                            // "VendorA : ModelX : switch" gives vendor VendorA, model ModelX and
                            // make switch after trimming; one or two parts fill fewer fields, and
                            // four or more fill none. An unknown sysobjectid is absorbed by the
                            // catch.
                            var arrValue = Array.ConvertAll(GlobalVariables.g_oid2Product[item.sysobjectid].Split(':'), p => { return p.Trim(); });
                            switch (arrValue.Length)
                            {
                                case 1:
                                    item.vendor = arrValue[0];
                                    break;
                                case 2:
                                    item.vendor = arrValue[0];
                                    item.model = arrValue[1];
                                    break;
                                case 3:
                                    item.vendor = arrValue[0];
                                    item.model = arrValue[1];
                                    item.make = arrValue[2];
                                    break;
                            }
                        }
                        catch
                        {
                        }
                    }

                    try
                    {
                        // A device type recorded by a worker replaces any make taken from the
                        // product table.
                        item.make = scanResults.IP2DeviceType[addressKey];
                    }
                    catch
                    {
                    }

                    if (string.IsNullOrEmpty(item.vendor))
                    {
                        lock (GlobalVariables.g_oid2Vendor)
                        {
                            foreach (string sysoidkey in GlobalVariables.g_oid2Vendor.Keys)
                            {
                                if (sysoidkey == item.sysobjectid)
                                {
                                    item.vendor = GlobalVariables.g_oid2Vendor[sysoidkey];
                                    break;
                                }
                                else if (sysoidkey.EndsWith(".*"))
                                {
                                    string prefix = sysoidkey.Substring(0, sysoidkey.Length - 1);
                                    // A prefix miss moves on to the next key without trying the
                                    // wildcard branch.
                                    if (!item.sysobjectid.StartsWith(prefix))
                                    {
                                        continue;
                                    }

                                    item.vendor = GlobalVariables.g_oid2Vendor[sysoidkey];
                                    break;
                                }
                                else
                                {
                                    var regex = Utilities.IsLikeRegEx(sysoidkey, false, true, false);
                                    if (regex.IsMatch(item.sysobjectid))
                                    {
                                        item.vendor = GlobalVariables.g_oid2Vendor[sysoidkey];
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    items.Add(item);
                }

                // Lookups for resolving neighbors: MAC address to owning device IP and port, built
                // from every device's port list, and upper-cased system name to IP. A MAC or name
                // seen on several devices keeps the last one.
                Dictionary<string, string> macAddress2IP = new Dictionary<string, string>();
                Dictionary<string, OmegaCMDBXEntityPropIpDevicePort> macAddress2Port = new Dictionary<string, OmegaCMDBXEntityPropIpDevicePort>();
                Dictionary<string, string> system_name2IP = new Dictionary<string, string>();
                foreach(var kvp in scanResults.IP2SysName)
                {
                    // Keys are upper-cased so the sysname fallback below matches regardless of
                    // case.
                    system_name2IP[kvp.Value.ToUpper()] = kvp.Key;
                }

                foreach (var pair in scanResults.IP2Ports)
                {
                    pair.Value.ForEach(m => {
                        if (!string.IsNullOrEmpty(m.mac_address))
                        {
                            macAddress2IP[m.mac_address] = pair.Key;
                            macAddress2Port[m.mac_address] = m;
                        }
                    });
                }


                // Link building: for each device, each neighbor is resolved to a remote IP and,
                // when possible, to port names on both ends, then merged into the link list.
                if (param.include_links)
                {
                    List<OmegaCMDBXEntityPropLink> links = new List<OmegaCMDBXEntityPropLink>();
                    foreach (var pair in scanResults.IP2Neighbors)
                    {
                        string local_ip = pair.Key; // Source Device IP
                        string local_system_name = string.Empty;
                        string local_port = string.Empty;
                        try
                        {
                            // A device with no recorded system name keeps an empty local name.
                            local_system_name = scanResults.IP2SysName[local_ip];
                        }
                        catch { }

                        foreach(FoundNeighbor neighbor in pair.Value)
                        {
                            local_port = string.Empty;
                            // For use_cdp neighbors that carry a local interface index, the local
                            // port name comes from the device's own port with the matching
                            // ifindex.
                            if (neighbor.use_cdp && !string.IsNullOrEmpty(neighbor.local_ifindex))
                            {
                                // We need to get "local_ifindex" from current port 
                                try
                                {
                                    var ipDevicePort = scanResults.IP2Ports[local_ip].Where(m => (m.ifindex == neighbor.local_ifindex)).FirstOrDefault();
                                    if (ipDevicePort != null)
                                    {
                                        local_port = ipDevicePort.GetPortName();
                                    }
                                }
                                catch
                                {
                                }
                            }

                            string remote_ip = string.Empty;
                            string remote_system_name = neighbor.sysname;
                            string remote_port = string.Empty;
                            // Remote IP: taken directly from use_cdp neighbors; otherwise looked
                            // up by the neighbor's MAC, which also yields the remote port; failing
                            // both, looked up by the upper-cased sysname among the scanned
                            // devices.
                            if (neighbor.use_cdp)
                            {
                                remote_ip = neighbor.ip_address;
                            }
                            else if (!string.IsNullOrEmpty(neighbor.mac_address))
                            {
                                try
                                {
                                    remote_ip = macAddress2IP[neighbor.mac_address];
                                    remote_port = macAddress2Port[neighbor.mac_address].GetPortName();
                                }
                                catch
                                {
                                }
                            }

                            if (string.IsNullOrEmpty(remote_ip) && !string.IsNullOrEmpty(neighbor.sysname))
                            {
                                try
                                {
                                    remote_ip = system_name2IP[neighbor.sysname.ToUpper()];
                                }
                                catch
                                {
                                }
                            }

                            // Neighbors that resolve to no IP produce no link.
                            if (!string.IsNullOrEmpty(remote_ip))
                            {
                                // We need to get remote port name
                                if (string.IsNullOrEmpty(remote_port) && !string.IsNullOrEmpty(neighbor.port_name))
                                {
                                    // When no port came from the MAC table, the remote port is the
                                    // remote device's port whose ifname equals the neighbor's
                                    // port_name.
                                    try
                                    {
                                        var ipDevicePort = scanResults.IP2Ports[remote_ip].Where(m => (m.ifname == neighbor.port_name)).FirstOrDefault();
                                        if (ipDevicePort != null)
                                        {
                                            remote_port = ipDevicePort.GetPortName();
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }

                                // A link already recorded from the other end, with device_1 as
                                // this remote and device_2 as this device, is completed instead of
                                // duplicated. Its side 1 takes the remote's name and port, side 2
                                // takes this device's, and device_neighbor_2 marks that the second
                                // device also reported it.
                                OmegaCMDBXEntityPropLink link = links.Where(m => (m.device_1 == remote_ip && m.device_2 == local_ip)).FirstOrDefault();

                                if (link != null)
                                {
                                    if (!string.IsNullOrEmpty(remote_system_name))
                                    {
                                        link.system_name_1 = remote_system_name;
                                    }
                                    if (!string.IsNullOrEmpty(remote_port))
                                    {
                                        link.port_1 = remote_port;
                                    }
                                    if (!string.IsNullOrEmpty(local_system_name))
                                    {
                                        link.system_name_2 = local_system_name;
                                    }
                                    if (!string.IsNullOrEmpty(local_port))
                                    {
                                        link.port_2 = local_port;
                                    }

                                    link.device_neighbor_2 = true;
                                }
                                else
                                {
                                    // Otherwise a new link is created with this device as side 1
                                    // and device_neighbor_1 set.
                                    link = new OmegaCMDBXEntityPropLink()
                                    {
                                        device_1 = local_ip,
                                        system_name_1 = local_system_name,
                                        port_1 = local_port,
                                        device_neighbor_1 = true,
                                        device_2 = remote_ip,
                                        system_name_2 = remote_system_name,
                                        port_2 = remote_port,
                                    };
                                    links.Add(link);
                                }
                            }
                        }
                    }

                    foreach (var link in links)
                    {
                        string key = "LINK_" + (string.IsNullOrEmpty(link.system_name_1) ? link.device_1 : link.system_name_1) + "_" + (string.IsNullOrEmpty(link.system_name_2) ? link.device_2 : link.system_name_2);

                        // dictConnctions on the returned scanResults keeps each link by key; a
                        // later link with the same key replaces the earlier one there.
                        scanResults.dictConnctions[key] = link;

                        // Each link is also returned as a link item whose displayName joins the
                        // two IPs with - and whose internalName joins them with /.
                        var item = new OmegaCMDBXNetworkScanFoundItem()
                        {
                            name = key,
                            type = "link",
                            displayName = link.device_1 + "-" + link.device_2,
                            internalName = link.device_1 + "/" + link.device_2,
                        };

                        items.Add(item);
                    }
                }


                return items;
            }
        }

        /// <summary>
        /// Connects a local runspace to the server in param.VCenter, runs an inventory script and
        /// maps its objects to items. VMs become windows or unix items, hosts become esx items, and
        /// resource pools, datacenters and clusters become vmware items with their own subtype;
        /// each kind is gated by its include flag. The connection is closed in finally, and only if
        /// it was made.
        /// </summary>
        public static List<OmegaCMDBXNetworkScanFoundItem> DoScanVimHelper(OmegaCMDBXVimScanParams param, Guid reqUuid)
        {
            using (new BenchmarkTest(System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                List<OmegaCMDBXNetworkScanFoundItem> items = new List<OmegaCMDBXNetworkScanFoundItem>();
                using (Runspace runspace = RunspaceFactory.CreateRunspace())
                {
                    bool isVmConnected = false;
                    try
                    {
                        runspace.Open();
                        // Progress messages surround the connect call, so the request's messages
                        // show whether the connection step was reached and whether it completed.
                        UpdateScanResponse(reqUuid, "Connecting vCenter or ESX: {0}", param.VCenter);
                        runspace.ConnectVIServer(param.VCenter, param.vm_logon, param.vm_password, param.VMPort, param.bNoHttps);
                        UpdateScanResponse(reqUuid, "Connected");
                        isVmConnected = true;

                        string script;
                        // A vim_scan.ps file next to the assembly replaces the built-in script.
                        // Its objects must carry Name and Type, plus OS, GuestHost and IPAddress
                        // for VMs, for the mapping below to use them.
                        string ps1File = Path.Combine(Utilities.GetCurrentAssemblyDirectory(), "vim_scan.ps");
                        if (File.Exists(ps1File))
                        {
                            script = File.ReadAllText(ps1File);
                            UpdateScanResponse(reqUuid, "Use custom script: vim_scan.ps");
                        }
                        else
                        {
                            // Built-in script: emits one object per VM, host, resource pool,
                            // datacenter and cluster, with Type set to VM, HOST, RESOURCEPOOL,
                            // DATACENTER or CLUSTER; the guest fields fall back to empty strings
                            // if reading them throws.
                            script = @"$result = @()																													
foreach ($vm in get-vm) {																													
	$view = get-view $vm.id																													
	$DBObject = new-object PSObject																											
	$DBObject | add-member NoteProperty -Name Name -Value $vm.name																			
	$DBObject | add-member NoteProperty -Name Id -Value $vm.id																				
	$DBObject | add-member NoteProperty -Name Type -Value ""VM""

	try {
		$guestfullname = $view.config.guestfullname
    }
	catch {
		$guestfullname = """"
	}
	$DBObject | add-member NoteProperty -Name OS -Value $guestfullname			

	try {
		$hostname = $view.guest.hostname
    }
	catch {
		$hostname = """"
	}
	$DBObject | add-member NoteProperty -Name GuestHost -Value $hostname

	try {
		$IpAddress = $view.guest.IpAddress
    }
	catch {
		$IpAddress = """"
	}		
	$DBObject | add-member NoteProperty -Name IPAddress -Value $IpAddress		
	$result += $DBObject																														
	}																															
foreach ($vh in get-vmhost) {																												
	$view = get-view $vh.id																													
	$DBObject = new-object PSObject																											
	$DBObject | add-member NoteProperty -Name Name -Value $vh.name																			
	$DBObject | add-member NoteProperty -Name Id -Value $vh.id																				
	$DBObject | add-member NoteProperty -Name Type -Value ""HOST""																			
	$DBObject | add-member NoteProperty -Name OS -Value $view.config.product.fullname       
	$DBObject | add-member NoteProperty -Name GuestHost -Value """"																			
	$DBObject | add-member NoteProperty -Name IPAddress -Value """"																			
	$result += $DBObject																														
	}																															
foreach ($rs in get-resourcepool) {																											
	$DBObject = new-object PSObject																											
	$DBObject | add-member NoteProperty -Name Name -Value $rs.name																			
	$DBObject | add-member NoteProperty -Name Id -Value $rs.id																				
	$DBObject | add-member NoteProperty -Name Type -Value ""RESOURCEPOOL""	   																	
	$DBObject | add-member NoteProperty -Name OS -Value """"																				
	$DBObject | add-member NoteProperty -Name GuestHost -Value """"																			
	$DBObject | add-member NoteProperty -Name IPAddress -Value """"																			
	$result += $DBObject																														
	}																															
foreach ($rs in get-datacenter) {																											
	$DBObject = new-object PSObject																											
	$DBObject | add-member NoteProperty -Name Name -Value $rs.name																			
	$DBObject | add-member NoteProperty -Name Id -Value $rs.id																				
	$DBObject | add-member NoteProperty -Name Type -Value ""DATACENTER""   																	
	$DBObject | add-member NoteProperty -Name OS -Value """"																				
	$DBObject | add-member NoteProperty -Name GuestHost -Value """"																			
	$DBObject | add-member NoteProperty -Name IPAddress -Value """"																			
	$result += $DBObject																														
	}																															
foreach ($rs in get-cluster) {																												
	$DBObject = new-object PSObject																											
	$DBObject | add-member NoteProperty -Name Name -Value $rs.name																			
	$DBObject | add-member NoteProperty -Name Id -Value $rs.id																				
	$DBObject | add-member NoteProperty -Name Type -Value ""CLUSTER""	   																		
	$DBObject | add-member NoteProperty -Name OS -Value """"																				
	$DBObject | add-member NoteProperty -Name GuestHost -Value """"																			
	$DBObject | add-member NoteProperty -Name IPAddress -Value """"																			
	$result += $DBObject																														
	}																															
$result																																		
";
                        }

                        UpdateScanResponse(reqUuid, "Vim scanning started");
                        // A failed script aborts the scan with MyUserException carrying the
                        // script's message; the finally block still disconnects.
                        if (!PSExtensions.RunScript(runspace, script, out var results, out var message))
                        {
                            throw new MyUserException("Failed to scan VMware objects. {0}", message);
                        }
                        foreach (var result in results)
                        {
                            if (result == null)
                            {
                                continue;
                            }
                            // Any failure while mapping one result, such as a property missing
                            // from a custom script's output, skips that result without a message.
                            try
                            {
                                var members = result.Members;
                                string name = members["Name"].Value?.ToString();
                                if (string.IsNullOrEmpty(name))
                                {
                                    continue;
                                }
                                string type = members["Type"].Value?.ToString();
                                if (string.IsNullOrEmpty(type))
                                {
                                    continue;
                                }

                                // Inside the switch, continue moves to the next result. Non-VM
                                // kinds add their own item and continue, unknown types are
                                // skipped, and only VM breaks out to the guest-based mapping
                                // below.
                                switch(type)
                                {
                                    case "VM":
                                        if (!param.includeVirtualMachine)
                                        {
                                            continue;
                                        }
                                        break;

                                    case "HOST":
                                        if (!param.includeESX)
                                        {
                                            continue;
                                        }
                                        OmegaCMDBXNetworkScanFoundItem item_esx = new OmegaCMDBXNetworkScanFoundItem()
                                        {
                                            name = name,
                                            os = members["OS"].Value?.ToString(),
                                            type = "vmware",
                                            subtype = "esx",
                                            HostingEnv = ValroVan.HostingEnvironment.VMWARE
                                        };
                                        items.Add(item_esx);
                                        UpdateScanResponse(reqUuid, "Found: {0}", item_esx.name);
                                        continue;

                                    case "RESOURCEPOOL":
                                        if (!param.includeResourcePool)
                                        {
                                            continue;
                                        }
                                        OmegaCMDBXNetworkScanFoundItem item_rspl = new OmegaCMDBXNetworkScanFoundItem()
                                        {
                                            name = name,
                                            type = "vmware",
                                            subtype = "vm_rspl",
                                            HostingEnv = ValroVan.HostingEnvironment.VMWARE
                                        };
                                        items.Add(item_rspl);
                                        UpdateScanResponse(reqUuid, "Found: {0}", item_rspl.name);
                                        continue;

                                    case "DATACENTER":
                                        if (!param.includeDatacenter)
                                        {
                                            continue;
                                        }
                                        OmegaCMDBXNetworkScanFoundItem item_dc = new OmegaCMDBXNetworkScanFoundItem()
                                        {
                                            name = name,
                                            type = "vmware",
                                            subtype = "vm_datacenter",
                                            HostingEnv = ValroVan.HostingEnvironment.VMWARE
                                        };
                                        items.Add(item_dc);
                                        UpdateScanResponse(reqUuid, "Found: {0}", item_dc.name);
                                        continue;

                                    case "CLUSTER":
                                        if (!param.includeCluster)
                                        {
                                            continue;
                                        }
                                        OmegaCMDBXNetworkScanFoundItem item_cpl = new OmegaCMDBXNetworkScanFoundItem()
                                        {
                                            name = name,
                                            type = "vmware",
                                            subtype = "vm_cluster",
                                            HostingEnv = ValroVan.HostingEnvironment.VMWARE
                                        };
                                        items.Add(item_cpl);
                                        UpdateScanResponse(reqUuid, "Found: {0}", item_cpl.name);
                                        continue;

                                    default:
                                        continue;
                                }

                                string os = members["OS"].Value?.ToString();
                                string guest_host = members["GuestHost"].Value?.ToString();


                                // Prefer the short host name when it resolves to the same addresses as the fully qualified one
                                if (!string.IsNullOrEmpty(guest_host))
                                {
                                    // The guest names "none" and "localhost" are treated as having
                                    // no guest host name.
                                    if (string.Compare(guest_host, "none", true) == 0 || string.Compare(guest_host, "localhost", true) == 0)
                                    {
                                        guest_host = string.Empty;
                                    }
                                    else if (guest_host.IndexOf('.') > 0)
                                    {
                                        // For web01.corp.local, the short name WEB01 is used if
                                        // resolving it and resolving the full name give at least
                                        // one common address; otherwise the full name stays.
                                        string shortName = guest_host.Substring(0, guest_host.IndexOf('.')).ToUpper();

                                        var addrList1 = Utilities.GetHostIPAddress(shortName);
                                        var addrList2 = Utilities.GetHostIPAddress(guest_host);
                                        if (addrList1 != null && addrList2 != null && addrList1.Any(m => addrList2.Contains(m)))
                                        {
                                            guest_host = shortName;
                                        }
                                    }
                                }

                                string alt_ip = members["IPAddress"].Value?.ToString();

                                // With a guest host name, the item is named by it and the VM name
                                // moves to internalName; without one, the VM name is used and
                                // internalName is empty.
                                OmegaCMDBXNetworkScanFoundItem item = new OmegaCMDBXNetworkScanFoundItem()
                                {
                                    name = string.IsNullOrEmpty(guest_host) ? name : guest_host,
                                    os = members["OS"].Value?.ToString(),
                                    internalName = string.IsNullOrEmpty(guest_host) ? string.Empty : name,
                                    alternative_ipaddress = alt_ip,
                                    HostingEnv = ValroVan.HostingEnvironment.VMWARE,
                                };

                                // Type is windows when the OS text contains "windows" in any case;
                                // anything else, including an empty OS, is unix.
                                if (!string.IsNullOrEmpty(os) && os.ToLower().IndexOf("windows") >= 0)
                                {
                                    item.type = "windows";
                                }
                                else
                                {
                                    item.type = "unix";
                                }

                                items.Add(item);
                                UpdateScanResponse(reqUuid, "Found: {0}", item.name);
                            }
                            catch
                            {
                            }
                        }
                    }
                    finally
                    {
                        if (isVmConnected)
                        {
                            runspace.DisconnectVIServer();
                        }
                    }
                }
                return items;
            }
        }

        /// <summary>
        /// Builds a single-quoted PowerShell literal. Every ASCII apostrophe and each typographic
        /// single quote from U+2018 to U+201B is doubled, since PowerShell treats all of them as
        /// quote characters. it's becomes 'it''s', and null becomes ''.
        /// </summary>
        private static string QuotePSLiteral(string value)
        {
            StringBuilder sb = new StringBuilder("'");
            foreach (char c in value ?? string.Empty)
            {
                sb.Append(c);
                if (c == '\'' || c == '\u2018' || c == '\u2019' || c == '\u201A' || c == '\u201B')
                {
                    sb.Append(c);
                }
            }
            sb.Append('\'');
            return sb.ToString();
        }

        /// <summary>
        /// Runs the Azure queries for the subscription currently selected in the runspace and
        /// appends the items to rsp: VMs when includeVirtualMachine is set, and SQL managed
        /// instances when includeSQLMI is set. Region and resource-group lists filter the results
        /// case-insensitively after each query, and a single value is also pushed into the cmdlet's
        /// parameters. A failed script throws MyUserException.
        /// </summary>
        private static void ScanAzureResource(Runspace runspace, OmegaCMDBXAzureScanParams param, string subscriptionId, string subscriptionName, List<string> regions, List<string> resource_groups, List<OmegaCMDBXNetworkScanFoundItem> rsp)
        {
            if (param.includeVirtualMachine)
            {
                string script;
                // liveOnly keeps only VMs whose PowerState is "VM Running".
                if (param.liveOnly)
                {
                    script = @"$vms = get-azvm -status | Where-Object -FilterScript {$_.PowerState -EQ 'VM Running'}";
                }
                else
                {
                    script = @"$vms = get-azvm -status";
                }

                // A single resource group takes precedence for the query parameter, and a single
                // region is used only when there is not exactly one group. One group rg1 with one
                // region eastus passes -ResourceGroupName 'rg1' and leaves the region to the
                // filter below.
                if (resource_groups?.Count == 1)
                {
                    script += $" -ResourceGroupName {QuotePSLiteral(resource_groups.First())}";
                }
                else if (regions?.Count == 1)
                {
                    script += $" -location {QuotePSLiteral(regions.First())}";
                }
                // The script reports OS as the image Offer plus its Sku, and IPAddress as the
                // private IP of the network interface named by the last segment of the VM's
                // interface id.
                script += @"
$result = @()
foreach($vm in $vms) {
	$os = $vm.StorageProfile.ImageReference.Offer + "" $($vm.StorageProfile.ImageReference.Sku)""

	$networkProfile = $vm.NetworkProfile.NetworkInterfaces.id.Split(""/"")|Select -Last 1
	$IPConfig = (Get-AzNetworkInterface -Name $networkProfile).IpConfigurations.PrivateIpAddress

	$DBObject = new-object PSObject																											
	$DBObject | add-member NoteProperty -Name Name -Value $vm.name		
	$DBObject | add-member NoteProperty -Name Id -Value $vm.vmid																				
	$DBObject | add-member NoteProperty -Name Type -Value 'VM'				
	$DBObject | add-member NoteProperty -Name Region -Value $vm.location																				
	$DBObject | add-member NoteProperty -Name ResourceGroupName -Value $vm.ResourceGroupName																				
	$DBObject | add-member NoteProperty -Name GuestHost -Value $vm.name			
	$DBObject | add-member NoteProperty -Name OS -Value $os			
	$DBObject | add-member NoteProperty -Name IPAddress -Value $IPConfig	

	$result += $DBObject
}

$result
";

                if (!PSExtensions.RunScript(runspace, script, out var results, out var message))
                {
                    throw new MyUserException("Failed to scan Azure objects. {0}", message);
                }
                // Results without a Name or a Type are skipped.
                foreach (var result in results)
                {
                    var members = result.Members;
                    string name = members["Name"].Value?.ToString();
                    if (string.IsNullOrEmpty(name))
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(members["Type"].Value?.ToString()))
                    {
                        continue;
                    }
                    string region = members["Region"].Value?.ToString();
                    // An empty or null list means no filtering; otherwise the value must equal one
                    // entry, ignoring case.
                    if (regions?.Count > 0 && !regions.Any(m => string.Compare(m, region, ignoreCase:true) == 0))
                    {
                        continue;
                    }

                    string resourceGroupName = members["ResourceGroupName"].Value?.ToString();
                    if (resource_groups?.Count > 0 && !resource_groups.Any(m => string.Compare(m, resourceGroupName, ignoreCase: true) == 0))
                    {
                        continue;
                    }

                    string os = members["OS"].Value?.ToString();
                    string guest_host = members["GuestHost"].Value?.ToString();
                    string alt_ip = members["IPAddress"].Value?.ToString();

                    OmegaCMDBXNetworkScanFoundItem item = new OmegaCMDBXNetworkScanFoundItem()
                    {
                        name = string.IsNullOrEmpty(guest_host) ? name : guest_host,
                        os = members["OS"].Value?.ToString(),
                        internalName = string.IsNullOrEmpty(guest_host) ? string.Empty : name,
                        alternative_ipaddress = alt_ip,
                        HostingEnv = ValroVan.HostingEnvironment.AZURE,
                        region = region,
                        resourceGroupName = resourceGroupName,
                        subscription = subscriptionId,
                        subscription_name = subscriptionName,
                    };

                    // Type is windows for an empty OS or one containing "windows", unix when it
                    // contains "linux", and windows for anything else.
                    if (string.IsNullOrEmpty(os) || os.ToLower().IndexOf("windows") >= 0)
                    {
                        item.type = "windows";
                    }
                    else if (os.ToLower().IndexOf("linux") >= 0)
                    {
                        item.type = "unix";
                    }
                    else
                    {
                        item.type = "windows";
                    }

                    rsp.Add(item);
                }
            }

            // SQLMI
            if (param.includeSQLMI)
            {
                // Only a single resource group is passed to Get-AzSqlInstance; the region is
                // always filtered after the query.
                string script = "$vms = Get-AzSqlInstance";

                if (resource_groups?.Count == 1)
                {
                    script += $" -ResourceGroupName {QuotePSLiteral(resource_groups.First())}";
                }

                script += @"
$result = @()
foreach($vm in $vms) {
	$DBObject = new-object PSObject																											
	$DBObject | add-member NoteProperty -Name Name -Value $vm.ManagedInstanceName		
	$DBObject | add-member NoteProperty -Name Id -Value $vm.id																				
	$DBObject | add-member NoteProperty -Name Type -Value 'SQLMI'				
	$DBObject | add-member NoteProperty -Name Region -Value $vm.location																				
	$DBObject | add-member NoteProperty -Name ResourceGroupName -Value $vm.ResourceGroupName																				
	$DBObject | add-member NoteProperty -Name IPAddress -Value $vm.FullyQualifiedDomainName	
	$DBObject | add-member NoteProperty -Name PublicDataEndpointEnabled -Value $vm.PublicDataEndpointEnabled																				

	$result += $DBObject
}

$result
";

                if (!PSExtensions.RunScript(runspace, script, out var results, out var message))
                {
                    throw new MyUserException("Failed to scan Azure objects. {0}", message);
                }
                foreach (var result in results)
                {
                    var members = result.Members;
                    string name = members["Name"].Value?.ToString();
                    if (string.IsNullOrEmpty(name))
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(members["Type"].Value?.ToString()))
                    {
                        continue;
                    }
                    string region = members["Region"].Value?.ToString();
                    if (regions?.Count > 0 && !regions.Any(m => string.Compare(m, region, ignoreCase: true) == 0))
                    {
                        continue;
                    }

                    string resourceGroupName = members["ResourceGroupName"].Value?.ToString();
                    if (resource_groups?.Count > 0 && !resource_groups.Any(m => string.Compare(m, resourceGroupName, ignoreCase: true) == 0))
                    {
                        continue;
                    }

                    // For managed instances, IPAddress holds the fully qualified domain name
                    // emitted by the script.
                    string alt_ip = members["IPAddress"].Value?.ToString();

                    // The value is cast directly, so the script must emit a boolean for
                    // PublicDataEndpointEnabled, or the cast throws.
                    bool bPublicDataEndpointEnabled = (bool)members["PublicDataEndpointEnabled"].Value;

                    OmegaCMDBXNetworkScanFoundItem item = new OmegaCMDBXNetworkScanFoundItem()
                    {
                        name = name,
                        type = "sqlmi",
                        internalName = name,
                        alternative_ipaddress = alt_ip,
                        HostingEnv = ValroVan.HostingEnvironment.AZURE,
                        region = region,
                        resourceGroupName = resourceGroupName,
                        public_end_point_enabled = bPublicDataEndpointEnabled,
                        subscription = subscriptionId,
                        subscription_name = subscriptionName,
                    };

                    rsp.Add(item);
                }
            }

        }

        /// <summary>
        /// Signs in to Azure with an application id, a tenant and a certificate thumbprint, scans
        /// the chosen subscriptions with ScanAzureResource, and signs out in finally if the sign-in
        /// succeeded.
        /// </summary>
        public static List<OmegaCMDBXNetworkScanFoundItem> DoScanAzureHelper(OmegaCMDBXAzureScanParams param, Guid reqUuid)
        {
            using (new BenchmarkTest(System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                List<OmegaCMDBXNetworkScanFoundItem> items = new List<OmegaCMDBXNetworkScanFoundItem>();
                using (Runspace runspace = RunspaceFactory.CreateRunspace())
                {
                    bool isAzureIdConnected = false;
                    List<string> regions = null;
                    List<string> resource_groups = null;

                    // region and resource_group are comma lists: "eastus, westus" becomes eastus
                    // and westus after trimming, while empty or * leaves the list null, meaning no
                    // filter.
                    if (!string.IsNullOrEmpty(param.region) && param.region != "*")
                    {
                        regions = Array.ConvertAll(param.region.Split(','), p => p.Trim()).ToList();
                    }

                    if (!string.IsNullOrEmpty(param.resource_group) && param.resource_group != "*")
                    {
                        resource_groups = Array.ConvertAll(param.resource_group.Split(','), p => p.Trim()).ToList();
                    }

                    try
                    {
                        runspace.Open();
                        runspace.UseTLS12();

                        UpdateScanResponse(reqUuid, "Azure logon with Enterprise Application: {0}", param.applicationId);
                        runspace.ConnectAzAccount(param.applicationId, param.tenantId, param.thumbprint, param.AzureCloudInstance.Int2Enum(AzureCloudInstanceType.PUBLIC));
                        isAzureIdConnected = true;
                        UpdateScanResponse(reqUuid, "Connected");

                        // Scan all subscription
                        Dictionary<string, string> subscriptionDic = null;
                        // Subscription choice: empty or * lists all usable subscriptions, and a
                        // listing failure is reported and leaves subscriptionDic null; a named
                        // subscription gives a one-entry map with an empty name.
                        if (string.IsNullOrEmpty(param.subscription) || param.subscription == "*")
                        {
                            try
                            {
                                UpdateScanResponse(reqUuid, "Query usable subscriptions");
                                // The map passed by reference is filled keyed by subscription id;
                                // those keys are what the loop below selects and scans.
                                runspace.GetAzureSubscriptionIds(ref subscriptionDic);
                                UpdateScanResponse(reqUuid, "Found {0} subscription(s)", subscriptionDic.Count);
                            }
                            catch(Exception ex)
                            {
                                UpdateScanResponse(reqUuid, "*** Failed to get Azure Subscriptions. Exception: {0}", ex.ExceptionSimpleToString());
                            }
                        }
                        else
                        {
                            subscriptionDic = new Dictionary<string, string>();
                            subscriptionDic[param.subscription] = string.Empty;
                        }

                        if (param.liveOnly)
                        {
                            UpdateScanResponse(reqUuid, "*** Populate Live Systems Only", param.applicationId);
                        }

                        // Save current subscriptionid and name
                        string subscription = null;
                        string subscriptionNameFrom = null;

                        bool isCurrentSubscription;

                        // Several subscriptions are selected and scanned one by one. With exactly
                        // one, the current context is used without switching when it already is
                        // that subscription, and a failure reading the current context falls back
                        // to switching. With none, or a null map, the current context is scanned
                        // as it is.
                        if (subscriptionDic?.Count > 1)
                        {
                            isCurrentSubscription = false;
                        }
                        else if (subscriptionDic?.Count == 1)
                        {
                            try
                            {
                                // The current subscription's id is returned and its name is filled
                                // by reference.
                                subscription = runspace.GetCurrentAzureSubscription(ref subscriptionNameFrom);
                                isCurrentSubscription = string.Compare(subscription, subscriptionDic.Keys.First(), ignoreCase:true) == 0;
                            }
                            catch(Exception ex)
                            {
                                UpdateScanResponse(reqUuid, "*** Failed to get current Azure Subscription. Exception: {0}", ex.ExceptionSimpleToString());
                                isCurrentSubscription = false;
                            }
                        }
                        else
                        {
                            try
                            {
                                subscription = runspace.GetCurrentAzureSubscription(ref subscriptionNameFrom);
                            }
                            catch(Exception ex)
                            {
                                UpdateScanResponse(reqUuid, "*** Failed to get current Azure Subscription. Exception: {0}", ex.ExceptionSimpleToString());
                            }
                            isCurrentSubscription = true;
                        }

                        if (isCurrentSubscription)
                        {
                            UpdateScanResponse(reqUuid, "Current Azure subscription: {0} ({1})", subscriptionNameFrom, subscription);
                            ScanAzureResource(runspace, param, subscription, subscriptionNameFrom, regions, resource_groups, items);
                            UpdateScanResponse(reqUuid, "Found {0:n0} items", items.Count);
                        }
                        else
                        {
                            // Each subscription is selected before it is scanned; a selection or
                            // scan failure is reported and the loop moves on, so the items from
                            // other subscriptions are kept. In the current-subscription branch
                            // above, a scan failure propagates instead.
                            foreach(string subscriptionKey in subscriptionDic.Keys)
                            {
                                // Switch current subscription
                                string subscriptionName;
                                try
                                {
                                    runspace.SelectAzureSubscription(subscriptionKey, out subscriptionName);
                                    UpdateScanResponse(reqUuid, "Select Azure subscription: {0} ({1})", subscriptionName, subscriptionKey);
                                }
                                catch(Exception ex)
                                {
                                    UpdateScanResponse(reqUuid, "*** Failed to select Azure Subscription: {0}. Exception: {1}", subscriptionKey, ex.ExceptionSimpleToString());
                                    continue;
                                }

                                // Scan the current subscription
                                try
                                {
                                    ScanAzureResource(runspace, param, subscriptionKey, subscriptionName, regions, resource_groups, items);
                                    UpdateScanResponse(reqUuid, "Found {0:n0} items", items.Count);
                                }
                                catch(Exception ex)
                                {
                                    UpdateScanResponse(reqUuid, "*** Failed to scan Azure resource of subscription: {0} ({1}). Exception: {2}", subscriptionName, subscriptionKey, ex.ExceptionSimpleToString());
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (isAzureIdConnected)
                        {
                            runspace.DisconnectAzAccount();
                        }
                    }
                }
                return items;
            }
        }

        /// <summary>
        /// With an application id, signs in and returns every location that has a non-empty
        /// Location, together with its DisplayName. Without an application id, including when param
        /// is null, it returns GlobalVariables.LoadAZLocation().
        /// </summary>
        public static List<AZLocation> GetAZLocation(OmegaCMDBXAzureScanParams param)
        {
            if (!string.IsNullOrEmpty(param?.applicationId))
            {
                List<AZLocation> azureLocations = new List<AZLocation>();
                using (Runspace runspace = RunspaceFactory.CreateRunspace())
                {
                    bool isAzureIdConnected = false;
                    try
                    {
                        runspace.Open();
                        runspace.UseTLS12();
                        runspace.ConnectAzAccount(param.applicationId, param.tenantId, param.thumbprint, param.AzureCloudInstance.Int2Enum(AzureCloudInstanceType.PUBLIC));
                        isAzureIdConnected = true;
                        string script = "get-azlocation | select-object Location, DisplayName";
                        if (!PSExtensions.RunScript(runspace, script, out var results, out var message))
                        {
                            throw new MyUserException("Failed to scan Azure objects. {0}", message);
                        }
                        foreach (var result in results)
                        {
                            var members = result.Members;
                            string location = members["Location"].Value?.ToString();
                            if (!string.IsNullOrEmpty(location))
                            {
                                azureLocations.Add(new AZLocation()
                                    {
                                        Location = location,
                                        DisplayName = members["DisplayName"].Value?.ToString(),
                                    });
                            }
                        }
                    }
                    finally
                    {
                        if (isAzureIdConnected)
                        {
                            runspace.DisconnectAzAccount();
                        }
                    }
                }
                return azureLocations;
            }
            else
            {
                return GlobalVariables.LoadAZLocation();
            }
        }

        /// <summary>
        /// Uses the same sign-in pattern as GetAZLocation and returns the non-empty resource group
        /// names; without an application id it throws MyUserException instead of falling back.
        /// </summary>
        public static List<string> GetAZResourceGroupName(OmegaCMDBXAzureScanParams param)
        {
            if (!string.IsNullOrEmpty(param?.applicationId))
            {
                List<string> azureGroupNames = new List<string>();
                using (Runspace runspace = RunspaceFactory.CreateRunspace())
                {
                    bool isAzureIdConnected = false;
                    try
                    {
                        runspace.Open();
                        runspace.UseTLS12();
                        runspace.ConnectAzAccount(param.applicationId, param.tenantId, param.thumbprint, param.AzureCloudInstance.Int2Enum(AzureCloudInstanceType.PUBLIC));
                        isAzureIdConnected = true;
                        string script = "Get-AzResourceGroup | select-object ResourceGroupName";
                        if (!PSExtensions.RunScript(runspace, script, out var results, out var message))
                        {
                            throw new MyUserException("Failed to scan Azure objects. {0}", message);
                        }
                        foreach (var result in results)
                        {
                            string location = result.Members["ResourceGroupName"].Value?.ToString();
                            if (!string.IsNullOrEmpty(location))
                            {
                                azureGroupNames.Add(location);
                            }
                        }
                    }
                    finally
                    {
                        if (isAzureIdConnected)
                        {
                            runspace.DisconnectAzAccount();
                        }
                    }
                }
                return azureGroupNames;
            }
            throw new MyUserException("Invalid Azure Paramaters");
        }
    }
}
