/*
 * Reads text lines from a stream one byte at a time, with no read-ahead, so that after each line
 * the stream sits just past that line's newline. The constructor sets the code-unit width: 2 bytes
 * for either UTF-16 byte order, 4 for UTF-32, and 1 otherwise. When the stream is at position 0,
 * it also skips a matching preamble. ReadLine groups bytes into code units of that width, stops at
 * a unit that decodes to "\n", and decodes the rest. Close and Dispose reach the stream only when
 * bLeaveOpen is false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DrareVel
{
    public class UnbufferedStreamReader : TextReader
    {
        public UnbufferedStreamReader(Stream stream, Encoding encoding, bool bLeaveOpen = true)
        {
            s = stream;
            this.encoding = encoding;
            this.bLeaveOpen = bLeaveOpen;

            if ((encoding.EncodingName == Encoding.Unicode.EncodingName) || (encoding.EncodingName == Encoding.BigEndianUnicode.EncodingName)) bytesPerChar = 2;
            else if (encoding.EncodingName == Encoding.UTF32.EncodingName) bytesPerChar = 4;
            else bytesPerChar = 1;

            if (stream.Position == 0)
            {
                byte[] preamble = encoding.GetPreamble();
                byte[] head = new byte[preamble.Length];
                int n = stream.Read(head, 0, head.Length);
                // A short read or a mismatch rewinds to 0 so the head bytes are read as text. The
                // stream must therefore support Position and Seek.
                if (n != preamble.Length || !head.SequenceEqual(preamble)) stream.Seek(0, SeekOrigin.Begin);
            }
        }

        public override string ReadLine()
        {
            List<byte> line = new List<byte>();

            int byteRead = 0;
            byte[] ch = new byte[bytesPerChar];
            int n = 0;

            while((byteRead = Read()) != -1)
            {
                ch[n++] = (byte)byteRead;
                if (n < bytesPerChar) continue;
                n = 0;
                // Only a whole code unit is tested. With width 1, a lone byte of a multibyte UTF-8
                // character never decodes to "\n".
                if (encoding.GetString(ch) == "\n") break;
                line.AddRange(ch);
            }

            if(line.Count > 0)
            {
                if (bytesPerChar > 1)
                {
                    // Realigns to a unit boundary. With width 2 at position 7, one byte is read.
                    // At position 8 the count is 2, which is not below the width, so nothing is
                    // read.
                    long dummyBytesToRead = bytesPerChar - (s.Position % bytesPerChar);
                    if (dummyBytesToRead < bytesPerChar) for (long i = dummyBytesToRead; i > 0; i--) Read();

                    int remainder = line.Count % bytesPerChar;
                    if (remainder > 0) line = line.Take(line.Count - remainder).ToList();
                }
                
                // Trimming removes a trailing "\r" from CRLF endings.
                return encoding.GetString(line.ToArray()).Trim(new char[] { '\r', '\n' });
            }
            else
            {
                // An empty line gives an empty string, but an empty read at end of stream gives
                // null.
                if (byteRead != -1) return string.Empty;
                else return null;
            }
        }

        public override int Read()
        {
            return s.ReadByte();
        }

        public override void Close()
        {
            if (!bLeaveOpen) s.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (!bLeaveOpen) s.Dispose();
        }
        
        Stream s;

        Encoding encoding;

        bool bLeaveOpen;

        int bytesPerChar;
    }
}
