// Stand-in for the nsoftware CloudMail Office365 component (library not served here): only the members that
// 122_MSGraphEmail calls. SendMail posts the message to the Graph endpoint's users/{UserId}/sendMail (me/sendMail
// without a UserId) with the Authorization header it is given; the base URL is appSetting GraphApiBaseUrl, else
// GRAPH_API_BASE_URL, else https://graph.microsoft.com/v1.0. RuntimeLicense is kept as given: this stand-in has no
// licence of its own to check.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace nsoftware.async.CloudMail
{
    /// <summary>
    /// Turns the message properties into one Microsoft Graph sendMail call. Recipients are split on
    /// commas or semicolons, each attachment file is read from disk and sent as base64, and
    /// importance is lower-cased. The UserId setting stored through Config picks the user path, and
    /// a response that is not a success throws with its status code, reason and body. Config only
    /// keeps name and value pairs for SendMail to read back.
    /// </summary>
    public class OLAttachment
    {
        public string Name { get; set; }
        public string FileName { get; set; }

        public OLAttachment(string fileName) : this(Path.GetFileName(fileName), fileName)
        {
        }

        public OLAttachment(string name, string fileName)
        {
            Name = name;
            FileName = fileName;
        }
    }

    public class Office365
    {
        private readonly Dictionary<string, string> config = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string RuntimeLicense { get; set; }
        public string Authorization { get; set; }
        public string MessageTo { get; set; }
        public string MessageSubject { get; set; }
        public string MessageBodyContent { get; set; }
        public string MessageBodyContentType { get; set; }
        public string MessageImportance { get; set; }
        public List<OLAttachment> MessageAttachments { get; } = new List<OLAttachment>();

        public static string BaseUrl
        {
            get
            {
                return (ConfigurationManager.AppSettings["GraphApiBaseUrl"] ?? Environment.GetEnvironmentVariable("GRAPH_API_BASE_URL")
                    ?? "https://graph.microsoft.com/v1.0").TrimEnd('/');
            }
        }

        // "Name=Value" sets a setting; "Name" reads it back
        public string Config(string setting)
        {
            int eq = setting.IndexOf('=');
            if (eq < 0)
                return config.TryGetValue(setting.Trim(), out string value) ? value : string.Empty;
            config[setting.Substring(0, eq).Trim()] = setting.Substring(eq + 1).Trim();
            return string.Empty;
        }

        public async Task SendMail(bool saveToSentItems)
        {
            var message = new JObject
            {
                ["subject"] = MessageSubject ?? string.Empty,
                ["body"] = new JObject { ["contentType"] = string.IsNullOrEmpty(MessageBodyContentType) ? "text" : MessageBodyContentType, ["content"] = MessageBodyContent ?? string.Empty },
                ["toRecipients"] = new JArray((MessageTo ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(a => new JObject { ["emailAddress"] = new JObject { ["address"] = a.Trim() } })),
                ["attachments"] = new JArray(MessageAttachments.Select(a => new JObject
                {
                    ["@odata.type"] = "#microsoft.graph.fileAttachment",
                    ["name"] = a.Name,
                    ["contentBytes"] = Convert.ToBase64String(File.ReadAllBytes(a.FileName))
                }))
            };
            if (!string.IsNullOrEmpty(MessageImportance))
                message["importance"] = MessageImportance.ToLower();

            string userId = Config("UserId");
            string url = BaseUrl + (string.IsNullOrEmpty(userId) ? "/me" : "/users/" + Uri.EscapeDataString(userId)) + "/sendMail";
            string json = new JObject { ["message"] = message, ["saveToSentItems"] = saveToSentItems }.ToString();
            using (var client = new HttpClient())
            using (var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(json, Encoding.UTF8, "application/json") })
            {
                request.Headers.TryAddWithoutValidation("Authorization", Authorization);
                using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                        throw new Exception(string.Format("Send failed: {0} {1} {2}", (int)response.StatusCode, response.ReasonPhrase,
                            await response.Content.ReadAsStringAsync().ConfigureAwait(false)));
                }
            }
        }
    }
}
