/*
 * Computes a reflected, table-driven 64-bit CRC either incrementally through HashAlgorithm, where
 * Initialize resets to the seed, HashCore folds each block and HashFinal emits the value, or
 * through the protected static helpers.
 */
using System;
using System.Security.Cryptography;

namespace DrareVel
{
    /// <summary>
    /// Table-driven reflected CRC-64 for a given polynomial (base of Crc64Iso): usable as a HashAlgorithm or through the
    /// static CreateTable/CalculateHash helpers. The hash bytes are the CRC value in big-endian order.
    /// </summary>
    public class Crc64 : HashAlgorithm
    {
        private readonly ulong seed;
        private readonly ulong[] table;
        private ulong hash;

        public Crc64(ulong polynomial)
            : this(polynomial, 0) { }

        public Crc64(ulong polynomial, ulong seed)
        {
            this.seed = seed;
            // The table is built once per instance and reused by every HashCore call.
            table = CreateTable(polynomial);
            HashSizeValue = 64;
            // Without this call the first block would start from 0 instead of the seed.
            Initialize();
        }

        public override void Initialize()
        {
            hash = seed;
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            hash = CalculateHash(hash, table, array, ibStart, cbSize);
        }

        protected override byte[] HashFinal()
        {
            byte[] result = BitConverter.GetBytes(hash);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(result);
            return result;
        }

        protected static ulong CalculateHash(ulong seed, ulong[] table, byte[] buffer, int start, int size)
        {
            ulong crc = seed;
            for (int i = start; i < start + size; i++)
                crc = (crc >> 8) ^ table[(buffer[i] ^ crc) & 0xff];
            return crc;
        }

        protected static ulong[] CreateTable(ulong polynomial)
        {
            var createTable = new ulong[256];
            for (int i = 0; i < 256; ++i)
            {
                ulong entry = (ulong)i;
                for (int j = 0; j < 8; ++j)
                    entry = (entry & 1) == 1 ? (entry >> 1) ^ polynomial : entry >> 1;
                createTable[i] = entry;
            }
            return createTable;
        }
    }
}
