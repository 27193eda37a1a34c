/*
 * Holds a product folder's file stamps with a checksum, and supplies two hashing helpers: a
 * table-driven CRC-32 over a file's bytes and an MD5 over a string's UTF-8 bytes. The CRC table is
 * built once, when the class is first used, and GetFileCrc streams the file through it in 64 KB
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PelvatraOmegaFileInfo
{
    // package.json of a product folder: the stamps of its files and the MD5 of their JSON list
    public partial class FileListInfo
    {
        public string checksum { get; set; }
        public List<FileStampInfo> infoList { get; set; } = new List<FileStampInfo>();

        /// <summary>
        /// Entry i is the CRC of the single byte i after eight shift-and-xor steps with the
        /// reflected CRC-32 polynomial 0xEDB88320, so GetFileCrc can fold in one byte per lookup.
        /// </summary>
        static readonly uint[] crcTable = CreateCrcTable();

        static uint[] CreateCrcTable()
        {
            uint[] table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[i] = c;
            }
            return table;
        }

        // CRC-32 of a file's content, 8 hex digits
        public static string GetFileCrc(string file)
        {
            // The register starts at all ones and is inverted at the end, as standard CRC-32 does;
            // an empty file therefore yields "00000000".
            uint crc = 0xFFFFFFFF;
            byte[] buffer = new byte[64 * 1024];
            // FileShare.ReadWrite lets the file be read while another process has it open for
            // writing.
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                int read;
                while ((read = fs.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < read; i++)
                    {
                        crc = crcTable[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
                    }
                }
            }
            return (crc ^ 0xFFFFFFFF).ToString("X8");
        }

        // MD5 of a string (UTF-8), 32 hex digits
        public static string CalculateStringMD5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Null text hashes as the empty string; the 16 hash bytes become 32 lowercase
                // digits, unlike the uppercase CRC text.
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? String.Empty));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
