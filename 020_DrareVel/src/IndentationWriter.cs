/*
 * Buffers text written through the TextWriter API, word-wraps it, and on Finish passes it to an
 * inner writer with every continuation line padded by a computed indentation. Write splits text on
 * line breaks, wraps each line to LineWidth and stores the pieces. SetIndentation adds the lengths
 * of everything buffered so far to the padding width. The order matters: write the prefix, call
 * SetIndentation, write the body, then call Finish, so that wrapped lines line up under the start
 * of the body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace DrareVel
{
    public class IndentationWriter : TextWriter
    {
        private TextWriter writer;
        private List<string> lines = new List<string>();
        private int indentation;
        /// <summary>
        /// Shared by all instances; Write uses whatever value is current when it is called.
        /// </summary>
        public static int LineWidth { get; set; } = 170;

        public IndentationWriter(TextWriter writer)
        {
            this.writer = writer;
        }
        public override Encoding Encoding { get { return writer.Encoding; } }

        /// <summary>
        /// Short lines pass through untouched. Longer ones are cut at the last space, tab or
        /// punctuation within maxLength; the punctuation is kept and trailing blanks are trimmed.
        /// With maxLength 10, "hello world foo" gives "hello" and "world foo". With no break
        /// character, "abcdefghijkl" is cut hard into "abcdefghij" and "kl".
        /// </summary>
        private string[] WrapLine(string me, int maxLength)
        {
            List<string> result = new List<string>();
            const char splitch = ' ';
            char[] splitchars = new char[] { splitch, '\t' };
            if (me.Length <= maxLength)
            {
                result.Add(me);
                return result.ToArray();
            }

            me = me.TrimEnd(splitchars);
            string remainder = me;

            while (remainder.Length > 0)
            {
                if (remainder.Length <= maxLength)
                {
                    result.Add(remainder);
                    break;
                }

                string maxedString = remainder.Substring(0, maxLength);
                int idxChar
                    = maxedString.LastIndexOfAny(new char[] { ' ', ',', '.', '?', '!', ':', ';', '-', '\t' });

                if (idxChar >= 0)
                {
                    // don't want to pick up any spaces at the end of the string
                    result.Add(maxedString.Substring(0, idxChar + 1).TrimEnd(splitchars));
                    remainder = remainder.Substring(idxChar + 1);
                }
                else
                {
                    result.Add(maxedString);
                    remainder = remainder.Substring(maxLength);
                }
            }
            return result.ToArray();
        }
        public override void Write(string value)
        {
            // Both "\r\n" and "\n" count as breaks, so the trailing newline added by WriteLine
            // leaves an empty last element that still produces a line break.
            string[] values = value.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            List<string> wrapped = new List<string>();
            foreach(string v in values)
            {
                string[] wrappedlines = WrapLine(v, LineWidth);
                wrapped.AddRange(wrappedlines);
            }
            
            string[] wrappedLinesArray = wrapped.ToArray();
            for (int i = 0; i < wrappedLinesArray.Length; i++)
            {
                if (i > 0)
                {
                    wrappedLinesArray[i] = Environment.NewLine + wrappedLinesArray[i];
                }
            }
            lines.AddRange(wrappedLinesArray);
        }
        /// <summary>
        /// Indentation gets set after the last line has been added. This is because indentation
        /// from the %date ... %indentation get known.
        /// </summary>
        public void Finish()
        {
            for (int i = 0; i < lines.Count; i++)
            {
                string s = lines[i];
                // The final entry is not padded, so a trailing newline from WriteLine is not
                // followed by indentation spaces.
                if (i < lines.Count - 1)
                {
                    s = lines[i].Replace(Environment.NewLine, Environment.NewLine + new string(' ', indentation));
                }
                writer.Write(s);
            }
            lines.Clear();
        }

        public override void WriteLine(string value)
        {
            Write(value + Environment.NewLine);
        }

        /// <summary>
        /// Each call adds to the existing width, and Finish does not reset it.
        /// </summary>
        public void SetIndentation()
        {
            // offset message by rendered length of prior patterns
            foreach (string s in lines)
            {
                indentation += s.Length;
            }
        }
    }
}
