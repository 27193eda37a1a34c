using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using DrareVel;

namespace ArgentSMS
{
    /// <summary>A GSM modem on a serial port, driven by AT commands in text mode (AT+CMGF=1).</summary>
    public class rawSMS : SMS, IDisposable
    {
        private const char CtrlZ = (char)26;
        private SerialPort port;

        public int CommandTimeout { get; set; } = 10000;
        public int SendTimeout { get; set; } = 60000;

        public override bool InitializeSMS(GSMConfig config, BadSMSNotify notify)
        {
            if (!base.InitializeSMS(config, notify) || !config.IsComPortConfigured())
                return Fail(config?.Port, "No COM port configured", 0);
            try
            {
                port = new SerialPort(config.Port, config.BaudRate ?? 9600, Parity.None, 8, StopBits.One)
                {
                    Handshake = Handshake.None,
                    DtrEnable = true,
                    RtsEnable = true,
                    WriteTimeout = CommandTimeout,
                    Encoding = Encoding.ASCII
                };
                port.Open();

                string response;
                foreach (string cmd in new[] { "AT", "ATE0", "AT+CMGF=1" })
                {
                    if (!Command(cmd, out response))
                        return Fail(config.Port, $"Modem refused {cmd}: {response.Trim()}", ErrorCode(response));
                }
                return true;
            }
            catch (Exception ex)
            {
                return Fail(config.Port, "Failed to open the modem: " + ex.Message, -1);
            }
        }

        public override bool SendSMS(string phone, string message)
        {
            try
            {
                string response;
                if (!Command($"AT+CMGS=\"{phone}\"", out response, "> "))
                    return Fail(port.PortName, $"Modem refused the recipient {phone}: {response.Trim()}", ErrorCode(response));

                port.Write(message + CtrlZ);
                if (!WaitResult(out response, null, SendTimeout))
                    return Fail(port.PortName, $"Failed to send SMS to {phone}: {response.Trim()}", ErrorCode(response));
                return true;
            }
            catch (Exception ex)
            {
                return Fail(port?.PortName, "Failed to send SMS: " + ex.Message, -1);
            }
        }

        public override bool ReadSMS(ProcessSMSCallback callback, object data, bool bReceivedOnly, ref int processed, ref int failed, bool bUnreadOnly)
        {
            try
            {
                string response;
                if (!Command(bUnreadOnly ? "AT+CMGL=\"REC UNREAD\"" : "AT+CMGL=\"ALL\"", out response))
                    return Fail(port.PortName, "Failed to list SMS messages: " + response.Trim(), ErrorCode(response));

                // +CMGL: <index>,"<status>","<sender>",[<alpha>],"<time>" followed by the text lines
                var messages = new List<Tuple<string, string, string, StringBuilder>>();
                foreach (string line in response.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None))
                {
                    Match m = Regex.Match(line, @"^\+CMGL:\s*(\d+),""([^""]*)"",""([^""]*)""");
                    if (m.Success)
                        messages.Add(Tuple.Create(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, new StringBuilder()));
                    else if (messages.Count > 0 && line.Trim() != "OK")
                        messages[messages.Count - 1].Item4.AppendLine(line);
                }

                foreach (var msg in messages)
                {
                    if (bReceivedOnly && !msg.Item2.StartsWith("REC"))
                        continue;
                    bool bShouldDelete;
                    if (!callback(msg.Item3, msg.Item4.ToString().Trim(), data, out bShouldDelete))
                    {
                        failed++;
                        continue;
                    }
                    processed++;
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
                return Fail(port?.PortName, "Failed to read SMS messages: " + ex.Message, -1);
            }
        }

        private bool Command(string cmd, out string response, string prompt = null)
        {
            port.DiscardInBuffer();
            port.Write(cmd + "\r");
            return WaitResult(out response, prompt, CommandTimeout);
        }

        // Reads until the final result code (OK, ERROR, +CMS/+CME ERROR) or the prompt
        private bool WaitResult(out string response, string prompt, int timeout)
        {
            StringBuilder sb = new StringBuilder();
            DateTime until = DateTime.Now.AddMilliseconds(timeout);
            while (DateTime.Now < until)
            {
                if (port.BytesToRead > 0)
                    sb.Append(port.ReadExisting());
                else
                    Thread.Sleep(20);

                response = sb.ToString();
                if (prompt != null && response.Contains(prompt))
                    return true;
                if (Regex.IsMatch(response, @"(^|[\r\n])OK\r?\n?$"))
                    return true;
                if (Regex.IsMatch(response, @"(^|[\r\n])(ERROR|\+CM[ES] ERROR:[^\r\n]*)\r?\n?$"))
                    return false;
            }
            response = sb.ToString() + " (no answer from modem)";
            return false;
        }

        private static int ErrorCode(string response)
        {
            Match m = Regex.Match(response ?? string.Empty, @"\+CM[ES] ERROR:\s*(\d+)");
            return m.Success ? int.Parse(m.Groups[1].Value) : -1;
        }

        public void Dispose()
        {
            if (port != null)
            {
                if (port.IsOpen)
                    port.Close();
                port.Dispose();
                port = null;
            }
        }
    }
}
