/*
 * Drives a GSM modem over a serial line with AT commands. InitializeSMS opens the port, or the
 * device file directly when opening the port fails, and switches the modem to echo-off text mode.
 * SendSMS submits one message. ReadSMS lists stored messages, hands them to the callback and
 * deletes those the callback asks to drop. Each exchange goes through Command and WaitResult,
 * which write a line and collect the reply up to a final result code, a prompt or a deadline.
 * Reads run on a background task, so a blocking read can be bounded by the time left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DrareVel;

namespace ArgentSMS
{
    /// <summary>A GSM modem on a serial port, driven by AT commands in text mode (AT+CMGF=1).</summary>
    public class rawSMS : SMS, IDisposable
    {
        /// <summary>
        /// Ctrl-Z ends the message text after the "&gt; " prompt of AT+CMGS.
        /// </summary>
        private const char CtrlZ = (char)26;
        /// <summary>
        /// Null when the device was opened as files instead, which tells Dispose what to release.
        /// </summary>
        private SerialPort port;
        // The port's stream, or the device opened as a file where it has no modem-control lines (a pty)
        private Stream stream;
        /// <summary>
        /// The same stream as stream on a serial port, or a separate write-only file handle on the
        /// direct path.
        /// </summary>
        private Stream output;
        private string portName;
        /// <summary>
        /// Filled by the one background read at a time, then decoded by Read.
        /// </summary>
        private readonly byte[] buffer = new byte[1024];
        /// <summary>
        /// A read that outlived its wait; it is kept so the next Read takes its bytes instead of
        /// starting a second read into the same buffer.
        /// </summary>
        private Task<int> pendingRead;

        /// <summary>
        /// Milliseconds per command reply; also copied into the port's WriteTimeout when the port
        /// is opened.
        /// </summary>
        public int CommandTimeout { get; set; } = 10000;
        /// <summary>
        /// Milliseconds to wait for the network to confirm a submitted message, longer than an
        /// ordinary command.
        /// </summary>
        public int SendTimeout { get; set; } = 60000;

        public override bool InitializeSMS(GSMConfig config, BadSMSNotify notify)
        {
            // base returns false for a null config, and the || short-circuit then keeps
            // config.IsComPortConfigured from running on null.
            if (!base.InitializeSMS(config, notify) || !config.IsComPortConfigured())
                return Fail(config?.Port, "No COM port configured", 0);
            try
            {
                portName = config.Port;
                try
                {
                    // 9600 baud is the default when BaudRate is unset. The 200 ms ReadTimeout
                    // keeps each port read short, so a silent modem yields 0 bytes and not a hang.
                    port = new SerialPort(config.Port, config.BaudRate ?? 9600, Parity.None, 8, StopBits.One)
                    {
                        Handshake = Handshake.None,
                        DtrEnable = true,
                        RtsEnable = true,
                        ReadTimeout = 200,
                        WriteTimeout = CommandTimeout
                    };
                    port.Open();
                    stream = output = port.BaseStream;
                }
                catch (IOException) when (File.Exists(config.Port))
                {
                    // Mono's SerialPort fails to set DTR/RTS on a tty without modem-control lines: talk to the device directly
                    port.Dispose();
                    // Clearing port switches Dispose to closing the two file streams.
                    port = null;
                    // A buffer size of 1 keeps bytes from waiting in a FileStream buffer between
                    // the modem and the AT exchange.
                    stream = new FileStream(config.Port, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
                    output = new FileStream(config.Port, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
                }

                string response;
                // AT checks the modem answers, ATE0 stops it echoing commands back into replies,
                // and AT+CMGF=1 selects the text mode that the rest of the class parses.
                foreach (string cmd in new[] { "AT", "ATE0", "AT+CMGF=1" })
                {
                    if (!Command(cmd, out response))
                    {
                        // The device is released before failing, so a later InitializeSMS can open
                        // it again.
                        Dispose();
                        return Fail(config.Port, $"Modem refused {cmd}: {response.Trim()}", ErrorCode(response));
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Dispose();
                return Fail(config.Port, "Failed to open the modem: " + ex.Message, -1);
            }
        }

        public override bool SendSMS(string phone, string message)
        {
            try
            {
                string response;
                // The modem answers a valid recipient with the "> " prompt rather than OK, so the
                // prompt counts as success here.
                if (!Command($"AT+CMGS=\"{phone}\"", out response, "> "))
                    return Fail(portName, $"Modem refused the recipient {phone}: {response.Trim()}", ErrorCode(response));

                // Encoding.ASCII turns any non-ASCII character of the message into '?'.
                Write(message + CtrlZ);
                if (!WaitResult(out response, null, SendTimeout))
                    return Fail(portName, $"Failed to send SMS to {phone}: {response.Trim()}", ErrorCode(response));
                return true;
            }
            catch (Exception ex)
            {
                return Fail(portName, "Failed to send SMS: " + ex.Message, -1);
            }
        }

        public override bool ReadSMS(ProcessSMSCallback callback, object data, bool bReceivedOnly, ref int processed, ref int failed, bool bUnreadOnly)
        {
            try
            {
                string response;
                // REC UNREAD lists only messages not yet read, and ALL includes read and stored
                // ones.
                if (!Command(bUnreadOnly ? "AT+CMGL=\"REC UNREAD\"" : "AT+CMGL=\"ALL\"", out response))
                    return Fail(portName, "Failed to list SMS messages: " + response.Trim(), ErrorCode(response));

                // +CMGL: <index>,"<status>","<sender>",[<alpha>],"<time>" followed by the text lines
                var messages = new List<Tuple<string, string, string, StringBuilder>>();
                foreach (string line in response.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None))
                {
                    // For a header such as +CMGL: 3,"REC READ","+123",,"…", the groups give index
                    // 3, status REC READ and sender +123.
                    Match m = Regex.Match(line, @"^\+CMGL:\s*(\d+),""([^""]*)"",""([^""]*)""");
                    if (m.Success)
                        messages.Add(Tuple.Create(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, new StringBuilder()));
                    else if (messages.Count > 0 && line.Trim() != "OK")
                        messages[messages.Count - 1].Item4.AppendLine(line);
                }

                foreach (var msg in messages)
                {
                    // Received messages have a status beginning with REC; stored outgoing ones
                    // (STO…) are skipped uncounted when bReceivedOnly is set.
                    if (bReceivedOnly && !msg.Item2.StartsWith("REC"))
                        continue;
                    bool bShouldDelete;
                    if (!callback(msg.Item3, msg.Item4.ToString().Trim(), data, out bShouldDelete))
                    {
                        // A refused message is never deleted, whatever bShouldDelete says.
                        failed++;
                        continue;
                    }
                    processed++;
                    // The modem's own index deletes the message; a failed delete counts as failed
                    // even though processed was already raised.
                    if (bShouldDelete && !Command("AT+CMGD=" + msg.Item1, out response))
                    {
                        log.WarnFormat("Failed to delete SMS {0}: {1}", msg.Item1, response.Trim());
                        failed++;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return Fail(portName, "Failed to read SMS messages: " + ex.Message, -1);
            }
        }

        private bool Command(string cmd, out string response, string prompt = null)
        {
            Write(cmd + "\r");
            return WaitResult(out response, prompt, CommandTimeout);
        }

        // Reads until the final result code (OK, ERROR, +CMS/+CME ERROR) or the prompt
        private bool WaitResult(out string response, string prompt, int timeout)
        {
            StringBuilder sb = new StringBuilder();
            DateTime until = DateTime.Now.AddMilliseconds(timeout);
            while (DateTime.Now < until)
            {
                // Each read waits only for the time left, never less than 1 ms, so the loop ends
                // close to the deadline.
                sb.Append(Read((int)Math.Max(1, (until - DateTime.Now).TotalMilliseconds)));

                response = sb.ToString();
                if (prompt != null && response.Contains(prompt))
                    return true;
                // The result code must end the reply, so "\r\n+CMGS: 12\r\n\r\nOK\r\n" succeeds
                // only once the final OK has arrived.
                if (Regex.IsMatch(response, @"(^|[\r\n])OK\r?\n?$"))
                    return true;
                // "\r\n+CMS ERROR: 500\r\n" ends the wait as a failure, and ErrorCode then
                // extracts 500.
                if (Regex.IsMatch(response, @"(^|[\r\n])(ERROR|\+CM[ES] ERROR:[^\r\n]*)\r?\n?$"))
                    return false;
            }
            response = sb.ToString() + " (no answer from modem)";
            return false;
        }

        private void Write(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            output.Write(bytes, 0, bytes.Length);
            output.Flush();
        }

        // What the modem has sent within the wait; a read still pending is taken up by the next call
        private string Read(int wait)
        {
            if (pendingRead == null)
            {
                pendingRead = Task.Run(() =>
                {
                    try { return stream.Read(buffer, 0, buffer.Length); }
                    catch (TimeoutException) { return 0; }
                });
            }
            // On timeout the task stays pending and the call returns nothing, so no data read
            // later is lost.
            if (!pendingRead.Wait(wait))
                return string.Empty;
            int n = pendingRead.Result;
            pendingRead = null;
            return Encoding.ASCII.GetString(buffer, 0, n);
        }

        private static int ErrorCode(string response)
        {
            Match m = Regex.Match(response ?? string.Empty, @"\+CM[ES] ERROR:\s*(\d+)");
            // -1 stands for a reply without a numeric +CME or +CMS code, such as a plain ERROR or
            // a timeout.
            return m.Success ? int.Parse(m.Groups[1].Value) : -1;
        }

        public void Dispose()
        {
            // On a serial port, stream and output are the port's BaseStream, so disposing the port
            // releases them.
            if (port != null)
            {
                if (port.IsOpen)
                    port.Close();
                port.Dispose();
                port = null;
            }
            else
            {
                stream?.Dispose();
                output?.Dispose();
            }
            stream = output = null;
            // A read still running is abandoned rather than awaited.
            pendingRead = null;
        }
    }
}
