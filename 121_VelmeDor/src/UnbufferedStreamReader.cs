/*
 * Reads text line by line from a stream one byte per ReadByte call, with no read-ahead, so after
 * ReadLine the stream sits just past the newline. The constructor fixes a character width from the
 * encoding. ReadLine groups bytes into characters of that width, stops at a decoded "\n", realigns
 * the stream to a character boundary, then decodes the collected bytes. Only ReadLine, Read() and
 * closing work, and the stream is closed only when bLeaveOpen is false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace VelmeDor
{
    class UnbufferedStreamReader : TextReader
    {
        private Stream s;
        private System.Text.Encoding encoding;
        private bool bLeaveOpen;
        private int bytesPerChar;

        public UnbufferedStreamReader(Stream stream, System.Text.Encoding encoding, bool bLeaveOpen = true)
        {
            this.s = stream;
            this.encoding = encoding;
            this.bLeaveOpen = bLeaveOpen;
            
            // determine the number of bytes per character for the supported encodings
            if(encoding.EncodingName == System.Text.Encoding.Unicode.EncodingName || encoding.EncodingName == System.Text.Encoding.BigEndianUnicode.EncodingName)
            {
                bytesPerChar = 2;
                return;
            }
            if(encoding.EncodingName == System.Text.Encoding.UTF32.EncodingName)
            {
                bytesPerChar = 4;
                return;
            }
            // Every other encoding, UTF-8 included, is read one byte at a time.
            bytesPerChar = 1;
            return;
        }

        public override string ReadLine()
        {
            List<byte> bytes = new List<byte>();

            byte[] ch = new byte[bytesPerChar];
            int n = 0;
            // Stays true only when the very first Read hits end of stream, so a last line without
            // a newline is still returned.
            bool eof = true;
            int b;
            while ((b = Read()) != -1)
            {
                eof = false;
                ch[n++] = (byte)b;
                if (n < bytesPerChar)
                    continue;
                n = 0;
                // The newline character is compared as a whole decoded unit and is not added to
                // bytes.
                if (encoding.GetString(ch) == "\n")
                    break;
                bytes.AddRange(ch);
            }

            if (!eof)
            {
                if (bytesPerChar > 1)
                {
                    // It's encoded in a multi-byte format, make sure we have full chars
                    long fixSeek = bytesPerChar - (s.Position % bytesPerChar);
                    if (fixSeek < bytesPerChar)
                    {
                        while (fixSeek > 0)
                        {
                            Read();
                            fixSeek--;
                        }
                    }
                    int remainingBytes = bytes.Count % bytesPerChar;
                    if (remainingBytes > 0)
                        bytes = bytes.Take(bytes.Count - remainingBytes).ToList();
                }

                // Trimming '\r' makes CRLF-terminated lines come back without the carriage return.
                return encoding.GetString(bytes.ToArray()).TrimEnd(new char[] { '\r' });
            }
            else
            {
                return null;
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
            if(!bLeaveOpen)
                s.Dispose();
        }

        #region Methods that should never be used

        /// <summary>
        /// Each of these throws NotImplementedException on every call, so callers must stick to
        /// ReadLine and the single-character Read.
        /// </summary>
        public override int Peek()
        {
            throw new NotImplementedException();
        }

        public override int Read(char[] buffer, int index, int count)
        {
            throw new NotImplementedException();
        }

        public override int ReadBlock(char[] buffer, int index, int count)
        {
            throw new NotImplementedException();
        }

        public override string ReadToEnd()
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
