// Stand-in for a GSM modem, for runs on this machine: answers the text-mode AT commands of an SMS modem on one end of a
// serial pair (socat -d -d pty,raw,echo=0 pty,raw,echo=0) and prints the command stream it receives.
// AT, ATE0/ATE1, AT+CMGF=1 -> OK; AT+CMGS="<number>" -> "> ", then the text up to Ctrl-Z -> +CMGS: <n> OK;
// AT+CMGL="ALL"|"REC UNREAD"|... -> the inbox; AT+CMGD=<i> -> deletes; anything else -> ERROR.
// The inbox is read from a file of lines "<sender>|<text>" given as the second argument.
// Usage: GsmModemStandIn.exe <device, e.g. /dev/pts/5> [inbox file]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GsmModemStandIn
{
    static class Program
    {
        // The pty end, opened as a file: Mono's SerialPort cannot open a tty without modem-control lines
        static FileStream port, output;
        static bool echo = true;

        static void Main(string[] args)
        {
            var inbox = new SortedDictionary<int, Tuple<string, string, string>>();
            if (args.Length > 1 && File.Exists(args[1]))
            {
                foreach (string line in File.ReadAllLines(args[1]).Where(l => l.Contains("|")))
                    inbox[inbox.Count + 1] = Tuple.Create("REC UNREAD", line.Substring(0, line.IndexOf('|')), line.Substring(line.IndexOf('|') + 1));
            }
            int sent = 0;
            port = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            output = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            Console.WriteLine($"GSM modem stand-in on {args[0]}, {inbox.Count} message(s) in the inbox");
            StringBuilder line2 = new StringBuilder();
            while (true)
            {
                char c = ReadChar();
                if (echo) Write(c.ToString());
                if (c != '\r') { if (c != '\n') line2.Append(c); continue; }
                string cmd = line2.ToString().Trim();
                line2.Clear();
                if (cmd.Length == 0) continue;
                Console.WriteLine("<< " + cmd);
                Match m;
                string upper = cmd.ToUpper();
                if (upper == "AT" || upper == "AT+CMGF=1") Reply("OK");
                else if (upper == "ATE0" || upper == "ATE1") { echo = upper == "ATE1"; Reply("OK"); }
                else if ((m = Regex.Match(cmd, @"^AT\+CMGS=""([^""]+)""$", RegexOptions.IgnoreCase)).Success)
                {
                    Write("\r\n> ");
                    StringBuilder text = new StringBuilder();
                    for (char t = ReadChar(); t != (char)26; t = ReadChar()) text.Append(t);
                    Console.WriteLine($"<< [SMS to {m.Groups[1].Value}] {text}");
                    Reply("+CMGS: " + (++sent), "", "OK");
                }
                else if ((m = Regex.Match(cmd, @"^AT\+CMGL=""([^""]+)""$", RegexOptions.IgnoreCase)).Success)
                {
                    var lines = new List<string>();
                    foreach (var msg in inbox.Where(i => m.Groups[1].Value.ToUpper() == "ALL" || i.Value.Item1 == m.Groups[1].Value.ToUpper()).ToList())
                    {
                        lines.Add($"+CMGL: {msg.Key},\"{msg.Value.Item1}\",\"{msg.Value.Item2}\",,\"{DateTime.Now:yy/MM/dd,HH:mm:ss}+00\"");
                        lines.Add(msg.Value.Item3);
                        inbox[msg.Key] = Tuple.Create("REC READ", msg.Value.Item2, msg.Value.Item3);
                    }
                    lines.Add("");
                    lines.Add("OK");
                    Reply(lines.ToArray());
                }
                else if ((m = Regex.Match(cmd, @"^AT\+CMGD=(\d+)$", RegexOptions.IgnoreCase)).Success)
                {
                    if (inbox.Remove(int.Parse(m.Groups[1].Value))) Reply("OK"); else Reply("+CMS ERROR: 321");
                }
                else Reply("ERROR");
            }
        }

        static char ReadChar()
        {
            int b = port.ReadByte();
            if (b < 0) Environment.Exit(0);
            return (char)b;
        }

        static void Write(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            output.Write(bytes, 0, bytes.Length);
            output.Flush();
        }

        static void Reply(params string[] lines)
        {
            foreach (string l in lines) Console.WriteLine(">> " + l);
            Write("\r\n" + string.Join("\r\n", lines) + "\r\n");
        }
    }
}
