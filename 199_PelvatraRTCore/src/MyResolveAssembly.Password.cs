using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PelvatraRTCore
{
    public static partial class MyResolveAssembly
    {
        // Marks a stored value as encrypted (not raw), so that a plain value read from a setting passes decryption unchanged.
        private const string EncryptedPrefix = "{ENC}";
        private const string DefaultSeed = "PelvatraRTCore";
        private static readonly byte[] KeySalt = Encoding.UTF8.GetBytes("PelvatraRTCore.MyResolveAssembly");

        /// <summary>
        /// Encrypts (bEncrypt) or decrypts a password with AES; the key comes from the seed and the machine (or logon) name,
        /// so a value decrypts only with the same pair. bRaw: the result is the bare Base64 text, without the {ENC} mark,
        /// and decryption then insists on encrypted input. Null or empty values pass unchanged.
        /// </summary>
        public static string EncryptOrDecryptPassword(string machine, string value, bool bEncrypt, string seed, bool bRaw)
        {
            if (String.IsNullOrEmpty(value))
                return value;

            using (var aes = Aes.Create())
            using (var derive = new Rfc2898DeriveBytes((seed ?? DefaultSeed) + "|" + (machine ?? String.Empty).ToUpperInvariant(), KeySalt, 1000))
            {
                aes.Key = derive.GetBytes(32);

                if (bEncrypt)
                {
                    if (!bRaw && value.StartsWith(EncryptedPrefix, StringComparison.Ordinal))
                        return value; // already encrypted

                    aes.GenerateIV();
                    using (var stream = new MemoryStream())
                    {
                        stream.Write(aes.IV, 0, aes.IV.Length);
                        using (var crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            byte[] plain = Encoding.UTF8.GetBytes(value);
                            crypto.Write(plain, 0, plain.Length);
                        }
                        string text = Convert.ToBase64String(stream.ToArray());
                        return bRaw ? text : EncryptedPrefix + text;
                    }
                }

                string data = value;
                if (!bRaw)
                {
                    if (!value.StartsWith(EncryptedPrefix, StringComparison.Ordinal))
                        return value; // a plain password
                    data = value.Substring(EncryptedPrefix.Length);
                }

                byte[] cipher = Convert.FromBase64String(data);
                byte[] iv = new byte[aes.BlockSize / 8];
                if (cipher.Length <= iv.Length)
                    throw new CryptographicException("Encrypted password is too short");
                Buffer.BlockCopy(cipher, 0, iv, 0, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(cipher, iv.Length, cipher.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
