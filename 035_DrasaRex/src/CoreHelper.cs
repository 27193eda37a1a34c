/*
 * Provides static helpers for a strong-name check between assemblies, MD5 and SHA-256 hashing, two
 * checksums that build and verify user tokens, and a reversible XOR-based encoding of stored
 * passwords. ParseOmegaUserToken is the main consumer of the checksums. It splits a token on '~',
 * picks a token type, and validates the token either with OmegaCheckSumB or, for Base64 tokens in
 * the layout GetAWSUser builds, with OmegaCheckSumA. EncodePassword and DecodePassword are
 * inverses over the same brace-wrapped, backslash-escaped format and share the constant 122 that
 * masks the key character. TestStrongNameMatch records success in bStrongNameTested and sets it
 * only after a matching comparison.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Net.Sockets;
using nsoftware.IPWorksEncrypt;
using PelvatraRTCore;

namespace DrasaRex
{
    /// <summary>
    /// Token category reported by ParseOmegaUserToken: NORMAL for four-field tokens, DEMO_USER or
    /// USER from a fifth field, SYSTEM for Base64 tokens.
    /// </summary>
    public enum OmegaUserType { NORMAL, GROUP, DEMO_USER, USER, SYSTEM, NotDefined }

    public static class CoreHelper
    {
        /// <summary>
        /// Set to true by TestStrongNameMatch only when the executing and entry assemblies carry
        /// the same public key.
        /// </summary>
        public static bool bStrongNameTested { get; set; }
        public static void TestStrongNameMatch()
        {
            string mainPublicKey = Assembly.GetExecutingAssembly().GetAssemblyPublicKey();
            // An unsigned executing assembly returns here, so the check is skipped and
            // bStrongNameTested keeps its previous value.
            if (String.IsNullOrEmpty(mainPublicKey))
                return;

            string entryPublicKey;
            // GetEntryAssembly returns null when unmanaged code started the process, which makes
            // GetName throw inside the extension; the catch then compares against the assembly
            // that called this method instead.
            try { entryPublicKey = Assembly.GetEntryAssembly().GetAssemblyPublicKey(); }
            catch { entryPublicKey = Assembly.GetCallingAssembly().GetAssemblyPublicKey(); }

            // An unsigned entry assembly yields null here, so it also throws whenever this
            // assembly is signed.
            if (entryPublicKey != mainPublicKey)
                throw new Exception("*** Potential Hacking *** Main executable has been tempered");

            bStrongNameTested = true;
        }

        /// <summary>
        /// Returns the public key as lowercase hex, two digits per byte (bytes 0x00, 0x24 give
        /// "0024"), or null when the assembly has no public key.
        /// </summary>
        public static string GetAssemblyPublicKey(this Assembly assembly)
        {
            // Determining the Strong Name....
            byte[] publicKey = assembly.GetName().GetPublicKey();
            if (publicKey == null || publicKey.Length == 0)
                return null;

            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < publicKey.GetLength(0); i++)
                sb.AppendFormat("{0:x2}", publicKey[i]);
            return sb.ToString();
        }

        #region License

        /// <summary>
        /// Passed as RuntimeLicense to each Hash component that the MD5 methods below create.
        /// </summary>
        private const string DesRuntimeLicense = "<IPWORKS_ENCRYPT_RUNTIME_LICENSE>";

        #endregion

        #region Hashing

        /// <summary>
        /// Each call creates and disposes its own Hash component and returns whatever HashValue
        /// holds after ComputeHash.
        /// </summary>
        public static string CalculateBytesMD5(byte[] buffer)
        {
            using (var hash = new Hash() { RuntimeLicense = DesRuntimeLicense, Algorithm = HashAlgorithms.halgMD5 })
            {
                hash.InputMessageB = buffer;
                hash.ComputeHash();
                return hash.HashValue;
            }
        }

        /// <summary>
        /// Same as CalculateBytesMD5 after UTF-8 encoding; OmegaCheckSumB depends on this, so both
        /// sides of a token check must hash identical text.
        /// </summary>
        public static string CalculateStringMD5(string message)
        {
            using (var hash = new Hash() { RuntimeLicense = DesRuntimeLicense, Algorithm = HashAlgorithms.halgMD5 })
            {
                hash.InputMessageB = Encoding.UTF8.GetBytes(message);
                hash.ComputeHash();
                return hash.HashValue;
            }
        }

        public static string CalculateFileMD5(string filename)
        {
            using (var hash = new Hash() { RuntimeLicense = DesRuntimeLicense, Algorithm = HashAlgorithms.halgMD5 })
            {
                // The component reads the file itself from the path, so no file contents are
                // loaded here.
                hash.InputFile = filename;
                hash.ComputeHash();
                return hash.HashValue;
            }
        }

        public static string CalculateStringSHA256(string message)
        {
            using (var sha = System.Security.Cryptography.SHA256.Create())
            {
                var computedHash = sha.ComputeHash(Encoding.UTF8.GetBytes(message));
                // BitConverter gives uppercase pairs joined by dashes; removing the dashes leaves
                // 64 uppercase hex characters, unlike the lowercase hex of GetAssemblyPublicKey.
                return BitConverter.ToString(computedHash).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// Rolling 32-bit hash over the UTF-8 bytes, each step computing i * 31 + byte. Example:
        /// "A" gives 65, and "AB" gives 65 * 31 + 66 = 2081. Null or empty input returns 0.
        /// </summary>
        public static uint OmegaCheckSumA(string s)
        {
            if (string.IsNullOrEmpty(s))
                return 0;

            uint i = 0;
            foreach (byte z in Encoding.UTF8.GetBytes(s.ToCharArray()))
            {
                // (i << 5) - i equals i * 31 in wrapping uint arithmetic; the mask then drops any
                // bits above 32 after the byte is added.
                ulong temp = (i << 5) - i + z;
                i = (uint)(temp & 0xFFFFFFFF);
            }
            return i;
        }

        public static string OmegaCheckSumB(string engine, string logonUser, DateTime expiration_utc, OmegaUserType eDemoUserType)
        {
            // Only DEMO_USER and USER add a tag; every other type hashes with an empty last field.
            string user = eDemoUserType == OmegaUserType.DEMO_USER ? "demo" : eDemoUserType == OmegaUserType.USER ? "user" : string.Empty;
            // ToLongTimeString formats only the time of day in the current culture, so the date
            // part of expiration_utc does not enter the hash, and the issuer and this check must
            // format with the same culture to match.
            return CoreHelper.CalculateStringMD5(engine + ":" + logonUser + ":" + expiration_utc.ToLongTimeString() + ":" + user);
        }

        /// <summary>
        /// Returns the logon user from a token that passes its checks and sets eDemoUserType; a
        /// token that fails ends in an exception, never a null return.
        /// </summary>
        public static string ParseOmegaUserToken(string value, out OmegaUserType eDemoUserType)
        {
            var records = value.Split('~');

            // Five fields mark a typed token whose last field must be "demo" or "user"; any other
            // fifth value throws at once.
            if (records.Length == 5)
            {
                if (records[4] == "demo")
                    eDemoUserType = OmegaUserType.DEMO_USER;
                else if (records[4] == "user")
                    eDemoUserType = OmegaUserType.USER;
                else
                    throw new Exception("Invalid Auth Token");
            }
            else
                eDemoUserType = OmegaUserType.NORMAL;

            // Entered for four-field NORMAL tokens and five-field typed tokens laid out as
            // machine, logon user, expiration, checksum; two, three or six or more fields fall
            // through to the final throw.
            if (eDemoUserType != OmegaUserType.NORMAL || records.Length == 4)
            {
                string machine = records[0];
                string logonUser = records[1];
                string user_expiration_utc;
                DateTime expiration_utc;

                user_expiration_utc = records[2];

                if (DateTime.TryParse(user_expiration_utc, out expiration_utc))
                {
                    // A past expiration throws "Auth Token Expired", while an unparsable date or a
                    // checksum mismatch falls through to "Bad Auth Token".
                    var dtExpiration = expiration_utc.ToUniversalTime();

                    var expired = dtExpiration < DateTime.UtcNow;

                    if (expired)
                    {
                        throw new Exception("Auth Token Expired");
                    }

                    // The machine field is passed as OmegaCheckSumB's engine argument, and the
                    // result is compared with records[3] as an exact, case-sensitive string.
                    if ((!expired) && (OmegaCheckSumB(machine, logonUser, dtExpiration, eDemoUserType) == records[3]))
                        return logonUser;
                }
            }
            else if (records.Length == 1)
            {
                // A single field is read as Base64 text in the GetAWSUser layout; FromBase64String
                // throws a FormatException on text that is not valid Base64.
                eDemoUserType = OmegaUserType.SYSTEM;

                var toDecodeAsBytes = System.Convert.FromBase64String(value);
                records = Encoding.ASCII.GetString(toDecodeAsBytes).Split('~');

                if (records.Length == 4)
                {
                    // AWS Authentication uses client DateTime, so the expiration time is not checked here.

                    // AWS Auth Token: machine, user, timestamp
                    string my_logon_user_name = records[1]; // many-to-one config

                    // The checksum is recomputed over the first three fields rejoined with '~' and
                    // compared as its decimal string.
                    if (CoreHelper.OmegaCheckSumA(records[0] + "~" + records[1] + "~" + records[2]).ToString() == records[3])
                        return my_logon_user_name;
                }
            }

            throw new Exception("Bad Auth Token");
        }

        #endregion

        #region Minify User Passwords

        /// <summary>
        /// Builds a brace-wrapped string: a masked key character, then each password character
        /// XORed with that key. Characters outside printable ASCII, and &lt; &gt; \ ", become a
        /// backslash plus three decimal digits. Empty input returns true and leaves
        /// OUT_sEncPassword untouched; input already in braces is copied unchanged.
        /// </summary>
        public static bool EncodePassword(string IN_sDecPassword, ref string OUT_sEncPassword, bool IN_bAlwaysHex = false)
        {
            // Convert the password back to normal.

            bool bResult = false;
            char chrNext;
            char[] chrZip = new char[3];
            char[] chrDump = new char[1024];

            int p, iLength = IN_sDecPassword.Length;

            if (iLength == 0)
            {
                bResult = true;
            }
            else if ((iLength >= 2) && IN_sDecPassword[0] == '{' && IN_sDecPassword[iLength - 1] == '}')
            {
                bResult = true; // Already Encoded.
                OUT_sEncPassword = IN_sDecPassword; // Already Encoded.
            }
            else
            {
                int Offset;

                // Determine the single character (1-255) secret key we are going to use to minify the people's passwords.
                int key = DateTime.UtcNow.Millisecond % 256;

                if (key == 0)
                    key = 128;
                else if (key < 128 && key >= 32) // Adjust for encounter problem with epoch seed, when the solution is a control char.
                    key += 128;

                // The key is stored as key ^ 122. Example: key 2 gives 'x' (120), written
                // literally; key 200 gives 178, written as \178.
                chrNext = (char)(key ^ 122); // Just something to mask the off seed key.

                Offset = 0;

                // Braces are escaped for the key character but not in the password loop, and
                // IN_bAlwaysHex forces the escaped form for this character only.
                if (!IN_bAlwaysHex && chrNext > 0 && chrNext < 128 && !char.IsControl(chrNext) && chrNext != '<' && chrNext != '>' && chrNext != '\\' && chrNext != '"' && chrNext != '{' && chrNext != '}')
                    chrDump[Offset++] = chrNext;
                else
                {
                    chrZip = String.Format(@"\{0:d3}", (uint)chrNext).ToCharArray();
                    chrDump[Offset++] = chrZip[0];
                    chrDump[Offset++] = chrZip[1];
                    chrDump[Offset++] = chrZip[2];
                    chrDump[Offset++] = chrZip[3];
                }

                iLength = IN_sDecPassword.Length;

                // First character is the seed key, number 1 to 255.

                for (p = 0; p < iLength; p++)
                {
                    // XOR with the same key is its own inverse, which DecodePassword relies on.
                    // Example with key 2: "ab" becomes "c`", so the result is "{xc`}".
                    chrNext = (char)(IN_sDecPassword[p] ^ key); // Mix up the key bit patterns (one to one transformation).

                    if (chrNext > 0 && chrNext < 128 && !char.IsControl(chrNext) && chrNext != '<' && chrNext != '>' && chrNext != '\\' && chrNext != '"')
                        chrDump[Offset++] = chrNext;
                    else
                    {
                        // Each escape takes four output slots: a backslash plus the value padded
                        // to three digits.
                        chrZip = String.Format(@"\{0:d3}", (uint)chrNext).ToCharArray();
                        chrDump[Offset++] = chrZip[0];
                        chrDump[Offset++] = chrZip[1];
                        chrDump[Offset++] = chrZip[2];
                        chrDump[Offset++] = chrZip[3];
                    }
                }
                OUT_sEncPassword = new string(chrDump, 0, Offset);

                // Offset is at least 1 because the key character is always written, so the braces
                // are always added.
                if (OUT_sEncPassword.Length > 0)
                    OUT_sEncPassword = String.Format("{{{0}}}", OUT_sEncPassword);

                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// Reverses EncodePassword: strips the braces, turns each backslash-digit escape back into
        /// one character, unmasks the key from the first character and XORs the rest with it. Null
        /// or empty input sets OUT_sDecPassword to null and returns true.
        /// </summary>
        public static bool DecodePassword(string IN_sEncPassword, ref string OUT_sDecPassword, bool bForced = false)
        {
            // Convert the password back to normal.

            bool bResult = false;
            char[] chrZip = new char[3];
            char[] chrBuffer = new char[1024];
            char[] chrDump = new char[1024];

            int p, q, iOffset = 0;
            int iLength = IN_sEncPassword == null ? 0 : IN_sEncPassword.Length;
            string text;

            if (iLength <= 0)
            {
                OUT_sDecPassword = null;
                bResult = true;
            }
            else
            {
                iLength = IN_sEncPassword.Length;

                // The Start must be { and the End }. In Between are the escaped and nonascii chars from the seeded key.

                if ((iLength >= 2) && (IN_sEncPassword[0] == '{') && (IN_sEncPassword[iLength - 1] == '}'))
                    text = IN_sEncPassword.Substring(1, iLength - 2); // Lose the { }
                else if (bForced)
                    text = IN_sEncPassword;
                else
                {
                    // Unbraced input is treated as plain text and returned unchanged unless
                    // bForced asks for it to be decoded anyway.
                    OUT_sDecPassword = IN_sEncPassword;
                    return true;
                }

                iLength = text.Length;

                q = 0;

                for (p = 0; p < iLength; p++)
                {
                    // Convert each escape sequence into its seeded key.

                    if (text[p] == '\\')
                    {
                        // A backslash must be followed by three digits inside the text; otherwise
                        // the method returns false with OUT_sDecPassword unchanged.
                        if ((p + 3 >= iLength) || !char.IsDigit(text[p + 1]) || !char.IsDigit(text[p + 2]) || !char.IsDigit(text[p + 3]))
                            return bResult;
                        chrZip[0] = text[p + 1];
                        chrZip[1] = text[p + 2];
                        chrZip[2] = text[p + 3];
                        uint val = (uint)Convert.ToInt32(new string(chrZip));
                        // Values of 256 or more cannot be one encoded character, so decoding stops
                        // with false.
                        if (val >= 256) // edge case: the encode saved > 255, or too many digits
                            return bResult;
                        chrBuffer[q] = (char)val;
                        p += 3;
                    }
                    else
                        chrBuffer[q] = text[p];
                    q++;
                }

                // When the body is a single character it can only be the key, so the result is an
                // empty string.
                if (iLength > 1)
                {
                    // First character is the seed key to unmix the real ansi chars.

                    ushort key = (ushort)(chrBuffer[0] ^ 122);

                    // The loop stops at the first '\0' in chrBuffer, relying on the buffer being
                    // zero-filled after position q. Example: body "xc`" gives key 120 ^ 122 = 2,
                    // then 'c' ^ 2 = 'a' and '`' ^ 2 = 'b', so "ab".
                    for (p = 0; chrBuffer[p + 1] != '\0'; p++)
                    {
                        chrDump[p] = (char)(chrBuffer[p + 1] ^ key);
                        iOffset++;
                    }
                }
                OUT_sDecPassword = new string(chrDump, 0, iOffset);

                bResult = true;
            }

            return bResult;
        }

        public static string EncryptOrDecryptPassword(string machine, string value, bool bEncrypt, string seed, bool bRaw)
        {
            // Forwards every argument unchanged to MyResolveAssembly and returns its result.
            return MyResolveAssembly.EncryptOrDecryptPassword(machine, value, bEncrypt, seed, bRaw);
        }
        #endregion

    }
}
