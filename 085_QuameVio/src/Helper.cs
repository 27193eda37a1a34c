/*
 * Serves the SNMP MIB data used by the rest of the program. Bundled files come either from disk
 * next to the assembly or from embedded resources, and archives are unpacked. A catalog of MIB
 * files per group is built from an XML list plus the contents of the UPLOAD_MIBS folder. LoadMib
 * takes a "group::file" name and extracts the group's archive to a temporary folder. It then
 * drives a MyMibbrowser whose three event handlers fill that browser's mibnodes or trapnodes lists
 * and load imported modules into the same instance. VPN vendor parameters are read from XML, and
 * OIDs are compared after normalising their written forms.
 */
using System;
using DrareVel;
using log4net;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;
using Newtonsoft.Json;
using nsoftware.IPWorksZip;
using nsoftware.IPWorksSNMP;
using System.Linq;

namespace QuameVio
{
    public class Helper
    {
        /// <summary>
        /// Only Parser_OnImportSymbols writes to this logger, when an imported module cannot be
        /// located.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A file of this name in the assembly directory takes precedence over the embedded
        /// resource "QuameVio.Resource.&lt;name&gt;". If neither exists, GetManifestResourceStream
        /// returns null.
        /// </summary>
        private static Stream GetResourceStream(string name)
        {
            string path_name = Utilities.GetCurrentAssemblyDirectory() + @"\" + name;
            if (File.Exists(path_name))
            {
                // FileShare.ReadWrite lets the file be read even while another process holds it
                // open for writing.
                return new FileStream(path_name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }

            return System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("QuameVio.Resource." + name);
        }

        /// <summary>
        /// The archive is read through GetResourceStream, but every entry is unpacked into the
        /// entry assembly's directory, which need not be the directory GetResourceStream searched.
        /// </summary>
        private static void ExtractMibHelper(string zipName)
        {
            using (Stream fs = GetResourceStream(zipName))
            {
                using (Zip zip = new Zip())
                {
                    zip.RuntimeLicense = "IPWORKSZIP_RUNTIME_LICENSE";
                    zip.SetArchiveInputStream(fs);
                    zip.ExtractToPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                    zip.ExtractAll();
                }
            }
        }

        public static void ExtractMibs()
        {
            ExtractMibHelper("COMMON_MIBS.zip");
            ExtractMibHelper("MIBS.zip");
        }

        /// <summary>
        /// The whole JSON text is read into memory first. TypeNameHandling.Auto lets "$type"
        /// entries in the JSON choose the concrete type of members declared with a base or
        /// interface type.
        /// </summary>
        public static ProductMib GetVendorMibs()
        {
            using (Stream fs = GetResourceStream("SNMP_PRODUCTS.json"))
            {
                StreamReader sr = new StreamReader(fs);
                string sJson = sr.ReadToEnd();

                ProductMib pm = JsonConvert.DeserializeObject<ProductMib>(sJson, 
                    new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto});

                return pm;
            }
        }

        /// <summary>
        /// The XML is expected as GROUP elements carrying a "zip" attribute, each holding MIB
        /// elements with a "name" attribute. The key is the zip value exactly as written, and a
        /// later GROUP with the same value replaces the earlier list. A missing attribute makes
        /// Attribute return null, so reading .Value throws.
        /// </summary>
        public static Dictionary<string, List<string>> GetInternalProductMibs()
        {
            Dictionary<string, List<string>> pmibs = new Dictionary<string, List<string>>();
            using (Stream fs = GetResourceStream("MIBS.xml"))
            {
                XElement xelem = XElement.Load(fs);

                foreach (XElement el in xelem.Elements("GROUP"))
                {
                    string name = el.Attribute("zip").Value;
                    List<string> list = new List<string>();
                    foreach (XElement m in el.Elements("MIB"))
                    {
                        list.Add(m.Attribute("name").Value);
                    }
                    pmibs[name] = list;
                }
            }

            return pmibs;
        }

