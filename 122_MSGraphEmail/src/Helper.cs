/*
 * Sends and reads mail for one mailbox through Microsoft Graph using an app-only token. GetToken
 * picks the national cloud from instance and signs in with a client secret or a LocalMachine
 * certificate; SendMessage passes that token to a CloudMail Office365 component, and ReadMessages
 * passes it to a GraphServiceClient. The public properties must be set before either call. Async
 * work is blocked on with Wait(). Both public methods delete the MSGraphRT.DAT cache file when
 * they fail, and private helpers read, write and encrypt token records in that file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using DrareVel;
using Microsoft.Graph;
using System.Net.Http.Headers;
namespace MSGraphEmail
{
    /// <summary>
    /// Holds connection settings as mutable properties. Each SendMessage or ReadMessages call
    /// builds a new MSAL client application and requests a token.
    /// </summary>
    public class Helper
    {
       
        const string CloudMailLicense = "<cloudmail-runtime-license>";
      
        const string DesRuntimeLicense = "<ipworksencrypt-runtime-license>";
      
        public string clientId { get; set; }
        public string clientSecret { get; set; }
        public string certificateThumbprint { get; set; }
        public string tenantId { get; set; }
        /// <summary>
        /// Selects the cloud: 2 is China, 3 is Germany, 4 to 6 are US Government, and every other
        /// value falls to the public cloud.
        /// </summary>
        public int instance { get; set; }
        /// <summary>
        /// Used both as the Graph user segment and as the CloudMail UserId config value.
        /// </summary>
        public string mailbox { get; set; }
        /// <summary>
        /// When true, a body not starting with "&lt;html" is formatted and wrapped in html/body
        /// tags before sending.
        /// </summary>
        public bool bAlwaysUseHtml { get; set; }

        /// <summary>
        /// Both public methods obtain their bearer token through this call.
        /// </summary>
        private string GetToken()
        {
            return GetTokenNative();
        }

        private string GetTokenNative()
        {
            // This assignment changes the protocol for the whole process, not only for this
            // request.
            System.Net.ServicePointManager.SecurityProtocol =
            System.Net.SecurityProtocolType.Tls12;

            ConfidentialClientApplicationBuilder app;
            string[] scopes;

            // Example: instance 5 gives the graph.microsoft.us scope with the AzureUsGovernment
            // authority, while 0 or 7 take the default branch.
            switch (instance)
            {
                case 4: //US High Government
                case 5: //US Defense Department
                case 6: //US Defense Department
                    scopes = new string[] { "https://graph.microsoft.us/.default" };
                    app = ConfidentialClientApplicationBuilder.Create(clientId)
                        .WithAuthority(AzureCloudInstance.AzureUsGovernment, tenantId, true);
                    break;

                case 2: //China
                    scopes = new string[] { "https://microsoftgraph.chinacloudapi.cn/.default" }; // Graph API for China
                    app = ConfidentialClientApplicationBuilder.Create(clientId)
                        .WithAuthority(AzureCloudInstance.AzureChina, tenantId, true);
                    break;

                case 3: //Germany
                    scopes = new string[] { "https://graph.microsoft.de/.default" }; // Graph API for Germany
                    app = ConfidentialClientApplicationBuilder.Create(clientId)
                        .WithAuthority(AzureCloudInstance.AzureGermany, tenantId, true);
                    break;  
                case 1:
                default:
                    scopes = new string[] { "https://graph.microsoft.com/.default" };
                    app = ConfidentialClientApplicationBuilder.Create(clientId)
                        .WithAuthority(AzureCloudInstance.AzurePublic, tenantId, true);
                    break;
            }
            // A client secret is used only when no thumbprint is set; otherwise clientSecret is
            // ignored.
            if (String.IsNullOrEmpty(certificateThumbprint))
                app = app.WithClientSecret(clientSecret);
            else
            {
                using (System.Security.Cryptography.X509Certificates.X509Store store = new System.Security.Cryptography.X509Certificates.X509Store("My", System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine))
                {

                    store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
                    // Passing false for validOnly lets expired or untrusted certificates match,
                    // and the first match is used.
                    System.Security.Cryptography.X509Certificates.X509Certificate2Collection certificates = store.Certificates.Find(System.Security.Cryptography.X509Certificates.X509FindType.FindByThumbprint, certificateThumbprint, false);
                    if (certificates.Count <= 0)
                        throw new Exception("Invalid Thumbprint");
                    app = app.WithCertificate(certificates[0]);
                }
            }
            // Client credentials flow: the "/.default" scope asks for the application permissions
            // already granted to clientId. Wait() blocks the caller, so errors arrive wrapped in
            // an AggregateException.
            var task = app.Build().AcquireTokenForClient(scopes).ExecuteAsync();
            task.Wait();

            return task.Result.AccessToken;
        }


        /// <summary>
        /// recipients, Cc and Bcc are plain strings, and only recipients is assigned to the
        /// component. images are URLs embedded as img tags, attachments are file paths, and
        /// attachmentNames maps a path to the display name used for it.
        /// </summary>
        public void SendMessage(string recipients, int importance, string subject, string message, string[] images = null, string[] attachments = null, string Cc = null, string Bcc = null, Dictionary<string,string> attachmentNames=null)
        {

            var strToken = GetToken();
            nsoftware.async.CloudMail.Office365 o = new nsoftware.async.CloudMail.Office365();

            o.RuntimeLicense = CloudMailLicense;

            o.Authorization = string.Format("Bearer {0}", strToken);
            o.Config(string.Format("UserId={0}", mailbox));
            o.MessageTo = recipients;
            o.MessageSubject = subject;
            // The check lowercases first, so "<HTML>" also counts. For example, "Hi" becomes
            // "<html><body>" plus the formatted text plus "</body></html>".
            if (bAlwaysUseHtml && !message.ToLower().StartsWith("<html"))
            {
                message = "<html><body>" + DrareVel.StringExtensions.FormatHtmlString(message, true);
                message += "</body></html>";
            }
            // Computed before any image handling: the body is sent as html if it starts with
            // "<html" or if any images are given.
            bool bHtml = (message.ToLower().StartsWith("<html")) || images != null && images.Length > 0;
            if ((message.ToLower().StartsWith("<html")))
            {
                if (images != null && images.Length > 0)
                {
                    // Trailing closing tags are removed so the img tags end up inside the body.
                    // For example, "<html><body>x</body></html>" with one image becomes
                    // "<html><body>x<br><img src=\"a.png\" alt=\"1\"></body></html>".
                    message = message.TrimEnd();
                    if (message.ToLower().EndsWith("</html>"))
                    {
                        message = message.Substring(0, message.Length - "</html>".Length).TrimEnd();
                    }
                    if (message.ToLower().EndsWith("</body>"))
                    {
                        message = message.Substring(0, message.Length - "</body>".Length);
                    }
                    // Alt texts are numbered from 1 in array order.
                    var i = 0;
                    foreach (var image in images)
                    {
                        message = message + String.Format("<br><img src=\"{0}\" alt=\"{1}\">", image, (++i).ToString());
                    }
                    message += "</body></html>";
                }
            }
            else
            {
                // Plain text is turned into HTML only when images are present; otherwise it stays
                // text.
                if (images != null && images.Length > 0)
                {
                    message = "<html><body>" + DrareVel.StringExtensions.FormatHtmlString(message, true);
                    var i = 0;
                    foreach (var image in images)
                    {
                        message = message + String.Format("<br><img src=\"{0}\" alt=\"{1}\">", image, (++i).ToString());
                    }
                    message += "</body></html>";
                }
            }
            o.MessageBodyContent = message;

            o.MessageBodyContentType = bHtml ? "html" : "text";
            if (attachments != null)
            {
                // The null-conditional with "== true" lets a null attachmentNames fall through to
                // the unnamed attachment.
                for (var i = 0; i < attachments.Length; i++)
                    if (attachmentNames?.ContainsKey(attachments[i])==true)
                        o.MessageAttachments.Add(new nsoftware.async.CloudMail.OLAttachment(attachmentNames[attachments[i]], attachments[i]));
                    else
                        o.MessageAttachments.Add(new nsoftware.async.CloudMail.OLAttachment(attachments[i]));
            }
            // 0 leaves the component's default, 1 or 2 (or any negative value) maps to Low, 3 to
            // Normal, and 4 or more to High.
            if (importance != 0)
            {
                if (importance < 3) o.MessageImportance = "Low";
                else if (importance > 3) o.MessageImportance = "High";
                else o.MessageImportance = "Normal";
            }
            try
            {
                o.SendMail(false).Wait();
            }
            catch (Exception ex)
            {
                // Errors while deleting the cache file are swallowed so that the original
                // exception is the one rethrown.
                try { System.IO.File.Delete(TokenCachePath); } catch { }
                throw ex;
            }



        }

        /// <summary>
        /// Returns the unread inbox messages whose subject or body contains any keyword,
        /// case-insensitively. Matches are deleted by default.
        /// </summary>
        public List<ReplyMessage> ReadMessages(string[] keywords, bool bSearchSubject, bool delMessage=true)
        {

            List<ReplyMessage> list = new List<ReplyMessage>();
            try
            {

                var client = new GraphServiceClient(new MicrosoftAuthenticationProvider(GetToken()));

                // "inbox" is the well-known folder name. Every page is fetched until
                // NextPageRequest is null, so the whole inbox is held in memory before filtering.
                var taskmessages = client.Users[mailbox].MailFolders["inbox"].Messages.Request().GetAsync();
                taskmessages.Wait();
                var page = taskmessages.Result;
                var msgs = page.ToList();
                while (page.NextPageRequest != null)
                {
                    var tasknext = page.NextPageRequest.GetAsync();
                    tasknext.Wait();
                    page = tasknext.Result;
                    msgs.AddRange(page);
                }
                foreach (var m in msgs)
                {
                    // A null IsRead is treated as unread.
                    if (m.IsRead != true)
                    {
                        var found = false;
                        // A null or empty keywords array matches every unread message.
                        if (keywords == null || keywords.Length == 0)
                            found = true;
                        else
                        {
                            // For example, keyword "Invoice" matches the subject "re: INVOICE 12".
                            // A null subject or body leaves tofind null, and the comparison then
                            // fails, so the message is skipped.
                            var tofind = bSearchSubject ? m.Subject : m.Body?.Content;
                            tofind = tofind?.ToLower();
                            foreach (var keyword in keywords)
                                if (tofind?.IndexOf(keyword.ToLower()) >= 0)
                                {
                                    found = true;
                                    break;
                                }
                        }
                        if (found)
                        {
                            // The read state is never changed here. Deletion runs while iterating
                            // the list that was already loaded, so paging is unaffected.
                            var reply = new ReplyMessage() { from = m.From?.EmailAddress?.Address, subject = m.Subject, message = m.Body?.Content };
                            list.Add(reply);
                            // delete the message
                            if (delMessage)
                            {
                                client.Users[mailbox].Messages[m.Id].Request().DeleteAsync().Wait();
                            }
                        }

                    }
                }

                return list;
            }
            catch (Exception ex)
            {
                try { System.IO.File.Delete(TokenCachePath); } catch { }
                throw ex;
            }

        }

        /// <summary>
        /// Encrypting returns Base64 with line breaks, and decrypting expects that same Base64. The
        /// key password joins fixed text with the uppercased machine name, so cached values only
        /// decrypt on a machine with the same name. Null or empty input gives String.Empty in both
        /// directions.
        /// </summary>
        private static string SimpleEncryptOrDecryptString(string value, bool bEncrypt)
        {
            // do a simple encrypt of the access token to prevent casual theft
            // use nsoftware to do the encryption
            // caller needs to check the inputs to make sure they aren't too big
            // for the key used

            if (string.IsNullOrEmpty(value))
                return String.Empty;

            var des = new nsoftware.IPWorksEncrypt.Des();

            des.RuntimeLicense = DesRuntimeLicense;

            des.KeyPassword = "<cache-key-password>@" + Environment.MachineName.ToUpper();
            if (bEncrypt)
            {
                des.InputMessage = value;
                des.Encrypt();
                return System.Convert.ToBase64String(des.OutputMessageB, System.Base64FormattingOptions.InsertLineBreaks);
            }

            des.InputMessageB = System.Convert.FromBase64String(value);
            des.Decrypt();
            return des.OutputMessage;
        }

        /// <summary>
        /// MSGraphRT.DAT sits in the directory of the executing assembly, built with a Windows
        /// backslash separator.
        /// </summary>
        private string TokenCachePath
        {
            get { return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\MSGraphRT.DAT"; }
        }


        /// <summary>
        /// Returns null when the file is missing or unreadable or the JSON fails to parse.
        /// TypeNameHandling.None keeps type names in the file from choosing the types that are
        /// created.
        /// </summary>
        private List<AppTokenInfo> GetCachedTokens()
        {
            try
            {
                var s = System.IO.File.ReadAllText(TokenCachePath);
                return Newtonsoft.Json.JsonConvert.DeserializeObject<List<AppTokenInfo>>
                (s, new Newtonsoft.Json.JsonSerializerSettings { TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None });
            }
            catch { return null; }
        }

        /// <summary>
        /// Returns the decrypted token for this app and tenant only while it is under 3 minutes
        /// old; any error yields null.
        /// </summary>
        private string GetCachedToken(string appId, string tenantId)
        {
            // retrieve access token if valid
            try
            {
                //look in the cache first
                var cachedTokens = GetCachedTokens();
                var tokeninfo = cachedTokens?.Where(m => m.appId == appId && m.tenantId == tenantId).FirstOrDefault();
                // see if we have a token?
                // is it valid (acquired less than 3 mins ago).

                var token = tokeninfo?.accessToken;
                if (string.IsNullOrEmpty(token))
                    return null;
                // Despite its name, minsToExpiry holds the minutes elapsed since acquisition. For
                // example, 2.5 returns the token, while 3.0 returns null.
                var minsToExpiry = DateTime.UtcNow.Subtract(tokeninfo.utcAcquired).TotalMinutes;

                if (minsToExpiry >= 3)
                    return null;
                return SimpleEncryptOrDecryptString(token, false);

            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Updates or adds the record for the appId and tenantId pair, stamps the current UTC time,
        /// encrypts the token and rewrites the whole file. All errors are ignored.
        /// </summary>
        private void SaveCachedToken(string appId, string tenantId, string accessToken)
        {
            // save cached token to keep the process alive.
            try
            {
                AppTokenInfo appInfo;
                var cachedTokens = GetCachedTokens();
                if (cachedTokens == null)
                {
                    appInfo = new AppTokenInfo() { appId = appId, tenantId = tenantId };
                    cachedTokens = new List<AppTokenInfo>() { appInfo };
                }
                else
                {
                    appInfo = cachedTokens.Where(m => m.appId == appId && m.tenantId == tenantId).FirstOrDefault();
                    if (appInfo == null)
                    {
                        appInfo = new AppTokenInfo() { appId = appId, tenantId = tenantId };
                        cachedTokens.Add(appInfo);
                    }
                }
                appInfo.utcAcquired = DateTime.UtcNow;
                appInfo.accessToken = SimpleEncryptOrDecryptString(accessToken, true);
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(cachedTokens,
                    Newtonsoft.Json.Formatting.Indented, new Newtonsoft.Json.JsonSerializerSettings
                    {
                        TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None,
                        NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                    });
                System.IO.File.WriteAllText(TokenCachePath, json);
            }
            catch
            {
            }
        }
    }


    /// <summary>
    /// One JSON record per app and tenant pair; accessToken holds the encrypted Base64 form.
    /// </summary>
    internal class AppTokenInfo
    {
        public DateTime utcAcquired { get; set; }
        public string appId { get; set; }
        public string tenantId { get; set; }
        public string accessToken { get; set; }
    }
    /// <summary>
    /// Represents the structure of a reply email message.
    /// </summary>
    public class ReplyMessage
    {
        /// <summary>
        /// Null when the message has no sender address.
        /// </summary>
        public string from { get; set; }
        public string subject { get; set; }
        public string message { get; set; }

    }

    /// <summary>
    /// Microsoft Graph Authentication Provider which uses an access token from a previous authentication result
    /// </summary>
    public class MicrosoftAuthenticationProvider : Microsoft.Graph.IAuthenticationProvider
    {
        private readonly string m_accessToken;
        public MicrosoftAuthenticationProvider(string accessToken)
        { m_accessToken = accessToken; }
        /// <summary>
        /// The same token goes on every request made by the client, and it is never refreshed here.
        /// </summary>
        public Task AuthenticateRequestAsync(HttpRequestMessage request)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", m_accessToken);
            return Task.CompletedTask;
        }
    }
}
