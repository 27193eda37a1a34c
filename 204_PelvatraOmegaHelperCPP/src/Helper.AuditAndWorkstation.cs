// The product's native helper (its C++ half is missing), written from its callers in 018_AldeZo (test connect):
// turns on file auditing (a SACL entry) for a path on a machine, and asks a machine whether it is a workstation
// through the Windows NetServerGetInfo API (netapi32; absent off Windows, where the call throws).
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace PelvatraOmegaHelperCPP
{
    public partial class Helper
    {
        // audit success and failure of writes/deletes by everyone on "file" of "machine" (a local path, or the admin share
        // \\machine\c$\... for another machine); bRemove takes the audit entry away again
        public bool SetFileAudit(string machine, string file, bool bRemove)
        {
            string path = file;
            if (!string.IsNullOrEmpty(machine) && !string.Equals(machine, Environment.MachineName, StringComparison.OrdinalIgnoreCase)
                && file.Length > 1 && file[1] == ':')
                path = $@"\\{machine}\{file[0]}${file.Substring(2)}";

            var rule = new FileSystemAuditRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.Write | FileSystemRights.Delete | FileSystemRights.ChangePermissions | FileSystemRights.TakeOwnership,
                Directory.Exists(path) ? InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit : InheritanceFlags.None,
                PropagationFlags.None, AuditFlags.Success | AuditFlags.Failure);

            if (Directory.Exists(path))
            {
                DirectorySecurity ds = Directory.GetAccessControl(path, AccessControlSections.Audit);
                bool changed = bRemove ? ds.RemoveAuditRule(rule) : AddAudit(ds, rule);
                Directory.SetAccessControl(path, ds);
                return changed;
            }
            if (!File.Exists(path))
                return false;
            FileSecurity fs = File.GetAccessControl(path, AccessControlSections.Audit);
            bool done = bRemove ? fs.RemoveAuditRule(rule) : AddAudit(fs, rule);
            File.SetAccessControl(path, fs);
            return done;
        }

        static bool AddAudit(FileSystemSecurity security, FileSystemAuditRule rule)
        {
            security.AddAuditRule(rule);
            return true;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct SERVER_INFO_101 { public int sv101_platform_id; public string sv101_name; public int sv101_version_major; public int sv101_version_minor; public uint sv101_type; public string sv101_comment; }

        const uint SV_TYPE_WORKSTATION = 0x1, SV_TYPE_SERVER_NT = 0x8000, SV_TYPE_DOMAIN_CTRL = 0x8, SV_TYPE_DOMAIN_BAKCTRL = 0x10;

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        static extern int NetServerGetInfo(string serverName, int level, out IntPtr buffer);
        [DllImport("netapi32.dll")]
        static extern int NetApiBufferFree(IntPtr buffer);

        // true when "machine" runs a workstation edition of Windows (not a server or domain controller)
        public static bool IsWorkstation(string machine)
        {
            int rc = NetServerGetInfo(string.IsNullOrEmpty(machine) ? null : machine, 101, out IntPtr buffer);
            if (rc != 0)
                throw new Win32Exception(rc);
            try
            {
                var info = (SERVER_INFO_101)Marshal.PtrToStructure(buffer, typeof(SERVER_INFO_101));
                return (info.sv101_type & SV_TYPE_WORKSTATION) != 0
                    && (info.sv101_type & (SV_TYPE_SERVER_NT | SV_TYPE_DOMAIN_CTRL | SV_TYPE_DOMAIN_BAKCTRL)) == 0;
            }
            finally { NetApiBufferFree(buffer); }
        }
    }
}
