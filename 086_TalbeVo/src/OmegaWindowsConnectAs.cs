using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Reflection;

namespace TalbeVo
{
    public static class WindowsConnectAs
    {
        // Native layout of the credential passed to CredWrite.
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct NativeCredential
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

            /// <summary>
            /// Allocates COM task-memory Unicode copies of TargetName, CredentialBlob and UserName,
            /// leaving comment, alias and attributes empty. The blob size is taken from the managed
            /// value, which WriteCred sets to the UTF-16 byte count without a terminator.
            /// </summary>
            internal static NativeCredential GetNativeCredential(Credential cred)
            {
                NativeCredential ncred = new NativeCredential()
                {
                    AttributeCount = 0,
                    Attributes = IntPtr.Zero,
                    Comment = IntPtr.Zero,
                    TargetAlias = IntPtr.Zero,
                    Type = cred.Type,
                    Persist = (UInt32)cred.Persist,
                    CredentialBlobSize = cred.CredentialBlobSize,
                    TargetName = Marshal.StringToCoTaskMemUni(cred.TargetName),
                    CredentialBlob = Marshal.StringToCoTaskMemUni(cred.CredentialBlob),
                    UserName = Marshal.StringToCoTaskMemUni(cred.UserName)
                };
                return ncred;
            }
        }

        #region Native methods