        public static Dictionary<string, List<string>> GetProductMibs()
        {
            Dictionary<string, List<string>> rsp = GetInternalProductMibs();

            // If the folder is missing or any file throws, the empty catch stops the merge. The
            // catalog is returned with whatever was added before the failure.
            try
            {
                //add user uploaded mib
                string[] files = Directory.GetFiles(Utilities.GetCurrentAssemblyDirectory() + @"\UPLOAD_MIBS");
                foreach (string each in files)
                {
                    UpdateProductMib(ref rsp, each);
                }
            }
            catch
            {
            }

            return rsp;
        }

        public static void UpdateProductMib(ref Dictionary<string, List<string>> rsp, string mib)
        {
            string path_name;
            if (!Path.IsPathRooted(mib))
            {
                path_name = Utilities.GetCurrentAssemblyDirectory() + @"\UPLOAD_MIBS\" + mib;
            }
            else
            {
                path_name = mib;
            }
            if (!File.Exists(path_name))
            {
                throw new MyUserException("File does not exist: {0}", path_name);
            }

            // Lower-casing lets ".ZIP" or ".Mib" match as well.
            string ext = Path.GetExtension(path_name).ToLower();
            if (ext == ".zip")
            {
                List<string> mibs;
                string key = Path.GetFileNameWithoutExtension(path_name).ToUpper();
                if (!rsp.ContainsKey(key))
                {
                    mibs = new List<string>();
                    rsp[key] = mibs;
                }
                else
                {
                    mibs = rsp[key];
                }

                using (Zip ipzip = new Zip())
                {
                    ipzip.RuntimeLicense = "IPWORKSZIP_RUNTIME_LICENSE";
                    ipzip.ArchiveFile = path_name;
                    ipzip.Scan();

                    foreach (ZIPFile fInfo in ipzip.Files)
                    {
                        mibs.Add(Path.GetFileName(fInfo.DecompressedName));
                    }
                }
            }
            else if ((ext == ".my")||(ext == ".mib"))
            {
                List<string> mibs;
                string key = "ADHOC";
                if (!rsp.ContainsKey(key))
                {
                    mibs = new List<string>();
                    rsp[key] = mibs;
                }
                else
                {
                    mibs = rsp[key];
                }

                mibs.Add(Path.GetFileName(path_name));
            }
        }

        /// <summary>
        /// The name must split on ':' into exactly three parts with an empty middle.
        /// "ACME::ACME-MIB.my" gives ["ACME", "", "ACME-MIB.my"], while "ACME:x:f" or a file part
        /// containing ':' is rejected. The result is the trap list when bTrap is set, otherwise the
        /// node list, returned as object.
        /// </summary>
        public static object LoadMib(string mibName, string tableOid = null, bool bTrap = false)
        {
            string[] names = mibName.Split(new char[] { ':' });
            if ((names.Length != 3)||(names[1] != string.Empty))
            {
                throw new MyUserException("Invalid Name Format: {0}", mibName);
            }

