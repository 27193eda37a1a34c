/*
 * Posts new messages and replies to a Teams channel. Each post opens a PowerShell runspace and
 * hands a parameter dictionary to the PostTeamsMessage extension, which reports a message id.
 * CreateTicket and UpdateTicket fill that dictionary the same way: values the caller already put
 * in it win over the method arguments, while the team and channel ids from the config are always
 * written over. Each call logs the whole payload before sending. When adaptive cards are on, it
 * then escapes the text values in place. Logging goes either to log4net or to a size-capped text
 * file under the configured LogPath.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Newtonsoft.Json;
using System.Management.Automation.Runspaces;
using BelvaNix;
using NorviRa;
using DrareVel;
using BrireVia;

namespace BrabeNor.TeamsApi
{
    public class TeamsClient
    {
        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string public_fqdn;
        
        private readonly TeamsClientConfig _config;
        /// <summary>
        /// When true, string values in the payload are escaped for JSON string literals before
        /// posting; set once in the constructor.
        /// </summary>
        private readonly bool bUseAdaptiveCard;
        private readonly int importance;

        /// <summary>
        /// Initializes a new instance of the <see cref="TeamsClient"/> class.
        /// </summary>
        /// <param name="config">The <see cref="TeamsClientConfig"/> containing information needed to post messages.</param>
        public TeamsClient(TeamsClientConfig config, bool bUseAdaptiveCard, int importance, string public_fqdn)
        {
            this._config = config;
            this.bUseAdaptiveCard = bUseAdaptiveCard;
            this.importance = importance;
            this.public_fqdn = public_fqdn;
        }

        /// <summary>
        /// Sends the line to log4net when LogPath is null or IsEmptyString, given the "{default}"
        /// argument, treats it as empty. Otherwise it appends a timestamped line to a fixed file
        /// name in LogPath, creating the directory first.
        /// </summary>
        private void Log(string format, params object[] args)
        {
            if (_config.LogPath == null || _config.LogPath.IsEmptyString("{default}"))
            {
                log.InfoFormat(format, args);
                return;
            }
        
            if (!Directory.Exists(_config.LogPath))
                Directory.CreateDirectory(_config.LogPath);

                var path = Path.Combine(_config.LogPath, "VALNEVO_Teams_Log.txt");
                // TraceLogSizeLimit is in megabytes, so the default 10 gives a threshold of 10 *
                // 1024 * 1024 = 10,485,760 bytes. The product is computed in int, so limits of
                // 2048 or more overflow. A file over the threshold is rotated before this entry is
                // written.
                if (File.Exists(path) && new FileInfo(path).Length > _config.TraceLogSizeLimit * 1024 * 1024)
                {
                    try
                    {
                        // Compresses the current log into a zip named with a second-resolution
                        // timestamp, then deletes the original so the next append starts a new
                        // file.
                        using (var zip = new nsoftware.IPWorksZip.Zip())
                        {
                            zip.RuntimeLicense = "YOUR_IPWORKS_ZIP_RUNTIME_LICENSE";
                            zip.ArchiveFile = Path.Combine(_config.LogPath, string.Format("VALNEVO_Teams_Log_{0}.zip", DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss")));
                            nsoftware.IPWorksZip.ZIPFile zf = new nsoftware.IPWorksZip.ZIPFile();
                            zf.DecompressedName = path;
                            zf.CompressedName = Path.GetFileName(path);
                            zip.Files.Add(zf);
                            zip.Compress();
                        }
                        File.Delete(path);
                    }
                    catch
                    {
                        // If zipping or deleting throws, the log is renamed with the same
                        // timestamp pattern instead. If the rename also throws, the error is
                        // swallowed and the entry below still goes into the oversized file.
                        try
                        {
                            var movePath = Path.Combine(_config.LogPath, string.Format("VALNEVO_Teams_Log_{0}.txt", DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss")));
                            File.Move(path, movePath);
                        }
                        catch
                        {
                        }
                    }
                }
                // Each entry starts with local day, abbreviated month, year and 24-hour time;
                // format and args go through string.Format.
                var logMessage = DateTime.Now.ToString("dd MMM yyyy HH:mm:ss") + " " + string.Format(format, args) + Environment.NewLine;
                File.AppendAllText(path, logMessage);
        }

        /// <summary>
        /// Logs the Azure identity, target team and channel, URL and the payload as indented JSON.
        /// Each line goes through Log separately, so each gets its own timestamp.
        /// </summary>
        private void LogPayload(Dictionary<string, string> payload, string method)
        {
            Log("*** {0} ***", method);
            Log("Application ID: {0}", _config.azure.ApplicationId);
            Log("Tenant ID: {0}", _config.azure.DirectoryId);
            Log("Certificate Thumbprint: {0}", _config.azure.CertificateThumbPrint);
            Log("Team ID: {0}", _config.TeamId);
            Log("Channel ID: {0}", _config.ChannelId);
            Log("URL: {0}", _config.Url);
            Log("Payload: {0}", JsonConvert.SerializeObject(payload, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
        }

        /// <summary>
        /// Returns true when the dictionary has no keys other than status, event_uuid and node. For
        /// example, {status, node} gives true and {status, message} gives false. Only keys are
        /// checked, so a key with an empty value still counts.
        /// </summary>
        private bool EmptyParameters(Dictionary<string, string> parameters)
        {
            var emptyCheck = new List<string>();
            {
                emptyCheck.Add("status");
                emptyCheck.Add("event_uuid");
                emptyCheck.Add("node");
                emptyCheck.Add("comment");
                emptyCheck.Add("summary");
                emptyCheck.Add("message");
                emptyCheck.Add("fqdn");
                emptyCheck.Add("importance");
            }

            return parameters.Keys.Where(m => m != "status" && m != "event_uuid" && m != "node").Count() <= 0;

        }
        /// <summary>
        /// Escapes every value whose key is not in the skip list: backslash first, so the
        /// backslashes added later are not doubled, then quote, CR and LF. For example, a"b
        /// followed by a newline becomes a\"b\n. Null values stay null. Keys are copied to a list
        /// first because assigning parameters[key] while enumerating Keys would invalidate the
        /// enumerator.
        /// </summary>
        private void EscapeCardParameters(ref Dictionary<string, string> parameters)
        {
            var skip = new List<string>() {"status", "event_uuid", "teamId", "channelId", "messageId", "importance"};
            var keys = parameters.Keys.ToList();
            foreach (var key in keys)
            {
                if (!skip.Contains(key))
                {
                    var v = parameters[key];
                    parameters[key] = v?.Replace("\\","\\\\").Replace("\"", "\\\"").Replace("\r","\\r").Replace("\n","\\n");
                }
            }

        }
        /// <summary>
        /// Posts a new message to the configured channel.
        /// </summary>
        /// <returns>The id of the posted message.</returns>
        public string CreateTicket(string message, string summary, string comment, Dictionary<string, string> parameters)
        {
          
            // A fresh runspace is opened for each call and disposed by the using block.
            using (Runspace runspace = RunspaceFactory.CreateRunspace())
            {
                runspace.Open();
                // On failure, whatever PostTeamsMessage leaves in user is logged and put into the
                // exception message.
                string user = string.Empty;

                // A non-null dictionary belongs to the caller and is changed in place: the added
                // keys and, with adaptive cards, the escaped values.
                if (parameters == null)
                    parameters = new Dictionary<string, string>();

                // Entries the caller supplied take precedence over the arguments; teamId and
                // channelId always come from config.
                if (!parameters.ContainsKey("message")) parameters["message"] = message;
                if (!parameters.ContainsKey("summary")) parameters["summary"] = summary;
                if (!parameters.ContainsKey("comment")) parameters["comment"] = comment;
                parameters["teamId"] = _config.TeamId;
                parameters["channelId"] = _config.ChannelId;

                this.LogPayload(parameters, "Post Message");

                // Escaping runs after LogPayload, so the log shows the unescaped text.
                if (this.bUseAdaptiveCard)
                {
                    EscapeCardParameters(ref parameters);
                }
                if (!runspace.PostTeamsMessage(this._config.azure, this._config.Url, parameters, out string MessageId, ref user, this._config.Scope))
                {
                    this.Log("\r\n**** {0}\r\n\r\n", user);
                    throw new MyUserException("Failed to post Teams message. {0}", user);
                }

                this.Log("\r\nSuccess - Message Id: {0}\r\n\r\n", MessageId);
                return MessageId;
            }
        }

        /// <summary>
        /// Posts a reply to an existing message in the configured channel.
        /// </summary>
        public void UpdateTicket(string messageId, string message, Dictionary<string, string> parameters)
        {

            using (Runspace runspace = RunspaceFactory.CreateRunspace())
            {
                runspace.Open();
                string user = string.Empty;

                if (parameters == null)
                    parameters = new Dictionary<string, string>();

                // messageId identifies the message being replied to and always overrides any
                // caller entry.
                if (!parameters.ContainsKey("message")) parameters["message"] = message;
                parameters["messageId"] = messageId;
                parameters["teamId"] = _config.TeamId;
                parameters["channelId"] = _config.ChannelId;

                this.LogPayload(parameters, "Reply Message");
                if (this.bUseAdaptiveCard)
                {
                    EscapeCardParameters(ref parameters);
                }
                // The id reported in NewMessageId is not returned; a false result throws just as
                // in CreateTicket.
                if (!runspace.PostTeamsMessage(this._config.azure, this._config.Url, parameters, out string NewMessageId, ref user, this._config.Scope))
                {
                    this.Log("\r\n**** {0}\r\n\r\n", user);
                    throw new MyUserException("Failed to post Teams message. {0}", user);
                }

                // Logs the id of the message replied to, not the id PostTeamsMessage reported.
                this.Log("\r\nSuccess - Message Id: {0}\r\n\r\n", messageId);
            }
        }


    }
}
