/*
 * Sends mail and reads unread inbox messages on Exchange, going either to an EWS SOAP endpoint or
 * to Microsoft Graph as SetExchangeUrl decides, so that method must be called before either
 * operation. Each public operation runs inside Run, which turns any exception into a false result
 * and an errorMessage text. On the EWS path each step is one SOAP request posted by Soap through a
 * client that sends EWSAccessToken as a bearer token, or else logon and ExchangePassword. On the
 * Graph path every call in Graph first gets an app-only token from appId, tenantId and the
 * certificate thumbprint or client secret. The static helpers get EWS tokens with the same
 * client-credentials flow, for callers to store in EWSAccessToken.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using AAMCommon;
using DrareVel;
using Microsoft.Identity.Client;
using Newtonsoft.Json.Linq;

namespace ArgentMail
{
    /// <summary>
    /// Sends and reads Exchange mail: by Exchange Web Services (SOAP over HTTPS, password or OAuth token) or, where the
    /// Exchange URL is "msgraph", by Microsoft Graph with an app token (client secret or certificate).
    /// </summary>
    public class EWSMail
    {
        /// <summary>
        /// These are the SOAP envelope, EWS types and EWS messages namespaces; Soap declares them
        /// with the prefixes soap, t and m, and every request and response element is built or
        /// looked up through them.
        /// </summary>
        private static readonly XNamespace S = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace T = "http://schemas.microsoft.com/exchange/services/2006/types";
        private static readonly XNamespace M = "http://schemas.microsoft.com/exchange/services/2006/messages";

        /// <summary>
        /// Its ToString() text goes into the RequestServerVersion header of every SOAP request.
        /// </summary>
        private readonly ExchangeServerVersion version;
        private readonly string logon;
        /// <summary>
        /// Both are set only by SetExchangeUrl: exchangeUrl stays null on the Graph path, and Soap
        /// refuses to run while it is null or empty.
        /// </summary>
        private string exchangeUrl;
        private bool useGraph;

        /// <summary>
        /// appId, tenantId, certificate_thumbprint, clientSecret and instance feed the token
        /// request made by every Graph call; a non-empty thumbprint takes precedence over the
        /// secret.
        /// </summary>
        public string appId;
        public string tenantId;
        public string certificate_thumbprint;
        public string clientSecret;
        public AzureCloudInstanceType instance = AzureCloudInstanceType.PUBLIC;
        /// <summary>
        /// When non-empty, this token replaces the logon and ExchangePassword credentials on EWS
        /// requests.
        /// </summary>
        public string EWSAccessToken;
        public string ExchangePassword;
        /// <summary>
        /// Read by CreateClient for both EWS and Graph connections.
        /// </summary>
        public bool IgnoreExpiredCertificate;
        /// <summary>
        /// Cleared at the start of each Run; afterwards it holds the message of the failure, if
        /// any.
        /// </summary>
        public string errorMessage { get; private set; } = string.Empty;

        public EWSMail(ExchangeServerVersion version, string logon)
        {
            this.version = version;
            this.logon = logon;
        }

        // The EWS endpoint (https://host/EWS/Exchange.asmx), or "msgraph" for Microsoft Graph
        public void SetExchangeUrl(string url)
        {
            // The comparison ignores case, so "MSGraph" also selects Graph; a null url selects EWS
            // with no endpoint, and the next EWS request then fails with "Exchange URL is not
            // set".
            useGraph = string.Compare(url, "msgraph", true) == 0;
            exchangeUrl = useGraph ? null : url;
        }

        /// <summary>
        /// Returns false and fills errorMessage if building or sending the message throws,
        /// including when an attachment or image file cannot be read.
        /// </summary>
        public bool SendMessage(string recipients, int importance, string subject, string message, string[] images, string[] attachments,
            string cc, string bcc, Dictionary<string, string> attachmentNames)
        {
            return Run(() =>
            {
                // Importance 1 or 2 maps to High, 4 and above to Low, and anything else (0, 3,
                // negatives) to Normal; e.g. 5 gives Low, which Graph receives lowercased as
                // "low".
                string importanceText = importance == 1 || importance == 2 ? "High" : (importance >= 4 ? "Low" : "Normal");
                // The body counts as HTML only when one of these tag names follows "<" as a whole
                // word: "<p>" or "<br/>" match, while "<b>bold</b>" does not and is sent as plain
                // text.
                bool html = Regex.IsMatch(message ?? string.Empty, @"<\s*(html|body|br|p|div|table|img)\b", RegexOptions.IgnoreCase);
                // Attachments come first, named from attachmentNames when that dictionary has the
                // exact path as a key and otherwise by file name; images follow as inline parts
                // named by file name. Both paths read each file completely into memory while the
                // request is built.
                var files = (attachments ?? new string[0]).Select(f => new { Path = f, Name = attachmentNames != null && attachmentNames.ContainsKey(f) ? attachmentNames[f] : System.IO.Path.GetFileName(f), Inline = false })
                    .Concat((images ?? new string[0]).Select(f => new { Path = f, Name = System.IO.Path.GetFileName(f), Inline = true })).ToList();
                if (useGraph)
                {
                    // Builds the Graph recipient array; a null or empty list yields an empty
                    // array.
                    Func<string, JArray> to = list => new JArray(Split(list).Select(a => new JObject { ["emailAddress"] = new JObject { ["address"] = a } }));
                    JObject msg = new JObject
                    {
                        ["subject"] = subject ?? string.Empty,
                        ["importance"] = importanceText.ToLower(),
                        ["body"] = new JObject { ["contentType"] = html ? "HTML" : "Text", ["content"] = message ?? string.Empty },
                        ["toRecipients"] = to(recipients),
                        ["ccRecipients"] = to(cc),
                        ["bccRecipients"] = to(bcc),
                        ["attachments"] = new JArray(files.Select(f => new JObject
                        {
                            ["@odata.type"] = "#microsoft.graph.fileAttachment",
                            ["name"] = f.Name,
                            ["contentBytes"] = Convert.ToBase64String(File.ReadAllBytes(f.Path)),
                            ["isInline"] = f.Inline,
                            ["contentId"] = f.Name
                        }))
                    };
                    // Sends as the logon user and keeps a copy in Sent Items; the response body is
                    // not used.
                    Graph(HttpMethod.Post, $"users/{logon}/sendMail", new JObject { ["message"] = msg, ["saveToSentItems"] = true });
                    return;
                }

                // Returns null for an empty list, and LINQ to XML drops null content, so no empty
                // recipient element is emitted.
                Func<string, string, XElement> to2 = (name, list) => Split(list).Any()
                    ? new XElement(T + name, Split(list).Select(a => new XElement(T + "Mailbox", new XElement(T + "EmailAddress", a)))) : null;
                // SendAndSaveCopy sends the message and stores the copy in the sentitems folder.
                // The children of Message follow the EWS schema sequence (Subject, Body,
                // Attachments, Importance, then recipients), so reordering them can make the
                // server reject the request.
                Soap(new XElement(M + "CreateItem", new XAttribute("MessageDisposition", "SendAndSaveCopy"),
                    new XElement(M + "SavedItemFolderId", new XElement(T + "DistinguishedFolderId", new XAttribute("Id", "sentitems"))),
                    new XElement(M + "Items", new XElement(T + "Message",
                        new XElement(T + "Subject", subject ?? string.Empty),
                        new XElement(T + "Body", new XAttribute("BodyType", html ? "HTML" : "Text"), message ?? string.Empty),
                        files.Count == 0 ? null : new XElement(T + "Attachments", files.Select(f => new XElement(T + "FileAttachment",
                            new XElement(T + "Name", f.Name), new XElement(T + "ContentId", f.Name), new XElement(T + "IsInline", f.Inline ? "true" : "false"),
                            new XElement(T + "Content", Convert.ToBase64String(File.ReadAllBytes(f.Path)))))),
                        new XElement(T + "Importance", importanceText),
                        to2("ToRecipients", recipients), to2("CcRecipients", cc), to2("BccRecipients", bcc)))));
            });
        }

        /// <summary>
        /// Reads the logon user's own inbox.
        /// </summary>
        public bool ListMessage(ProcessMailCallback callback, object data, out int downloaded, out int available)
        {
            return ListMessage(null, callback, data, out downloaded, out available);
        }

        // Hands the unread messages of the inbox (of a shared mailbox, where given) to the callback
        public bool ListMessage(string mailbox, ProcessMailCallback callback, object data, out int downloaded, out int available)
        {
            // The counts live in locals because out parameters cannot be used inside the lambda
            // passed to Run; they are copied out afterwards.
            int iDownloaded = 0, iAvailable = 0;
            bool bRet = Run(() =>
            {
                if (useGraph)
                {
                    // A non-empty mailbox selects that shared mailbox; otherwise the logon user's
                    // own mailbox is used.
                    string folder = $"users/{(string.IsNullOrEmpty(mailbox) ? logon : mailbox)}/mailFolders/inbox/messages";
                    // Asks only for unread messages with their subject, body, sender and headers,
                    // and $top=100 limits one call to the first 100 of them, so available is at
                    // most 100 here.
                    JArray items = (JArray)Graph(HttpMethod.Get, folder + "?$filter=isRead eq false&$select=subject,body,from,internetMessageHeaders&$top=100", null)["value"];
                    iAvailable = items.Count;
                    foreach (JObject item in items)
                    {
                        // Without a callback the loop ends at once: available is counted and
                        // downloaded stays 0.
                        if (callback == null) break;
                        iDownloaded++;
                        // Headers are rebuilt as "Name: value" lines joined by CRLF; a message
                        // without the headers property gives an empty string.
                        string headers = string.Join("\r\n", (item["internetMessageHeaders"] as JArray ?? new JArray()).Select(h => $"{h["name"]}: {h["value"]}"));
                        bool bSetRead, bDelete, bExit;
                        bool ok = callback((string)item["from"]?["emailAddress"]?["address"], (string)item["subject"], (string)item["body"]?["content"], headers, data, out bSetRead, out bDelete, out bExit);
                        string id = $"users/{(string.IsNullOrEmpty(mailbox) ? logon : mailbox)}/messages/{item["id"]}";
                        // Deletion happens only when the callback returned true and asked for it;
                        // otherwise a mark-as-read request is honoured even if the callback
                        // returned false.
                        if (ok && bDelete) Graph(HttpMethod.Delete, id, null);
                        else if (bSetRead) Graph(new HttpMethod("PATCH"), id, new JObject { ["isRead"] = true });
                        // Exit is checked only after the current message has been deleted or
                        // marked read.
                        if (bExit) break;
                    }
                    return;
                }

                // A Mailbox child on the distinguished inbox addresses another user's inbox; when
                // it is null it is omitted and the logon user's own inbox is used.
                XElement inbox = new XElement(T + "DistinguishedFolderId", new XAttribute("Id", "inbox"),
                    string.IsNullOrEmpty(mailbox) ? null : new XElement(T + "Mailbox", new XElement(T + "EmailAddress", mailbox)));
                // FindItem with IdOnly returns just the ids of inbox items whose IsRead is false,
                // without looking into subfolders.
                XElement found = Soap(new XElement(M + "FindItem", new XAttribute("Traversal", "Shallow"),
                    new XElement(M + "ItemShape", new XElement(T + "BaseShape", "IdOnly")),
                    new XElement(M + "Restriction", new XElement(T + "IsEqualTo",
                        new XElement(T + "FieldURI", new XAttribute("FieldURI", "message:IsRead")),
                        new XElement(T + "FieldURIOrConstant", new XElement(T + "Constant", new XAttribute("Value", "false"))))),
                    new XElement(M + "ParentFolderIds", inbox)));
                // These are the ItemId elements of the FindItem response; only their Id attribute
                // is reused below.
                List<XElement> ids = found.Descendants(T + "ItemId").ToList();
                iAvailable = ids.Count;
                foreach (XElement id in ids)
                {
                    if (callback == null) break;
                    // One GetItem request per message fetches the default shape with a plain-text
                    // body plus the Internet headers.
                    XElement item = Soap(new XElement(M + "GetItem",
                        new XElement(M + "ItemShape", new XElement(T + "BaseShape", "Default"), new XElement(T + "BodyType", "Text"),
                            new XElement(T + "AdditionalProperties", new XElement(T + "FieldURI", new XAttribute("FieldURI", "item:InternetMessageHeaders")))),
                        new XElement(M + "ItemIds", new XElement(T + "ItemId", new XAttribute("Id", (string)id.Attribute("Id"))))));
                    iDownloaded++;
                    // Headers become "HeaderName: value" lines joined by CRLF, as on the Graph
                    // path.
                    string headers = string.Join("\r\n", item.Descendants(T + "InternetMessageHeader").Select(h => $"{h.Attribute("HeaderName")?.Value}: {h.Value}"));
                    // The sender is the first EmailAddress inside From; a message without From
                    // gives null.
                    string sender = item.Descendants(T + "From").Descendants(T + "EmailAddress").FirstOrDefault()?.Value;
                    bool bSetRead, bDelete, bExit;
                    bool ok = callback(sender, item.Descendants(T + "Subject").FirstOrDefault()?.Value, item.Descendants(T + "Body").FirstOrDefault()?.Value,
                        headers, data, out bSetRead, out bDelete, out bExit);
                    XElement itemId = new XElement(T + "ItemId", new XAttribute("Id", (string)id.Attribute("Id")));
                    // Same rule as on the Graph path: delete only after a successful callback that
                    // asks for it, otherwise mark as read on request.
                    if (ok && bDelete)
                    {
                        // MoveToDeletedItems moves the message to Deleted Items instead of
                        // removing it permanently.
                        Soap(new XElement(M + "DeleteItem", new XAttribute("DeleteType", "MoveToDeletedItems"), new XElement(M + "ItemIds", itemId)));
                    }
                    else if (bSetRead)
                    {
                        // Sets message:IsRead to true; SaveOnly saves without sending, and
                        // AlwaysOverwrite applies the change regardless of conflicts.
                        Soap(new XElement(M + "UpdateItem", new XAttribute("MessageDisposition", "SaveOnly"), new XAttribute("ConflictResolution", "AlwaysOverwrite"),
                            new XElement(M + "ItemChanges", new XElement(T + "ItemChange", itemId, new XElement(T + "Updates", new XElement(T + "SetItemField",
                                new XElement(T + "FieldURI", new XAttribute("FieldURI", "message:IsRead")),
                                new XElement(T + "Message", new XElement(T + "IsRead", "true"))))))));
                    }
                    if (bExit) break;
                }
            });
            // Copied after Run, so a failure part-way still reports how many messages were counted
            // and handed over before it.
            downloaded = iDownloaded;
            available = iAvailable;
            return bRet;
        }

        /// <summary>
        /// Gets an app-only EWS token using the certificate found by thumbprint; on success token
        /// is set and true is returned, on failure reason holds the message.
        /// </summary>
        public static bool GetEWSTokenWithThumbprintPS(string appId, string tenantId, string certificate_thumbprint, AzureCloudInstanceType instance, ref string token, ref string reason)
        {
            return AcquireToken(appId, tenantId, null, certificate_thumbprint, instance, EwsScope(instance), ref token, ref reason);
        }

        /// <summary>
        /// The same with a client secret; callers can store the resulting token in EWSAccessToken.
        /// </summary>
        public static bool GetEWSTokenWithClientSecretPS(string appId, string tenantId, string clientSecret, AzureCloudInstanceType instance, ref string token, ref string reason)
        {
            return AcquireToken(appId, tenantId, clientSecret, null, instance, EwsScope(instance), ref token, ref reason);
        }

        /// <summary>
        /// Resource scope of each cloud's Exchange endpoint; e.g. GCCHIGH and US share the .us
        /// endpoint, and GERMANY or PUBLIC fall to the default.
        /// </summary>
        private static string EwsScope(AzureCloudInstanceType instance)
        {
            switch (instance)
            {
                case AzureCloudInstanceType.CHINA: return "https://partner.outlook.cn/.default";
                case AzureCloudInstanceType.US:
                case AzureCloudInstanceType.GCCHIGH: return "https://outlook.office365.us/.default";
                case AzureCloudInstanceType.DOD: return "https://webmail.apps.mil/.default";
                default: return "https://outlook.office365.com/.default";
            }
        }

        /// <summary>
        /// Graph root for the cloud in instance, used both as the base of the token scope and of
        /// each request URL; unlisted values such as GERMANY use the global endpoint.
        /// </summary>
        private string GraphUrl
        {
            get
            {
                switch (instance)
                {
                    case AzureCloudInstanceType.CHINA: return "https://microsoftgraph.chinacloudapi.cn";
                    case AzureCloudInstanceType.US:
                    case AzureCloudInstanceType.GCCHIGH: return "https://graph.microsoft.us";
                    case AzureCloudInstanceType.DOD: return "https://dod-graph.microsoft.us";
                    default: return "https://graph.microsoft.com";
                }
            }
        }

        // App-only token of the client credentials grant, by client secret or by the certificate of that thumbprint
        private static bool AcquireToken(string appId, string tenantId, string secret, string thumbprint, AzureCloudInstanceType instance, string scope, ref string token, ref string reason)
        {
            try
            {
                // Only CHINA, GERMANY and PUBLIC have their own authority; every other value, e.g.
                // US, GCCHIGH or DOD, uses the US Government authority.
                AzureCloudInstance cloud = instance == AzureCloudInstanceType.CHINA ? AzureCloudInstance.AzureChina
                    : instance == AzureCloudInstanceType.GERMANY ? AzureCloudInstance.AzureGermany
                    : instance == AzureCloudInstanceType.PUBLIC ? AzureCloudInstance.AzurePublic : AzureCloudInstance.AzureUsGovernment;
                var builder = ConfidentialClientApplicationBuilder.Create(appId).WithAuthority(cloud, tenantId);
                // A non-empty thumbprint wins, so the secret is ignored whenever both are given.
                if (!string.IsNullOrEmpty(thumbprint))
                {
                    X509Certificate2 cert = FindCertificate(thumbprint);
                    if (cert == null)
                    {
                        // Returns false with a reason instead of throwing, and leaves token
                        // unchanged.
                        reason = $"Certificate {thumbprint} not found";
                        return false;
                    }
                    builder = builder.WithCertificate(cert);
                }
                else
                {
                    builder = builder.WithClientSecret(secret);
                }
                // Blocks on the asynchronous call; its failures arrive wrapped in an
                // AggregateException, which is why the inner exception's message is used below.
                token = builder.Build().AcquireTokenForClient(new[] { scope }).ExecuteAsync().Result.AccessToken;
                return true;
            }
            catch (Exception ex)
            {
                reason = (ex.InnerException ?? ex).Message;
                return false;
            }
        }

        private static X509Certificate2 FindCertificate(string thumbprint)
        {
            // Searches the current user's personal store first, then the machine's, and returns
            // the first match. Spaces are removed so a thumbprint copied with separators still
            // matches; validOnly is false, so expired or untrusted certificates are found too.
            foreach (StoreLocation location in new[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine })
            {
                using (X509Store store = new X509Store(StoreName.My, location))
                {
                    store.Open(OpenFlags.ReadOnly);
                    var found = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint.Replace(" ", ""), false);
                    if (found.Count > 0)
                        return found[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Wraps a public operation: it returns true when action completes, otherwise false with
        /// the exception text in errorMessage. The inner exception is preferred because .Result
        /// wraps failures.
        /// </summary>
        private bool Run(Action action)
        {
            errorMessage = string.Empty;
            try
            {
                action();
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = (ex.InnerException ?? ex).Message;
                return false;
            }
        }

        /// <summary>
        /// Splits an address list on commas and semicolons and trims each part; e.g. "a@x;
        /// b@y,,c@z" gives three addresses, and null gives none.
        /// </summary>
        private static IEnumerable<string> Split(string list)
        {
            return (list ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()).Where(a => a.Length > 0);
        }

        private HttpClient CreateClient(bool bEws)
        {
            HttpClientHandler handler = new HttpClientHandler();
            // Example: an expired but otherwise trusted certificate passes; a name mismatch, or an
            // expired certificate that also has an untrusted root, is still rejected.
            if (IgnoreExpiredCertificate)
            {
                // accept a certificate whose only fault is its validity period
                handler.ServerCertificateCustomValidationCallback = (m, cert, chain, errors) => errors == SslPolicyErrors.None
                    || (errors == SslPolicyErrors.RemoteCertificateChainErrors && chain.ChainStatus.All(s => s.Status == X509ChainStatusFlags.NotTimeValid));
            }
            // Password credentials are attached only for EWS without a token; Graph clients carry
            // no credentials and get their bearer header with each request.
            if (bEws && string.IsNullOrEmpty(EWSAccessToken))
                handler.Credentials = new NetworkCredential(logon, ExchangePassword);
            HttpClient client = new HttpClient(handler);
            if (bEws && !string.IsNullOrEmpty(EWSAccessToken))
            {
                // With a token, EWS requests get a bearer header, and X-AnchorMailbox names the
                // logon mailbox so the request is routed to it.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", EWSAccessToken);
                client.DefaultRequestHeaders.Add("X-AnchorMailbox", logon);
            }
            return client;
        }

        // One EWS operation; returns the response message, throws with the server's text on failure
        private XElement Soap(XElement operation)
        {
            // Checked first, so a Graph-mode or unset instance fails before any network call.
            if (string.IsNullOrEmpty(exchangeUrl))
                throw new InvalidOperationException("Exchange URL is not set");
            // Adds TLS 1.2 to the process-wide protocol set while keeping whatever was already
            // enabled.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            XDocument request = new XDocument(new XElement(S + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", S), new XAttribute(XNamespace.Xmlns + "t", T), new XAttribute(XNamespace.Xmlns + "m", M),
                new XElement(S + "Header", new XElement(T + "RequestServerVersion", new XAttribute("Version", version.ToString()))),
                new XElement(S + "Body", operation)));
            using (HttpClient client = CreateClient(true))
            {
                // A new client is made for each request, and the call blocks on the result.
                HttpResponseMessage response = client.PostAsync(exchangeUrl, new StringContent(request.ToString(), Encoding.UTF8, "text/xml")).Result;
                string text = response.Content.ReadAsStringAsync().Result;
                // A failed status with a SOAP envelope is still parsed, because EWS returns faults
                // as SOAP bodies; only a non-SOAP error page throws here with the status.
                if (!response.IsSuccessStatusCode && !text.Contains("Envelope"))
                    throw new WebException($"Exchange answered {(int)response.StatusCode} {response.ReasonPhrase}");
                XElement body = XDocument.Parse(text).Descendants(S + "Body").First();
                XElement fault = body.Element(S + "Fault");
                if (fault != null)
                    throw new WebException(fault.Element("faultstring")?.Value ?? fault.Value);
                // The first element carrying ResponseClass is the operation's response message;
                // any value other than Success, Warning included, throws with its MessageText or
                // ResponseCode.
                XElement result = body.Descendants().FirstOrDefault(e => e.Attribute("ResponseClass") != null);
                if (result != null && result.Attribute("ResponseClass").Value != "Success")
                    throw new WebException(result.Element(M + "MessageText")?.Value ?? result.Element(M + "ResponseCode")?.Value);
                // Callers search this Body for the elements they need.
                return body;
            }
        }

        // One Microsoft Graph call with an app token
        private JObject Graph(HttpMethod method, string path, JObject content)
        {
            // A new token is requested on every Graph call from the instance's app settings; a
            // failure throws so that Run reports it.
            string token = null, reason = null;
            if (!AcquireToken(appId, tenantId, clientSecret, certificate_thumbprint, instance, GraphUrl + "/.default", ref token, ref reason))
                throw new InvalidOperationException("Failed to acquire Microsoft Graph token: " + reason);
            using (HttpClient client = CreateClient(false))
            {
                HttpRequestMessage request = new HttpRequestMessage(method, $"{GraphUrl}/v1.0/{path}");
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                // Asks Graph to return message bodies as text instead of HTML.
                request.Headers.Add("Prefer", "outlook.body-content-type=\"text\"");
                if (content != null)
                    request.Content = new StringContent(content.ToString(), Encoding.UTF8, "application/json");
                HttpResponseMessage response = client.SendAsync(request).Result;
                string text = response.Content.ReadAsStringAsync().Result;
                // Unlike Soap, any non-success status throws here, and the message includes the
                // response text.
                if (!response.IsSuccessStatusCode)
                    throw new WebException($"Microsoft Graph answered {(int)response.StatusCode}: {text}");
                // Calls that answer with no content, such as sendMail, yield an empty object.
                return string.IsNullOrEmpty(text) ? new JObject() : JObject.Parse(text);
            }
        }
    }
}
