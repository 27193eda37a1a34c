// Stand-in for the nsoftware IPWorks Encrypt Hash component (library not served here): only the members that
// 035_DrasaRex calls. The digest is computed by System.Security.Cryptography and returned hex-encoded.
// RuntimeLicense is kept as given: this stand-in has no licence of its own to check.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace nsoftware.IPWorksEncrypt
{
    public enum HashAlgorithms { halgSHA1, halgSHA256, halgSHA384, halgSHA512, halgMD5 }

    public class Hash : IDisposable
    {
        public string RuntimeLicense { get; set; }
        public HashAlgorithms Algorithm { get; set; }
        public byte[] InputMessageB { get; set; }
        public string InputFile { get; set; }
        public string HashValue { get; private set; }

        public void ComputeHash()
        {
            using (HashAlgorithm algorithm = Create(Algorithm))
            {
                byte[] digest;
                if (!String.IsNullOrEmpty(InputFile))
                {
                    using (FileStream stream = File.OpenRead(InputFile))
                        digest = algorithm.ComputeHash(stream);
                }
                else
                    digest = algorithm.ComputeHash(InputMessageB ?? new byte[0]);

                var sb = new StringBuilder(digest.Length * 2);
                foreach (byte b in digest)
                    sb.Append(b.ToString("x2"));
                HashValue = sb.ToString();
            }
        }

        private static HashAlgorithm Create(HashAlgorithms algorithm)
        {
            switch (algorithm)
            {
                case HashAlgorithms.halgMD5: return MD5.Create();
                case HashAlgorithms.halgSHA1: return SHA1.Create();
                case HashAlgorithms.halgSHA256: return SHA256.Create();
                case HashAlgorithms.halgSHA384: return SHA384.Create();
                case HashAlgorithms.halgSHA512: return SHA512.Create();
                default: throw new NotSupportedException("Hash algorithm " + algorithm + " is not supported");
            }
        }

        public void Dispose()
        {
        }
    }
}