        // Define the create and delete credential methods.
        [DllImport("Advapi32.dll", EntryPoint = "CredWriteW", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool CredWrite([In] ref NativeCredential userCredential, [In] UInt32 flags);

        /// <summary>
        /// Removes the credential with the given target name and type; the flags argument must be
        /// zero.
        /// </summary>
        [DllImport("Advapi32.dll", EntryPoint = "CredDeleteW", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool CredDelete([In] string target, [In] UInt32 type, [In] UInt32 flags);

        // Define CRED_TYPE enumeration
        public enum CRED_TYPE : uint
        {
            /// <summary>
            /// Values follow the Win32 CRED_TYPE constants. ConnectAs defaults to DOMAIN_PASSWORD.
            /// </summary>
            GENERIC = 1,
            DOMAIN_PASSWORD = 2,
            DOMAIN_CERTIFICATE = 3,
            DOMAIN_VISIBLE_PASSWORD = 4,
            GENERIC_CERTIFICATE = 5,
            DOMAIN_EXTENDED = 6,
            MAXIMUM = 7,     // Maximum supported cred type
            MAXIMUM_EX = (MAXIMUM + 1000),  // Allow new applications to run on old OSes
        }

        /// <summary>
        /// Logger named after this class; ConnectAs reports failures here instead of throwing.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger
    (MethodBase.GetCurrentMethod().DeclaringType);
        private enum CRED_PERSIST : uint
        {
            /// <summary>
            /// Credentials with this value last only for the current logon session; WriteCred
            /// always uses it.
            /// </summary>
            SESSION = 1,
            LOCAL_MACHINE = 2,
            ENTERPRISE = 3
        }
        #endregion

        // Define a managed Credential type. 
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct Credential
        {
            public UInt32 Flags;
            public CRED_TYPE Type;
            public String TargetName;
            public String Comment;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
            /// <summary>
            /// Byte length of the UTF-16 password, e.g. 16 for an 8-character password.
            /// </summary>
            public UInt32 CredentialBlobSize;
            public String CredentialBlob;
            public CRED_PERSIST Persist;
            public UInt32 AttributeCount;
            public IntPtr Attributes;
            public String TargetAlias;
            public String UserName;
        }

        /// <summary>
        /// Writes a credential whose target is key and whose secret is password encoded as UTF-16.
        /// A password over 512 bytes, i.e. more than 256 UTF-16 code units, is rejected before any
        /// native memory is allocated.
        /// </summary>
        private static void WriteCred(string key, string user, string password, CRED_TYPE type)
        {
            if (System.Text.Encoding.Unicode.GetBytes(password).Length > 512)
            {
                throw new ArgumentOutOfRangeException("The secret message has exceeded 512 bytes.");
            }

            Credential userCredential = new Credential();
            userCredential.TargetName = key;
            userCredential.UserName = user;
            userCredential.CredentialBlob = password;
            userCredential.CredentialBlobSize = (UInt32)System.Text.Encoding.Unicode.GetBytes(password).Length;
            userCredential.AttributeCount = 0;
            userCredential.Attributes = IntPtr.Zero;
            userCredential.Comment = null;
            userCredential.TargetAlias = null;
            userCredential.Type = type;
            userCredential.Persist = CRED_PERSIST.SESSION;
            NativeCredential ncred = NativeCredential.GetNativeCredential(userCredential);
            try
            {
                // A credential with the same target and type already present is replaced.
                bool written = CredWrite(ref ncred, 0);
                if (!written)
                {
                    // The error code is read immediately after the call; this relies on SetLastError
                    // on the import.
                    int lastError = Marshal.GetLastWin32Error();
                    throw new Exception(String.Format("CredWrite failed with the error code {0}.", lastError));
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(ncred.TargetName);
                Marshal.ZeroFreeCoTaskMemUnicode(ncred.CredentialBlob);
                Marshal.FreeCoTaskMem(ncred.UserName);
            }
        }
        /// <summary>
        /// Deletes by target and type. If no such credential exists, CredDelete returns false and
        /// this method throws with the error code.
        /// </summary>
        private static void DeleteCred(string key, CRED_TYPE type)
        {
            bool written = CredDelete(key, (UInt32)type, 0);
            if (!written)
            {
                int lastError = Marshal.GetLastWin32Error();
                throw new Exception(String.Format("CredDelete failed with the error code {0}.", lastError));
            }
        }

        private static SharedDictionary connectionas = new SharedDictionary();
        /// <summary>
        /// Returns true when the credential was stored. Returns false when the name is skipped or
        /// on any failure; failures are logged with the host rather than rethrown. The host serves
        /// both as the credential target and as the qualifier for local-style names.
        /// </summary>
        public static bool ConnectAs(string host, string user, string password, CRED_TYPE type= CRED_TYPE.DOMAIN_PASSWORD)
        {
            // Do nothing if the username ends in a $
            if (user.EndsWith("$"))
            {
                // Names ending in $ take the form of machine accounts, and no credential is
                // written for them.
                return false;
            }
            try
            {
                // Update the username to include either the host name or domain name
                if (user.IndexOfAny(new char[] { '@', '\\' }) < 0)
                {
                    // For example, host srv01 and user admin give srv01\admin. Names that already
                    // contain @ or \ pass through unchanged unless they start with .\.
                    user = $"{host}\\{user}";
                }
                else if (user.StartsWith(@".\")) // Replace the .\ with hostname
                {
                    // With host srv01, .\admin becomes srv01\admin; the two-character prefix is
                    // dropped.
                    user = $"{host}\\{user.Substring(2)}";
                }
                WriteCred(host, user, password, type);
                return true;
            }
            catch (Exception e)
            {
                log.Error($"{e.Message} ({host})");
                return false;
            }
        }

        public static void DisconnectAs(string host, CRED_TYPE type= CRED_TYPE.DOMAIN_PASSWORD)
        {
        }

    }

    /// <summary>
    /// Per-logon-session counter keyed by upper-cased strings and stored as a JSON object in a temp
    /// file. Every update is a read, change and write done while holding a global named mutex, so
    /// concurrent processes do not overwrite each other's changes.
    /// </summary>
    internal class SharedDictionary
    {
        public SharedDictionary()
        {
            // The logon SID keeps mutex and file names distinct per logon session. The Global
            // prefix makes the mutex name visible across terminal sessions.
            string logonsid = GetLogonSid.getLogonSid();
            string mymutexname = $"CONNECT_AS_{logonsid}";
            MutexName = $"Global\\MUTEX_{mymutexname}";
            FilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"{ mymutexname}.bin");
        }

        /// <summary>
        /// Adds or subtracts one for the key and returns the new count. A count at zero or below
        /// removes the key but is still returned, e.g. decrementing an absent key returns -1 and
        /// leaves no entry.
        /// </summary>
        public int UpdateDictionary(string key, bool bIncrease)
        {

            int currentcount = 0;
            System.Threading.Mutex OurMutex = null;
            bool acquiredMutex = false;
            try
            {
                // Make sure all users refer to same mutex object
                try
                {
                    // Opening an existing mutex first and creating one only on failure binds every
                    // caller to the same named object. Creating it with initiallyOwned false means
                    // ownership comes only from WaitOne.
                    OurMutex = System.Threading.Mutex.OpenExisting(MutexName);
                }
                catch
                {
                    OurMutex = new System.Threading.Mutex(false, MutexName);
                }

                // Blocks without a timeout until this process owns the mutex.
                try
                {
                    acquiredMutex = OurMutex.WaitOne();
                }
                catch (System.Threading.AbandonedMutexException)
                {
                    acquiredMutex = true;
                }
                key = key.ToUpper();

                // Load the existing dictionary from the file
                Dictionary<string, int> existingDictionary;
                string existingJson;
                try
                {
                    // A missing, unreadable or malformed file, or JSON null, is treated as an
                    // empty dictionary, so the first update starts from zero.
                    existingJson = System.IO.File.ReadAllText(FilePath);
                    existingDictionary = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, int>>(existingJson);
                }
                catch
                {
                    existingDictionary = null;
                }
                if (existingDictionary == null)
                {
                    existingDictionary = new Dictionary<string, int>();
                }

                // Update existing dictionary
                if (existingDictionary.ContainsKey(key))
                {
                    currentcount = existingDictionary[key];
                }
                else
                {
                    currentcount = 0;
                }

                if (bIncrease)
                {
                    currentcount++;
                }
                else
                {
                    currentcount--;
                }
                if (currentcount <= 0)
                {
                    existingDictionary.Remove(key);
                }
                else
                {
                    existingDictionary[key] = currentcount;
                }

                // Save the updated dictionary to the file
                existingJson = Newtonsoft.Json.JsonConvert.SerializeObject(existingDictionary);
                // The whole dictionary is rewritten on each update while the mutex is still held.
                System.IO.File.WriteAllText(FilePath, existingJson);
            }
            finally
            {
                // The mutex is released only if it was acquired, and the handle is disposed in
                // every case, including when file access threw.
                if (OurMutex != null)
                {
                    if (acquiredMutex)
                    {
                        OurMutex.ReleaseMutex();
                    }
                    OurMutex.Dispose();
                }
            }
            return currentcount;
        }

        private string FilePath;
        private string MutexName;
    }
}
