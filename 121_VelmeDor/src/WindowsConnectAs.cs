using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace VelmeDor
{
    /// <summary>
    /// WindowsConnectAs
    /// </summary>
    public static class WindowsConnectAs
    {
        private static Dictionary<string, int> connectionas = new Dictionary<string, int>();

        #region advapi32 API

        /// <summary>
        /// Writes a credential to the user's credential set.
        /// The credential set used is the one associated with the logon session of the current token.
        /// The token must not be an anonymous token.
        /// </summary>
        /// <see cref="http://msdn.microsoft.com/en-us/library/windows/desktop/aa375187(v=vs.85).aspx"/>
        /// <param name="userCredential">Credential</param>
        /// <param name="flags">ERROR_INVALID_FLAGS 1004	0x3EC 	One or more of the parameters passed to the function are not valid. Flags must be 0.</param>
        /// <returns><c>true</c> on success, <c>false</c> on failure</returns>
        [DllImport("Advapi32.dll", EntryPoint = "CredWriteW", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool CredWrite([In] ref NativeCredential userCredential, [In] UInt32 flags);

        /// <summary>
        /// Deletes a credential from the user's credential set.The credential set used is the one associated with the logon session of the current token.
        /// The token must not be an anonymous token.
        /// </summary>
        /// <see cref="http://msdn.microsoft.com/en-us/library/windows/desktop/aa375157(v=vs.85).aspx"/>
        /// <param name="target">Target credential</param>
        /// <param name="type">Type of credential</param>
        /// <param name="flags">Reserved; must be 0</param>
        /// <returns><c>true</c> on success, <c>false</c> on failure</returns>
        [DllImport("Advapi32.dll", EntryPoint = "CredDeleteW", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool CredDelete([In] string target, [In] UInt32 type, [In] UInt32 flags);

        #endregion

        #region Structs

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct NativeCredential
        {
            public UInt32 Flags;
            public CRED_TYPE Type;
            public IntPtr TargetName;
            public IntPtr Comment;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
            public UInt32 CredentialBlobSize;
            public IntPtr CredentialBlob;
            public UInt32 Persist;
            public UInt32 AttributeCount;
            public IntPtr Attributes;
            public IntPtr TargetAlias;
            public IntPtr UserName;

            internal static NativeCredential GetNativeCredential(Credential cred)
            {
                NativeCredential ncred = new NativeCredential();
                ncred.AttributeCount = 0;
                ncred.Attributes = IntPtr.Zero;
                ncred.Comment = IntPtr.Zero;
                ncred.TargetAlias = IntPtr.Zero;
                ncred.Type = cred.Type;
                ncred.Persist = (UInt32)cred.Persist;
                ncred.CredentialBlobSize = cred.CredentialBlobSize;
                ncred.TargetName = Marshal.StringToCoTaskMemUni(cred.TargetName);
                ncred.CredentialBlob = Marshal.StringToCoTaskMemUni(cred.CredentialBlob);
                ncred.UserName = Marshal.StringToCoTaskMemUni(cred.UserName);
                return ncred;
            }
        }

        /// <summary>
        /// Credential Persist Types
        /// </summary>
        /// <see cref="http://msdn.microsoft.com/en-us/library/windows/desktop/aa374788(v=vs.85).aspx"/>
        enum CRED_PERSIST : uint
        {
            /// <summary>
            /// The credential persists for the life of the logon session. It will not be visible to other logon sessions of this same user.
            /// It will not exist after this user logs off and back on.
            /// </summary>
            SESSION = 1,
            /// <summary>
            /// The credential persists for all subsequent logon sessions on this same computer. It is visible to other logon sessions of this same user on this same computer but not other computers.
            /// </summary>
            LOCAL_MACHINE = 2,
            /// <summary>
            /// The credential persists for all subsequent logon sessions on this same computer. It is visible to other logon sessions of this same user on this same computer and to logon sessions on this user's other computers in the same domain.
            /// This option can be used only if the computer is a member of a domain.
            /// </summary>
            ENTERPRISE = 3
        }

        /// <summary>
        /// Credential Types
        /// </summary>
        /// <see cref="http://msdn.microsoft.com/en-us/library/windows/desktop/aa374788(v=vs.85).aspx"/>
        enum CRED_TYPE : uint
        {
            GENERIC = 1,
            DOMAIN_PASSWORD = 2,
            DOMAIN_CERTIFICATE = 3,
            DOMAIN_VISIBLE_PASSWORD = 4,
            GENERIC_CERTIFICATE = 5,
            DOMAIN_EXTENDED = 6,
            MAXIMUM = 7,      // Maximum supported cred type
            MAXIMUM_EX = (MAXIMUM + 1000), // Allow new applications to run on old OSs
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct Credential
        {
            public UInt32 Flags;
            public CRED_TYPE Type;
            public string TargetName;
            public string Comment;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
            public UInt32 CredentialBlobSize;
            public string CredentialBlob;
            public CRED_PERSIST Persist;
            public UInt32 AttributeCount;
            public IntPtr Attributes;
            public string TargetAlias;
            public string UserName;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Writes a new credential
        /// </summary>
        /// <see cref="http://msdn.microsoft.com/en-us/library/windows/desktop/aa375187(v=vs.85).aspx"/>
        /// <param name="key">The host name.</param>
        /// <param name="user">The username.</param>
        /// <param name="password">The password.</param>
        private static void WriteCred(string key, string user, string password)
        {
            byte[] byteArray = Encoding.Unicode.GetBytes(password);
            if (byteArray.Length > 512)
                throw new ArgumentOutOfRangeException("The secret message has exceeded 512 bytes.");

            NativeCredential ncred = NativeCredential.GetNativeCredential(new Credential()
            {
                TargetName = key,
                UserName = user,
                CredentialBlob = password,
                CredentialBlobSize = (uint)Encoding.Unicode.GetBytes(password).Length,
                AttributeCount = 0,
                Attributes = IntPtr.Zero,
                Comment = null,
                TargetAlias = null,
                Type = CRED_TYPE.DOMAIN_PASSWORD,
                Persist = CRED_PERSIST.SESSION,
            });

            bool written;
            int lastError = 0;
            try
            {
                written = CredWrite(ref ncred, 0);
                if (!written)
                    lastError = Marshal.GetLastWin32Error();
            }
            finally
            {
                Marshal.FreeCoTaskMem(ncred.TargetName);
                Marshal.ZeroFreeCoTaskMemUnicode(ncred.CredentialBlob);
                Marshal.FreeCoTaskMem(ncred.UserName);
            }
            if (!written)
            {
                throw new Exception(string.Format("CredWrite failed with the error code {0}.", lastError));
            }
        }

        /// <summary>
        /// Deletes a credential.
        /// </summary>
        /// <see cref="http://msdn.microsoft.com/en-us/library/windows/desktop/aa375157(v=vs.85).aspx"/>
        /// <param name="key">The host name.</param>
        private static void DeleteCred(string key)
        {
            bool result = CredDelete(key, (uint)CRED_TYPE.DOMAIN_PASSWORD, 0);
            if (!result)
            {
                int lastError = Marshal.GetLastWin32Error();
                throw new Exception(string.Format("CredDelete failed with the error code {0}.", lastError));
            }
        }

        #endregion

        #region Public Methods

        static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Connects as.
        /// </summary>
        /// <param name="host">The host.</param>
        /// <param name="user">The username.</param>
        /// <param name="password">The password.</param>
        /// <returns>Returns true for success and false for failure.</returns>
        public static bool ConnectAs(string host, string user, string password)
        {
            lock (connectionas)
            {
                if (connectionas.ContainsKey(host))
                {
                    int cnt = connectionas[host];
                    cnt++;
                    connectionas[host] = cnt;
                    return true;
                }
                try
                {
                    if (user.IndexOfAny(new char[] { '@', '\\' }) < 0)
                    {
                        user = host + "\\" + user;
                    }
                    else if (user.StartsWith(".\\"))
                    {
                        user = host + "\\" + user.Substring(2);
                    }
                    WriteCred(host, user, password);
                    connectionas[host] = 1;
                    return true;
                }
                catch (Exception e)
                {
                    log.Error(string.Format("{0} ({1})", e.Message, host));
                }
                return false;
            }
        }

        /// <summary>
        /// Disconnects as.
        /// </summary>
        /// <param name="host">The host.</param>
        public static void DisconnectAs(string host)
        {
            lock (connectionas)
            {
                if (connectionas.ContainsKey(host))
                {
                    if ((connectionas[host] - 1) <= 0)
                    {
                        connectionas.Remove(host);

                        try
                        {
                            DeleteCred(host);
                        }
                        catch (Exception e)
                        {
                            log.Error(string.Format("{0} ({1})", e.Message, host));
                        }
                    }
                    else
                    {
                        connectionas[host] = connectionas[host] - 1;
                    }
                }
            }
        }

        #endregion
    }
}
