// The product's native helper (its C++ half is missing), written from its callers in 155_NorriTix:
// grants a user right to an account through the Windows LSA policy API (advapi32; absent off Windows).
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace PelvatraOmegaHelperCPP
{
    public partial class Helper
    {
        /// <summary>
        /// Counted Unicode string for the LSA calls: Length is the byte count without the
        /// terminating zero, MaximumLength the byte count with it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct LSA_UNICODE_STRING { public ushort Length; public ushort MaximumLength; public IntPtr Buffer; }

        /// <summary>
        /// Passed to LsaOpenPolicy with every field left at zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct LSA_OBJECT_ATTRIBUTES { public int Length; public IntPtr RootDirectory; public IntPtr ObjectName; public int Attributes; public IntPtr SecurityDescriptor; public IntPtr SecurityQualityOfService; }

        /// <summary>
        /// Access asked of the policy: adding rights to an account that has none creates that
        /// account, and names are looked up.
        /// </summary>
        const int POLICY_CREATE_ACCOUNT = 0x10, POLICY_LOOKUP_NAMES = 0x800;

        [DllImport("advapi32.dll")]
        static extern uint LsaOpenPolicy(ref LSA_UNICODE_STRING system, ref LSA_OBJECT_ATTRIBUTES attr, int access, out IntPtr handle);
        [DllImport("advapi32.dll")]
        static extern uint LsaAddAccountRights(IntPtr handle, byte[] sid, LSA_UNICODE_STRING[] rights, int count);
        [DllImport("advapi32.dll")]
        static extern uint LsaClose(IntPtr handle);
        /// <summary>
        /// Turns an NTSTATUS from the Lsa calls into a Win32 error code for Win32Exception.
        /// </summary>
        [DllImport("advapi32.dll")]
        static extern int LsaNtStatusToWinError(uint status);

        static LSA_UNICODE_STRING Lsa(string s)
        {
            // Null becomes empty, so there is always a buffer for the finally block to free.
            s = s ?? string.Empty;
            // For "SeServiceLogonRight" (19 characters) this gives Length 38 and MaximumLength 40.
            return new LSA_UNICODE_STRING { Buffer = Marshal.StringToHGlobalUni(s), Length = (ushort)(s.Length * 2), MaximumLength = (ushort)((s.Length + 1) * 2) };
        }

        // give "privilege" (e.g. SeServiceLogonRight) to "account" on "machine"; throws with the Windows error when it fails
        public bool AssignPrivilege(string account, string machine, string privilege)
        {
            // Throws before any unmanaged memory is allocated when the account name does not map
            // to a SID.
            SecurityIdentifier sid = (SecurityIdentifier)new NTAccount(account).Translate(typeof(SecurityIdentifier));
            byte[] sidBytes = new byte[sid.BinaryLength];
            sid.GetBinaryForm(sidBytes, 0);

            LSA_UNICODE_STRING system = Lsa(machine);
            LSA_UNICODE_STRING[] rights = { Lsa(privilege) };
            LSA_OBJECT_ATTRIBUTES attr = new LSA_OBJECT_ATTRIBUTES();
            try
            {
                // A nonzero status is a failure, and it throws before the try that closes the
                // handle.
                uint status = LsaOpenPolicy(ref system, ref attr, POLICY_CREATE_ACCOUNT | POLICY_LOOKUP_NAMES, out IntPtr policy);
                if (status != 0) throw new Win32Exception(LsaNtStatusToWinError(status));
                try
                {
                    // The count 1 matches the single entry in rights.
                    status = LsaAddAccountRights(policy, sidBytes, rights, 1);
                    if (status != 0) throw new Win32Exception(LsaNtStatusToWinError(status));
                    // Every failure throws, so the method never returns false.
                    return true;
                }
                finally { LsaClose(policy); }
            }
            finally
            {
                // Runs after LsaClose, whether or not a call failed.
                Marshal.FreeHGlobal(system.Buffer);
                Marshal.FreeHGlobal(rights[0].Buffer);
            }
        }
    }
}