            string tempDir = string.Empty;
            string mibPath = string.Empty;
            try
            {

                string fileName;

                // The group "ADHOC", in any case, reads the file directly from UPLOAD_MIBS; any
                // other group names an archive to unpack.
                if (names[0].ToUpper() != "ADHOC")
                { //is zip file

                    //unzip
                    tempDir = Path.GetTempPath().TrimEnd(new char[] { '\\' }) + @"\" + Guid.NewGuid().ToString();
                    // The folder name is a fresh GUID under the temp path, so concurrent loads
                    // each get their own folder, and the finally block deletes it.
                    if (!Directory.Exists(tempDir))
                    {
                        Directory.CreateDirectory(tempDir);
                    }

                    // An uploaded archive with the group's name takes precedence over the bundled
                    // one in MIBS.
                    string zipPath = Utilities.GetCurrentAssemblyDirectory() + @"\UPLOAD_MIBS\" + names[0] + ".zip";

                    if (!File.Exists(zipPath))
                    {
                        zipPath = Utilities.GetCurrentAssemblyDirectory() + @"\MIBS\" + names[0] + ".zip";
                    }

                    if (!File.Exists(zipPath))
                    {
                        throw new MyUserException("Could not find MIB ZIP file: {0}.zip", names[0]);
                    }

                    using (Zip ipzip = new Zip())
                    {
                        ipzip.RuntimeLicense = "IPWORKSZIP_RUNTIME_LICENSE";
                        ipzip.ArchiveFile = zipPath;
                        ipzip.ExtractToPath = tempDir;
                        ipzip.ExtractAll();
                    }

                    mibPath = tempDir;

                    //here, get mib path
                    fileName = mibPath + @"\" + names[2];
                }
                else
                {
                    mibPath = Utilities.GetCurrentAssemblyDirectory() + @"\UPLOAD_MIBS";

                    //here, get mib path
                    fileName = mibPath + @"\" + names[2];
                }

                // The file is checked before any browser is created, so the error reports just the
                // short file name.
                if (!File.Exists(fileName))
                {
                    throw new MyUserException("Could not find MIB file: {0}", names[2]);
                }


                //Now load the mib
                using (MyMibbrowser ipMibbrowser = new MyMibbrowser())
                {                    
                    // The handlers read LoadPath, FileName, tableOid and bTrap back from the
                    // sender, so these must be set before LoadMib. The handlers must also be
                    // attached by then, because loading raises the import events that resolve
                    // dependencies.
                    ipMibbrowser.LoadPath = mibPath;
                    ipMibbrowser.FileName = names[2];
                    ipMibbrowser.tableOid = tableOid;
                    ipMibbrowser.bTrap = bTrap;

                    ipMibbrowser.RuntimeLicense = "IPWORKSSNMP_RUNTIME_LICENSE";
                    ipMibbrowser.OnImportSymbols += Parser_OnImportSymbols;
                    ipMibbrowser.OnMibNode += Parser_OnMibNode;
                    ipMibbrowser.OnTrapNode += Parser_OnTrapNode;

                    ipMibbrowser.LoadMib(fileName);
                    ipMibbrowser.ExactMatch = false;
                    // With ExactMatch off, selecting the root "iso" and listing its successors
                    // makes the component report nodes through OnMibNode. Parser_OnMibNode filters
                    // those reports into mibnodes.
                    ipMibbrowser.SelectNode("iso");

                    ipMibbrowser.ListSuccessors();

                    if (bTrap)
                    {
                        // In trap mode Parser_OnMibNode keeps nodes from every loaded module. That
                        // lets the enterprise label and variable labels below resolve even when
                        // they are imported.
                        ipMibbrowser.ListTraps();

                        foreach (TrapNodeInfo trap in ipMibbrowser.trapnodes)
                        {
                            //1 - find trap_enterprise
                            MibNodeInfo found = ipMibbrowser.mibnodes.Where(m => m.NodeLabel == trap.TrapEnterprise).FirstOrDefault();
                            if (found != null)
                            {
                                trap.TrapEnterpriseOid = found.NodeOid;
                            }

                            //2 - find trap variables
                            if (!string.IsNullOrEmpty(trap.TrapVariablesString))
                            {
                                trap.TrapVariables = new List<MibNodeInfo>();

                                //remove potential leading {} bracket
                                if (trap.TrapVariablesString.StartsWith("{") && trap.TrapVariablesString.EndsWith("}"))
                                {
                                    // "{ ifIndex, ifAdminStatus }" becomes "ifIndex,
                                    // ifAdminStatus", and the split and trim then give two labels.
                                    // Each label takes the first node with that label, and labels
                                    // with no match are dropped.
                                    trap.TrapVariablesString = trap.TrapVariablesString.Substring(1, trap.TrapVariablesString.Length - 2).Trim();
                                }

                                foreach (string s in trap.TrapVariablesString.Split(new char[] { ',' }).Select(p => p.Trim()).ToList())
                                {
                                    found = ipMibbrowser.mibnodes.Where(m => m.NodeLabel == s).FirstOrDefault();
                                    if (found != null)
                                    {
                                        trap.TrapVariables.Add(found);
                                    }
                                }
                            }
                        }
                    }

                    if (bTrap)
                    {
                        return ipMibbrowser.trapnodes;
                    }
                    else
                    {
                        return ipMibbrowser.mibnodes;
                    }
                }
            }
            finally
            {
                // Cleanup runs on return and on exception alike. A failed delete is swallowed so
                // it cannot replace the result or the original exception.
                if (!string.IsNullOrEmpty(tempDir))
                {
                    try
                    {
                        Directory.Delete(tempDir, true);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Only traps defined in the requested file are kept, compared by bare file name without
        /// regard to case. The description is flattened in one pass: "a\r\n  b" loses the CR, turns
        /// the LF into a space giving three spaces, and the pair replacement leaves "a  b".
        /// </summary>
        private static void Parser_OnTrapNode(object sender, MibbrowserTrapNodeEventArgs e)
        {
            MyMibbrowser p = (MyMibbrowser)sender;
            if (!string.IsNullOrEmpty(e.TrapFileName) && string.Compare(Path.GetFileName(e.TrapFileName), p.FileName, true) == 0)
            {
                //hit the trap I'm interested in
                p.trapnodes.Add(new TrapNodeInfo
                {
                    TrapName = e.TrapName,
                    TrapEnterprise = e.TrapEnterprise,
                    SpecificTrap = e.SpecificTrap,
                    TrapVariablesString = e.TrapVariables,
                    TrapDescription = e.TrapDescription.Replace("\r", "").Replace("\n", " ").Replace("  ", " "),
                });
            }
        }

        /// <summary>
        /// A tableOid of "1.3.6.1.2.1.2.2." is trimmed to "1.3.6.1.2.1.2.2". That keeps the node
        /// itself and "1.3.6.1.2.1.2.2.1.1", while the appended dot excludes "1.3.6.1.2.1.2.20".
        /// </summary>
        private static void Parser_OnMibNode(object sender, MibbrowserMibNodeEventArgs e)
        {
            MyMibbrowser p = (MyMibbrowser)sender;
            // In trap mode every node is kept, whichever file defined it. A null or empty tableOid
            // keeps all nodes, otherwise only that OID and the OIDs under it.
            if (p.bTrap || (!string.IsNullOrEmpty(e.NodeFileName) && string.Compare(Path.GetFileName(e.NodeFileName), p.FileName, true) == 0))
            {
                //hit the mib I'm interested in
                if (string.IsNullOrEmpty(p.tableOid) || (e.NodeOid == p.tableOid.TrimEnd('.')) || (e.NodeOid.StartsWith(p.tableOid.TrimEnd('.') + ".")))
                {
                    // The description is flattened the same way as in Parser_OnTrapNode.
                    p.mibnodes.Add(new MibNodeInfo
                    {
                        NodeLabel = e.NodeLabel,
                        NodeOid = e.NodeOid,
                        NodeType = e.NodeType,
                        NodeTypeString = e.NodeTypeString,
                        NodeSyntax = e.NodeSyntax,
                        NodeSyntaxString = e.NodeSyntaxString,
                        NodeAccess = e.NodeAccess,
                        NodeDescription = e.NodeDescription.Replace("\r", "").Replace("\n", " ").Replace("  ", " "),
                    });
                }
            }
        }

        /// <summary>
        /// An imported module is looked up as LoadPath\Module.my, then .mib, then the same two
        /// names under COMMON_MIBS. For a module starting with "RFC-", such as "RFC-1213",
        /// COMMON_MIBS\RFC1213-MIB.my is tried last. An unresolved module is logged and skipped,
        /// and the load carries on.
        /// </summary>
        private static void Parser_OnImportSymbols(object sender, MibbrowserImportSymbolsEventArgs e)
        {
            MyMibbrowser p = (MyMibbrowser)sender;

            string pname = p.LoadPath + @"\" + e.ModuleName;
            if (File.Exists(pname+".my"))
            {
                pname = pname + ".my";
            }
            else if(File.Exists(pname + ".mib"))
            {
                pname = pname + ".mib";
            }
            else
            {
                pname = Utilities.GetCurrentAssemblyDirectory() + @"\COMMON_MIBS\" + e.ModuleName;
                if (File.Exists(pname + ".my"))
                {
                    pname = pname + ".my";
                }
                else if (File.Exists(pname + ".mib"))
                {
                    pname = pname + ".mib";
                }
                else
                {
                    bool found = false;
                    if (e.ModuleName.ToUpper().StartsWith("RFC-"))
                    {
                        pname = Utilities.GetCurrentAssemblyDirectory() + @"\COMMON_MIBS\RFC" + e.ModuleName.Substring(4)  + "-MIB.my";
                        found = File.Exists(pname);
                    }

                    if (!found)
                    {
                        log.ErrorFormat("Could not find MIB module: {0}", e.ModuleName);
                        return;
                    }
                }
            }

            // The import goes into the same browser, so its own imports raise this handler again.
            p.LoadMib(pname);
        }

        /// <summary>
        /// Parameter names match without regard to case. "root" is kept as text and the other known
        /// names are parsed as int, while unknown names are ignored. A missing attribute or a
        /// non-integer value skips the whole vendor through the empty catch. A VENDOR without a
        /// name attribute throws outside that catch and ends the whole method. Keys are the
        /// upper-cased vendor name, so a later duplicate replaces the earlier one.
        /// </summary>
        public static Dictionary<string, VPNVendor> GetVPNVendors()
        {
            Dictionary<string, VPNVendor> rsp = new Dictionary<string, VPNVendor>();

            using (Stream fs = GetResourceStream("VPN.xml"))
            {
                XElement xelem = XElement.Load(fs);
                foreach (XElement xele in xelem.Elements("VENDOR"))
                {
                    VPNVendor one = new VPNVendor()
                    {
                        name = xele.Attribute("name").Value,
                    };

                    try
                    {
                        foreach (XElement xele2 in xele.Elements("PARAM"))
                        {
                            string n = xele2.Attribute("name").Value;
                            string v = xele2.Attribute("value").Value;
                            if (string.IsNullOrEmpty(n))
                            {
                                continue;
                            }

                            switch (n.ToLower())
                            {
                                case "root":
                                    one.root = v;
                                    break;
                                case "user":
                                    one.user = int.Parse(v);
                                    break;
                                case "remote_ip":
                                    one.reomote_ip = int.Parse(v);
                                    break;
                                case "in_bytes":
                                    one.in_bytes = int.Parse(v);
                                    break;
                                case "out_bytes":
                                    one.out_bytes = int.Parse(v);
                                    break;
                                case "in_out_bytes":
                                    one.in_out_bytes = int.Parse(v);
                                    break;
                            }
                        }

                        rsp[one.name.ToUpper()] = one;
                    }
                    catch
                    {

                    }
                }
            }

            return rsp;
        }

        /// <summary>
        /// Whitespace, leading dots and one trailing ".0" are removed before comparing.
        /// ".1.3.6.1.2.1.1.3.0" therefore equals "1.3.6.1.2.1.1.3". Only one suffix is stripped, so
        /// "x.0.0" compares as "x.0".
        /// </summary>
        public static bool EqualOids(string s1, string s2)
        {
            s1 = s1.Trim();
            s2 = s2.Trim();

            s1 = s1.TrimStart(new char[] { '.' });
            s2 = s2.TrimStart(new char[] { '.' });

            if (s1.EndsWith(".0"))
            {
                s1 = s1.Substring(0, s1.Length - 2);
            }

            if (s2.EndsWith(".0"))
            {
                s2 = s2.Substring(0, s2.Length - 2);
            }

            return s1 == s2;
        }
    }
}
