/*
 * Sends SMS and WhatsApp messages by posting form data to the Twilio Messages endpoint with the
 * account SID and token from GSMConfig. InitializeSMS stores the config and the notifier. SendSMS
 * and SendWhatsAppSMS differ only in the To and From values they pass to Send. Send blocks on the
 * HTTP call and turns a refusal into Twilio's error text and code where the reply carries them.
 * Each failure goes through Fail, which sets errorMessage, logs the error and calls the notifier.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using DrareVel;
using log4net;
using Newtonsoft.Json.Linq;

namespace ArgentSMS
{
    /// <summary>Sends SMS and WhatsApp messages through the Twilio REST API (POST .../Accounts/{sid}/Messages.json).</summary>
    public class TwilioSMS
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public const string DefaultUrl = "https://api.twilio.com";

        private GSMConfig config;
        private BadSMSNotify notify;

        // WhatsApp sender of a Twilio sandbox; empty: the configured Twilio number
        public string twilioSandboxPhoneNumber;
        public string errorMessage { get; private set; } = string.Empty;

        public bool InitializeSMS(GSMConfig config, BadSMSNotify notify)
        {
            this.config = config;
            this.notify = notify;
            // True only when a config exists and reports Twilio as configured. Send repeats this
            // check, so sending without a successful call here fails with code 0.
            return config?.IsTwilioConfigured() == true;
        }

        public bool SendSMS(string phone, string message)
        {
            return Send(phone, config?.Twilio_PhoneNumber, message);
        }

        public bool SendWhatsAppSMS(string phone, string message)
        {
            string from = string.IsNullOrEmpty(twilioSandboxPhoneNumber) ? config?.Twilio_PhoneNumber : twilioSandboxPhoneNumber;
            // Both ends carry the whatsapp: prefix, and the sandbox sender, when set, replaces the
            // configured number only here.
            return Send("whatsapp:" + phone, "whatsapp:" + from, message);
        }

        private bool Send(string to, string from, string body)
        {
            errorMessage = string.Empty;
            try
            {
                if (config?.IsTwilioConfigured() != true)
                    return Fail("Twilio is not configured", 0);

                // The OR adds TLS 1.2 to the process-wide protocol set without removing the
                // protocols already enabled.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                // A trailing slash is cut so that joining it with the path below gives no doubled
                // slash.
                string baseUrl = (string.IsNullOrEmpty(config.Twilio_Url) ? DefaultUrl : config.Twilio_Url).TrimEnd('/');
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                        Convert.ToBase64String(Encoding.UTF8.GetBytes(config.Twilio_Sid + ":" + config.Twilio_Token)));
                    var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "To", to }, { "From", from }, { "Body", body } });
                    // .Result blocks until the call ends, and a network failure then arrives
                    // wrapped in an AggregateException, which is why the outer catch reports the
                    // inner exception.
                    HttpResponseMessage response = client.PostAsync($"{baseUrl}/2010-04-01/Accounts/{Uri.EscapeDataString(config.Twilio_Sid)}/Messages.json", form).Result;
                    // The body is read before the status check because an error reply carries its
                    // reason there.
                    string text = response.Content.ReadAsStringAsync().Result;
                    if (response.IsSuccessStatusCode)
                    {
                        log.DebugFormat("Twilio accepted message to {0}: {1}", to, text);
                        return true;
                    }

                    // Twilio answers an error as {"code": 21211, "message": "...", "status": 400}
                    string reason = text;
                    // When the body is not JSON or lacks these fields, the raw text and the HTTP
                    // status (for example 400) remain the reason and the code.
                    int code = (int)response.StatusCode;
                    try
                    {
                        JObject error = JObject.Parse(text);
                        reason = (string)error["message"] ?? text;
                        // A JSON code such as 21211 replaces the HTTP status as the code handed to
                        // the notifier.
                        code = (int?)error["code"] ?? code;
                    }
                    catch { }
                    return Fail($"Twilio refused message to {to}: {reason}", code);
                }
            }
            catch (Exception ex)
            {
                return Fail("Failed to call Twilio: " + (ex.InnerException ?? ex).Message, -1);
            }
        }

        private bool Fail(string description, int code)
        {
            errorMessage = description;
            log.Error(description);
            // "Twilio" fills the port argument of the notifier, where the modem class passes its
            // port name.
            notify?.Invoke("Twilio", description, code);
            return false;
        }
    }
}
