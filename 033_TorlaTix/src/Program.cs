/*
 * Synchronises stored entity records with a CSV inventory file whose path is in
 * GlobalVariables.g_csv. ImportCsv first checks that the header has NAME, TYPE and SUBTYPE
 * columns. Each data row then becomes a new entity, chosen by its TYPE value, but only when the
 * name is new to both the file and the database. After all rows are read, every stored entity
 * whose name was not collected from the file is deleted. The class also declares Win32 imports for
 * disk free space and a remote server's time of day.
 */
#pragma warning disable 1591

namespace TorlaTix
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Linq;

    #region User namespaces
    using log4net;
    using log4net.Config;

    using DrareVel;
    using GarroLia;
    using PelreVel;
    using QuaroVia;
    using QuaroVia.Models;
using System.IO;
using CsvHelper;
using log4net.Util;
using System.Net.Http;
    #endregion

    #endregion
    /// <summary>
    /// Summary description for Program.
    /// </summary>
    partial class Program
    {
        /// <summary>
        /// Reads the CSV row by row and adds a record for each unseen name of a known type. It then
        /// removes stored records absent from the file. It never updates a record that already
        /// exists, and it reports problems only through the log, never to the caller.
        /// </summary>
        private static void ImportCsv ()
        {
            // Every failure below, including the MyUserException thrown for a missing file or bad
            // header, ends in the catch at the bottom. There it is logged and the method returns
            // normally.
            try
            {
                // Checked before opening the reader, so a missing path gives a readable log
                // message rather than a raw file-not-found exception from StreamReader.
                if (!File.Exists (GlobalVariables.g_csv))
                {
                    // The file name is passed as a format argument, and the message is only seen
                    // through the error log written by the catch below.
                    throw new MyUserException ("File does not exist: {0}", GlobalVariables.g_csv);
                }

                // Every name accepted from the file, in file order. It serves two jobs: rejecting
                // later rows with the same name, and deciding at the end which stored records
                // survive. A name is added before its TYPE is checked, so rows later skipped still
                // protect a stored record of that name from deletion.
                List<string> machines = new List<string> ();
                using (StreamReader sr = new StreamReader(GlobalVariables.g_csv))
                using (CsvReader csv = new CsvReader(sr))
                {
                    // Read header to determine if required columns exist in file
                    csv.Read();
                    // CsvHelper needs a Read before ReadHeader, so the first record is consumed as
                    // the header. The loop below then starts at the first data row.
                    csv.ReadHeader();
                    // Header names are kept exactly as written in the file. Later lookups find a
                    // column case-insensitively, then pass this exact text to GetField.
                    string[] keys = csv.Context.HeaderRecord;
                    // All three columns must be present, in any letter case; a header of
                    // "Name,Type,SubType" passes. SUBTYPE must exist as a column, even though its
                    // value is optional per row.
                    if (keys.Any (m => string.Compare (m, "NAME", true) == 0) && keys.Any (m => string.Compare (m, "TYPE", true) == 0) && keys.Any (m => string.Compare (m, "SUBTYPE", true) == 0))
                    {
                    }
                    else
                    {
                        // Thrown before any row is read, so an invalid header changes nothing in
                        // the database. The removal step at the end is skipped too.
                        throw new MyUserException ("File content is invalid");
                    }

                    // Each pass handles one data row independently. A row is skipped by continue
                    // as soon as a check fails.
                    while (csv.Read ())
                    {
                        // Read CMD type for each row
                        string name     = null;
                        // All fields restart as null for every row. An optional column that the
                        // header lacks leaves its value null, and that null is copied onto the new
                        // entity.
                        string type     = null;
                        string subtype  = null;
                        string cluster  = null;
                        string os       = null;
                        string osver    = null;
                        string domain   = null;
                        string alias    = null;
                        string ip       = null;
                        string vendor   = null;
                        string make     = null;
                        string model    = null;
                        string desc     = null;

                        // Mandatory (attribute must exist)
                        try { name      = keys.Where(m => string.Compare(m, "NAME", true) == 0).FirstOrDefault (); if (name != null) { name = csv.GetField (name); } else { name = string.Empty; } }   catch { }
                        // Empty names are skipped. The duplicate check is case-insensitive: after
                        // "srv01", a later row "SRV01" is skipped and only the first spelling is
                        // kept. The check scans the whole list for each row.
                        if (string.IsNullOrEmpty (name) || string.IsNullOrEmpty (name) || machines.Any (m => string.Compare (m, name, true) == 0))
                        {
                            // An empty name is never added to machines, so it cannot shield
                            // anything at the removal step.
                            continue;
                        }
                        else
                        {
                            // Added here, before the TYPE check and the database lookup. That is
                            // why skipped and already-stored rows still count as listed in the
                            // file.
                            machines.Add (name);
                        }

                        // Mandatory (attribute must exist)
                        try { type      = keys.Where(m => string.Compare(m, "TYPE", true) == 0).FirstOrDefault(); if (type    != null) { type    = csv.GetField (type);    } } catch { }

                        // A row with a name but no TYPE value creates nothing. Because its name is
                        // already in machines, a stored record with that name is kept at the end.
                        if (string.IsNullOrEmpty (type))
                        {
                            continue;
                        }

                        // Optional
                        try { subtype   = keys.Where(m => string.Compare(m, "SUBTYPE", true) == 0).FirstOrDefault(); if (subtype != null) { subtype = csv.GetField (subtype); } } catch { }
                        // The remaining columns are optional. Each is looked up by header name
                        // ignoring case, and a missing column leaves the variable null.
                        try { cluster   = keys.Where(m => string.Compare(m, "CLUSTER", true) == 0).FirstOrDefault(); if (cluster != null) { cluster = csv.GetField (cluster); } } catch { }
                        try { os        = keys.Where(m => string.Compare(m, "OS", true) == 0).FirstOrDefault(); if (os != null) { os = csv.GetField (os); } } catch { }
                        try { osver     = keys.Where(m => string.Compare(m, "OSVER", true) == 0).FirstOrDefault(); if (osver != null) { osver = csv.GetField (osver); } } catch { }
                        try { domain    = keys.Where(m => string.Compare(m, "DOMAIN", true) == 0).FirstOrDefault(); if (domain != null) { domain = csv.GetField (domain); } } catch { }
                        try { alias     = keys.Where(m => string.Compare(m, "ALIAS", true) == 0).FirstOrDefault(); if (alias != null) { alias = csv.GetField (alias); } } catch { }
                        // The IP_ADDRESS column feeds the alternative_ipaddress property of the
                        // entity types that set it.
                        try { ip        = keys.Where(m => string.Compare(m, "IP_ADDRESS", true) == 0).FirstOrDefault(); if (ip != null) { ip = csv.GetField (ip); } } catch { }
                        try { vendor    = keys.Where(m => string.Compare(m, "VENDOR", true) == 0).FirstOrDefault(); if (vendor != null) { vendor = csv.GetField (vendor); } } catch { }
                        try { make      = keys.Where(m => string.Compare(m, "MAKE", true) == 0).FirstOrDefault(); if (make != null) { make = csv.GetField (make); } } catch { }
                        try { model     = keys.Where(m => string.Compare(m, "MODEL", true) == 0).FirstOrDefault(); if (model != null) { model = csv.GetField (model); } } catch { }
                        try { desc      = keys.Where(m => string.Compare(m, "DESCRIPTION", true) == 0).FirstOrDefault(); if (desc != null) { desc = csv.GetField (desc); } } catch { }

                        // A fresh context is opened and disposed for each row. With SaveChanges
                        // per case, each added row is committed on its own. If a later row throws,
                        // earlier rows stay saved and the final removal step does not run.
                        using (QuaroViaContext context = JalroRio.PelvatraAtlas_COPIA.GetDbContext ())
                        {
                            // Checks whether the name is already stored, across all entity kinds
                            // in the entitys set. Any match blocks the insert, whatever its type.
                            EntityTable m = context.entitys.Where (p => p.name == name).FirstOrDefault ();
                            if (m != null)
                            {
                                // Existing records are left untouched. Changed attributes in the
                                // CSV for a stored name have no effect.
                                log.InfoFormat ("IGNORED. {0} already exists", name);
                                continue;
                            }

                            // TYPE matches ignoring case, so "Windows" or "WINDOWS" both reach the
                            // "windows" case. Any value not listed goes to the default case.
                            switch (type.ToLower())
                            {
                                    // The windows, unix, ip, as400 and xenserver cases share one
                                    // pattern. Each sets a new uuid, the common fields, and the OS
                                    // and version fields.
                                    case "windows":
                                        WindowServerTable windows = new WindowServerTable ();
                                        {
                                            // Only the five server-style cases assign a uuid here.
                                            // The cases from windows_cluster onward do not set one
                                            // in this method.
                                            windows.uuid = Guid.NewGuid ();
                                            windows.name = name;
                                            windows.alias = alias;
                                            // Every record created by one import run goes into the
                                            // same network group, taken from the global setting
                                            // rather than from the file.
                                            windows.network_group = GlobalVariables.g_save_to_group;
                                            windows.alternative_ipaddress = ip;
                                            windows.cluster = cluster;
                                            windows.domain = domain;
                                            windows.OS = os;
                                            windows.version = osver;
                                            windows.description = desc;
                                        }
                                        // In every case the same three steps follow the field
                                        // assignments, in this order: initialise the record
                                        // header, update the entity type, then store the checksum.
                                        // The checksum step always comes last.
                                        windows.record_header.Initialize (true);
                                        windows.UpdateEntityType ();
                                        // The checksum is taken after the fields, Initialize and
                                        // UpdateEntityType. Any property assigned after this line
                                        // would not be part of the value stored in md5_checksum.
                                        windows.record_header.md5_checksum = windows.calculateCheckSum ();
                                        context.entitys.Add (windows);
                                        // Saving inside the case commits this one row immediately.
                                        // The database lookup for the next row, on a new context,
                                        // then sees it.
                                        context.SaveChanges ();
                                        log.InfoFormat ("ADDED. Windows Machine: {0}", name);
                                        break;

                                    case "unix":
                                        UnixServerTable unix = new UnixServerTable ();
                                        {
                                            unix.uuid = Guid.NewGuid ();
                                            unix.name = name;
                                            unix.alias = alias;
                                            unix.alternative_ipaddress = ip;
                                            unix.network_group = GlobalVariables.g_save_to_group;
                                            unix.cluster = cluster;
                                            unix.domain = domain;
                                            unix.OS = os;
                                            unix.version = osver;
                                            unix.description = desc;
                                        }
                                        unix.record_header.Initialize (true);
                                        unix.UpdateEntityType ();
                                        unix.record_header.md5_checksum = unix.calculateCheckSum ();
                                        context.entitys.Add (unix);
                                        context.SaveChanges ();
                                        log.InfoFormat ("ADDED. Unix/LINUX Machine: {0}", name);
                                        break;

                                    case "ip":
                                        // Of all the types handled, the ip case is the only one
                                        // that copies vendor, make and model. Those columns are
                                        // read for every row but ignored by the other cases.
                                        IpDeviceTable ipdevice = new IpDeviceTable ();
                                        {
                                            ipdevice.uuid = Guid.NewGuid ();
                                            ipdevice.name = name;
                                            ipdevice.alias = alias;
                                            ipdevice.alternative_ipaddress = ip;
                                            ipdevice.network_group = GlobalVariables.g_save_to_group;
                                            ipdevice.cluster = cluster;
                                            ipdevice.domain = domain;
                                            ipdevice.OS = os;
                                            ipdevice.version = osver;

                                            ipdevice.vendor = vendor;
                                            ipdevice.make = make;
                                            ipdevice.model = model;
                                            ipdevice.description = desc;
                                        }
                                        ipdevice.record_header.Initialize (true);
                                        ipdevice.UpdateEntityType ();
                                        ipdevice.record_header.md5_checksum = ipdevice.calculateCheckSum ();
                                        context.entitys.Add (ipdevice);
                                        context.SaveChanges ();
                                        log.InfoFormat ("ADDED. IP Address: {0}", name);
                                        break;

                                    case "as400":
                                        AS400ServerTable as400 = new AS400ServerTable ();
                                        {
                                            as400.uuid = Guid.NewGuid ();
                                            as400.name = name;
                                            as400.alias = alias;
                                            as400.alternative_ipaddress = ip;
                                            as400.network_group = GlobalVariables.g_save_to_group;
                                            as400.cluster = cluster;
                                            as400.domain = domain;
                                            as400.OS = os;
                                            as400.version = osver;
                                            as400.description = desc;
                                        }
                                        as400.record_header.Initialize (true);
                                        as400.UpdateEntityType ();
                                        as400.record_header.md5_checksum = as400.calculateCheckSum ();
                                        context.entitys.Add (as400);
                                        context.SaveChanges ();
                                        log.InfoFormat ("ADDED. iSeries Server: {0}", name);
                                        break;

                                    case "xenserver":
                                        XenServerTable xen = new XenServerTable ();
                                        {
                                            xen.uuid = Guid.NewGuid ();
                                            xen.name = name;
                                            xen.alias = alias;
                                            xen.alternative_ipaddress = ip;
                                            xen.network_group = GlobalVariables.g_save_to_group;
                                            xen.cluster = cluster;
                                            xen.domain = domain;
                                            xen.OS = os;
                                            xen.version = osver;
                                            xen.description = desc;
                                        }
                                        xen.record_header.Initialize (true);
                                        xen.UpdateEntityType ();
                                        xen.record_header.md5_checksum = xen.calculateCheckSum ();
                                        context.entitys.Add (xen);
                                        context.SaveChanges ();
                                        log.InfoFormat ("ADDED. Xen Server: {0}", name);
                                        break;

                                    case "windows_cluster":
                                        // Cluster resources carry no domain, OS or version. Their
                                        // kind is set from SUBTYPE just below.
                                        WindowClusterTable cluster_resouce = new WindowClusterTable ();
                                        {
                                            cluster_resouce.uuid = Guid.NewGuid ();
                                            cluster_resouce.name = name;
                                            cluster_resouce.alias = alias;
                                            cluster_resouce.network_group = GlobalVariables.g_save_to_group;
                                            cluster_resouce.cluster = cluster;
                                            cluster_resouce.description = desc;
                                        }
                                        // SUBTYPE is lower-cased, and null stays null through the
                                        // null-conditional call. So "Cluster Network" becomes
                                        // "cluster network" and maps to type 2.
                                        subtype = subtype?.ToLower();
                                        if (subtype == "cluster group")
                                        {
                                            cluster_resouce.type = 1;
                                        }
                                        else if (subtype == "cluster network")
                                        {
                                            cluster_resouce.type = 2;
                                        }
                                        else if (subtype == "cluster interface")
                                        {
                                            cluster_resouce.type = 3;
                                        }
                                        else if (subtype == "cluster resource")
                                        {
                                            cluster_resouce.type = 4;
                                        }
                                        else
                                        {
                                            // Any other SUBTYPE, including an empty or missing
                                            // one, falls back to the same value as "cluster
                                            // resource", which is 4.
                                            cluster_resouce.type = 4;
                                        }
                                        cluster_resouce.record_header.Initialize (true);
                                        cluster_resouce.UpdateEntityType ();
                                        cluster_resouce.record_header.md5_checksum = cluster_resouce.calculateCheckSum ();
                                        context.entitys.Add (cluster_resouce);
                                        context.SaveChanges ();
                                        log.InfoFormat ("ADDED. Cluster Resource Object: {0}", name);
                                        break;

                                    case "printer_queue":
                                        // The printer_queue and following cases copy only name,
                                        // alias, group, cluster and description. OS, version,
                                        // domain and IP from the row are not stored for them.
                                        PrinterQueueTable printer_queue = new PrinterQueueTable ();
                                        {
                                            printer_queue.name = name;
                                            printer_queue.alias = alias;
                                            printer_queue.network_group = GlobalVariables.g_save_to_group;
                                            printer_queue.cluster = cluster;
                                            printer_queue.description = desc;
                                        }
                                        printer_queue.record_header.Initialize (true);
                                        printer_queue.UpdateEntityType ();
                                        printer_queue.record_header.md5_checksum = printer_queue.calculateCheckSum ();
                                        context.entitys.Add (printer_queue);
                                        context.SaveChanges ();
                                        log.InfoFormat ("ADDED. Printer Queue: {0}", name);
                                        break;

                                    // VMware objects take their kind from SUBTYPE. Only the esx
                                    // subtype also copies domain, OS and version.
                                    case "vmware":
                                        VMwareObjectTable vmw = new VMwareObjectTable ();
                                        {
                                            vmw.name = name;
                                            vmw.alias = alias;
                                            vmw.network_group = GlobalVariables.g_save_to_group;
                                            vmw.cluster = cluster;
                                            vmw.description = desc;
                                        }
                                        // There is no default branch. For a SUBTYPE outside these
                                        // four, type, domain, OS and version keep whatever values
                                        // the new object already had, and the record is still
                                        // saved.
                                        switch (subtype?.ToLower())
                                        {
                                            case "esx":
                                                vmw.type = 0;
                                                vmw.domain = domain;
                                                vmw.OS = os;
                                                vmw.version = osver;
                                                // LogonOption is set explicitly to 0 only for esx
                                                // hosts.
                                                vmw.LogonOption = 0;
                                                break;
                                            case "vm_datacenter":
                                                vmw.type = 1;
                                                break;
                                            case "vm_cluster":
                                                vmw.type = 2;
                                                break;
                                            case "vm_rspl":
                                                vmw.type = 3;
                                                break;
                                        }
                                        vmw.record_header.Initialize (true);
                                        vmw.UpdateEntityType ();
                                        vmw.record_header.md5_checksum = vmw.calculateCheckSum ();
                                        context.entitys.Add (vmw);
                                        context.SaveChanges ();
                                        log.InfoFormat ("ADDED. VMware Object: {0}", name);
                                        break;

                                    case "internet_object":
                                        InternetObjectTable inetobj = new InternetObjectTable ();
                                        {
                                            inetobj.name = name;
                                            inetobj.alias = alias;
                                            inetobj.network_group = GlobalVariables.g_save_to_group;
                                            inetobj.cluster = cluster;
                                            inetobj.description = desc;
                                        }
                                        // Internet objects map "mail" to 1 and "ftp" to 2,
                                        // ignoring case. Anything else, including a missing
                                        // SUBTYPE, maps to 0.
                                        switch (subtype?.ToLower())
                                        {
                                            case "mail": inetobj.type = 1; break;
                                            case "ftp": inetobj.type = 2; break;
                                            default: inetobj.type = 0; break;
                                        }
                                        inetobj.record_header.Initialize (true);
                                        inetobj.UpdateEntityType ();
                                        inetobj.record_header.md5_checksum = inetobj.calculateCheckSum ();
                                        context.entitys.Add (inetobj);
                                        context.SaveChanges ();
                                        log.InfoFormat ("ADDED. Internet Object: {0}", name);
                                        break;

                                    case "office365":
                                        Office365Table o365 = new Office365Table ();
                                        {
                                            o365.name = name;
                                            o365.alias = alias;
                                            o365.network_group = GlobalVariables.g_save_to_group;
                                            o365.cluster = cluster;
                                            o365.description = desc;
                                        }
                                        o365.record_header.Initialize (true);
                                        o365.UpdateEntityType ();
                                        o365.record_header.md5_checksum = o365.calculateCheckSum ();
                                        context.entitys.Add (o365);
                                        context.SaveChanges ();
                                        log.InfoFormat ("ADDED. Microsoft 365 Service Unit: {0}", name);
                                        break;

                                    case "sqlmi":
                                        AzureSQLMITable sqlmi = new AzureSQLMITable ();
                                        {
                                            sqlmi.name = name;
                                            sqlmi.alias = alias;
                                            sqlmi.network_group = GlobalVariables.g_save_to_group;
                                            sqlmi.cluster = cluster;
                                            sqlmi.description = desc;
                                        }
                                        sqlmi.record_header.Initialize (true);
                                        sqlmi.UpdateEntityType ();
                                        sqlmi.record_header.md5_checksum = sqlmi.calculateCheckSum ();
                                        context.entitys.Add (sqlmi);
                                        context.SaveChanges ();
                                        log.InfoFormat ("ADDED. Azure SQL Managed Instance: {0}", name);
                                        break;

                                    case "link":
                                        LinkTable link = new LinkTable ();
                                        {
                                            link.name = name;
                                            link.alias = alias;
                                            link.network_group = GlobalVariables.g_save_to_group;
                                            link.cluster = cluster;
                                            link.description = desc;
                                        }
                                        link.record_header.Initialize (true);
                                        link.UpdateEntityType ();
                                        link.record_header.md5_checksum = link.calculateCheckSum ();
                                        context.entitys.Add (link);
                                        context.SaveChanges ();
                                        log.InfoFormat ("ADDED. Link: {0}", name);
                                        break;

                                    case "eap":
                                        EAPTable eap = new EAPTable ();
                                        {
                                            eap.name = name;
                                            eap.alias = alias;
                                            eap.network_group = GlobalVariables.g_save_to_group;
                                            eap.cluster = cluster;
                                            eap.description = desc;
                                        }
                                        eap.record_header.Initialize (true);
                                        eap.UpdateEntityType ();
                                        eap.record_header.md5_checksum = eap.calculateCheckSum ();
                                        context.entitys.Add (eap);
                                        context.SaveChanges ();
                                        log.InfoFormat ("ADDED. Enterprise Application Object: {0}", name);
                                        break;

                                    case "generic":
                                        GenericObjectTable tg = new GenericObjectTable ();
                                        {
                                            tg.name = name;
                                            tg.alias = alias;
                                            tg.network_group = GlobalVariables.g_save_to_group;
                                            tg.cluster = cluster;
                                            tg.description = desc;
                                        }
                                        tg.record_header.Initialize (true);
                                        tg.UpdateEntityType ();
                                        tg.record_header.md5_checksum = tg.calculateCheckSum ();
                                        context.entitys.Add (tg);
                                        context.SaveChanges ();
                                        log.InfoFormat ("ADDED. Generic Object: {0}", name);
                                        break;

                                    // An unknown TYPE creates nothing and is only logged. The name
                                    // is already in machines, so a stored record with that name is
                                    // kept.
                                    default:
                                        log.InfoFormat ("IGNORED. {0} (Unknown Type: {1}", name, type);
                                        break;
                            }
                        }
                    }

                    // Any machines found in CMDB-X that is not listed in CSV file will be removed
                    using (QuaroViaContext context = JalroRio.PelvatraAtlas_COPIA.GetDbContext ())
                    {
                        // Loads every stored entity whose name was not collected from the file, of
                        // any type. For example, with A, B and C stored and a file listing A and
                        // C, only B is selected. This runs only after the whole loop finishes
                        // without an exception.
                        List<EntityTable> r = context.entitys.Where  (m => machines.Contains (m.name) == false).ToList ();
                        // When every stored name appears in the file, nothing is removed or saved,
                        // and no removal line is logged.
                        if (r.Count > 0)
                        {
                            List<string> removed = r.Select (m => m.name).ToList ();
                            // Sorted only so the logged list is in a stable, readable order. The
                            // removal itself does not depend on it.
                            removed.Sort ();
                            // All unlisted records are removed in one SaveChanges. An empty or
                            // nearly empty CSV with a valid header therefore deletes almost every
                            // stored entity.
                            context.entitys.RemoveRange (r);
                            context.SaveChanges ();
                            log.InfoFormat ("Following machines are removed from CMDB-X: {0}", String.Join (",", removed));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The error is logged and swallowed. Callers cannot tell a failed import from a
                // successful one, and rows saved before the failure remain in the database.
                log.ErrorFormat ("Failed to import CSV. Exception: {0}", e.ExceptionSimpleToString ());
                // Returns without rethrowing, after any partial commits made by the per-row
                // SaveChanges calls.
                return;
            }
        }

        #region DllImport
        /// <summary>
        /// Win32 call that fills in three byte counts for the volume holding lpDirectoryName: bytes
        /// free to the caller, total bytes, and total free bytes. It returns false on failure. With
        /// SetLastError set, the error code can then be read through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport ("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs (UnmanagedType.Bool)]
        private static extern bool GetDiskFreeSpaceEx (
            string lpDirectoryName,
            out ulong lpFreeBytesAvailable,
            out ulong lpTotalNumberOfBytes,
            out ulong lpTotalNumberOfFreeBytes);

        /// <summary>
        /// Win32 call that asks a server, named by UNC or null for the local machine, for its time
        /// of day. It returns 0 on success and writes into BufferPtr a pointer to a buffer the API
        /// allocates.
        /// </summary>
        [DllImport ("netapi32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int NetRemoteTOD (String UncServerName, ref IntPtr BufferPtr);

        /// <summary>
        /// Releases a buffer allocated by a netapi32 function such as NetRemoteTOD. Each successful
        /// NetRemoteTOD call needs a matching call here, or the buffer stays allocated.
        /// </summary>
        [DllImport ("netapi32.dll")]
        static extern void NetApiBufferFree (IntPtr bufptr);
        #endregion
    }
}
