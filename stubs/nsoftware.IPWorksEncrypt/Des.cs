// Stand-in for the nsoftware IPWorks Encrypt Des component (library not served here): only the members that
// 122_MSGraphEmail calls to keep its cached token unreadable on disk. DES-CBC with PKCS#5 padding through
// System.Security.Cryptography. The callers set only KeyPassword, so key and IV both come from it alone:
// PKCS #5 v1.5 PBES1 (MD5 and DES-CBC) with no salt and one iteration, i.e. MD5(password) gives the key (bytes 0-7)
// and the IV (bytes 8-15). RuntimeLicense is kept as given: this stand-in has no licence of its own to check.
using System;
using System.Security.Cryptography;
using System.Text;

namespace nsoftware.IPWorksEncrypt
{
    public class Des : IDisposable
    {
        public string RuntimeLicense { get; set; }
        public string KeyPassword { get; set; }
        public byte[] InputMessageB { get; set; }
        public byte[] OutputMessageB { get; private set; }

        public string InputMessage
        {
            get { return InputMessageB == null ? null : Encoding.UTF8.GetString(InputMessageB); }
            set { InputMessageB = value == null ? null : Encoding.UTF8.GetBytes(value); }
        }

        public string OutputMessage
        {
            get { return OutputMessageB == null ? null : Encoding.UTF8.GetString(OutputMessageB); }
        }

        public void Encrypt()
        {
            using (DES des = CreateCipher())
                OutputMessageB = Transform(des.CreateEncryptor());
        }

        public void Decrypt()
        {
            using (DES des = CreateCipher())
                OutputMessageB = Transform(des.CreateDecryptor());
        }

        private DES CreateCipher()
        {
            byte[] derived;
            using (MD5 md5 = MD5.Create())
                derived = md5.ComputeHash(Encoding.UTF8.GetBytes(KeyPassword ?? string.Empty));
            DES des = DES.Create();
            des.Mode = CipherMode.CBC;
            des.Padding = PaddingMode.PKCS7;
            des.Key = Sub(derived, 0);
            des.IV = Sub(derived, 8);
            return des;
        }

        private static byte[] Sub(byte[] bytes, int offset)
        {
            byte[] part = new byte[8];
            Array.Copy(bytes, offset, part, 0, 8);
            return part;
        }

        private byte[] Transform(ICryptoTransform transform)
        {
            using (transform)
            {
                byte[] input = InputMessageB ?? new byte[0];
                return transform.TransformFinalBlock(input, 0, input.Length);
            }
        }

        public void Dispose()
        {
        }
    }
}
