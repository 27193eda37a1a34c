/*
 * Sends incident create, update and close requests to ServiceNow over REST, either to the standard
 * incident table or, when the config's bFreeForm flag is set, to a configured staging API path
 * whose field names and id JSON path come from the config. Each public method merges its arguments
 * into the caller's parameter dictionary, turns every pair into a JSON object and sends it with a
 * fresh HttpClient prepared by Default. It then blocks on the result and logs both the request and
 * the response. A status outside the accepted set ends in a MyUserException. The private Log
 * method writes either to log4net or to a size-rotated text file under LogPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using DrareVel;
using log4net;
using nsoftware.IPWorksZip;
using Newtonsoft.Json.Linq;

namespace BrabeNor.ServiceNowApi
{
    public class ServiceNowClient
    {
        /// <summary>
        /// Read-only settings shared by every call; each method branches on its bFreeForm flag and
        /// the Staging_* field names.
        /// </summary>
        readonly ServiceNowClientConfig _config;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ServiceNowClient(ServiceNowClientConfig config)
        {

            _config = config;
        }

        /// <summary>
        /// Uses string.Format for the file path, so args fill the {0}, {1} placeholders; JSON
        /// passed as an argument keeps its braces, since only format is parsed.
        /// </summary>
        private void Log(string format, params object[] args)
        {
            // A null LogPath makes the ?. chain yield null, and ?? true sends the entry to
            // log4net; otherwise the result of IsEmptyString decides between log4net and the file.
            if (_config.LogPath?.IsEmptyString("{default}") ?? true)
            {
                log.InfoFormat(format, args);
            }
            else
            {
                // Creates the folder on first use so the size check and AppendAllText below do not
                // fail on a missing directory.
                if (!Directory.Exists(_config.LogPath))
                    Directory.CreateDirectory(_config.LogPath);

                string logPath = Path.Combine(_config.LogPath, "VALNEVO_ServiceNow_Log.txt");
                // The rotation threshold is TraceLogSizeLimit megabytes: a limit of 5 gives 5 *
                // 1024 * 1024 = 5,242,880 bytes, so a 5,300,000-byte file is rotated before this
                // entry is written.
                if (File.Exists(logPath) && new FileInfo(logPath).Length > _config.TraceLogSizeLimit * 1024 * 1024)
                {
                    try
                    {
                        using (Zip zip = new Zip())
                        {
                            zip.RuntimeLicense = "YOUR_IPWORKS_ZIP_RUNTIME_LICENSE";
                            zip.ArchiveFile = Path.Combine(_config.LogPath, $"VALNEVO_ServiceNow_Log_{DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss")}.zip");
                            ZIPFile zipFile = new ZIPFile();
                            // DecompressedName is the full path read from disk and CompressedName
                            // is the bare file name stored in the archive, so the zip holds no
                            // folder structure.
                            zipFile.DecompressedName = logPath;
                            zipFile.CompressedName = Path.GetFileName(logPath);
                            zip.Files.Add(zipFile);
                            zip.Compress();
                        }
                        // Deleted only after Compress returns, so the next append starts a fresh
                        // log; if zipping throws, the file is still in place for the fallback
                        // below.
                        File.Delete(logPath);
                    }
                    catch
                    {
                        // Fallback rotation renames the oversized log to a timestamped .txt; if
                        // even that fails, the error is swallowed and logging goes on appending to
                        // the large file.
                        try
                        {
                            string dstFile = Path.Combine(_config.LogPath, $"VALNEVO_ServiceNow_Log_{DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss")}.txt");
                            File.Move(logPath, dstFile);
                        }
                        catch { }
                    }
                }

                // Each entry is prefixed with a local timestamp; the message itself may span
                // several lines, since callers put \r\n in their formats.
                string content = DateTime.Now.ToString("dd MMM yyyy HH:mm:ss") + " " + string.Format(format, args) + Environment.NewLine;
                File.AppendAllText(logPath, content);
            }
        }

        /// <summary>
        /// Returns the new record's sys_id, or in free-form mode the value found at
        /// Staging_IncidentID_JsonPath, and sets incidentNum to the incident number, or to null in
        /// free-form mode. The caller's dictionary is written into, so it comes back holding the
        /// fields set here.
        /// </summary>
        public string CreateTicket(string message, string summary, string comment, Dictionary<string, string> parameters, out string incidentNum)
        {
            using (HttpClient client = new HttpClient())
            {
                client.Default(_config);
                string apiPath;

                if (parameters == null)
                {
                    parameters = new Dictionary<string, string>();
                }

                dynamic post = new JObject();

                // In incident-table mode the fixed fields are assigned after the caller's entries,
                // so they replace any caller value under the same key, even with null.
                if (!_config.bFreeForm)
                {
                    parameters["description"] = message;
                    parameters["short_description"] = summary;
                    parameters["comments"] = comment;
                    parameters["assignment_group"] = _config.AssignmentGroupId;
                    parameters["caller_id"] = _config.CallerId;
                    // %2C is an encoded comma, so the response is limited to sys_id and number,
                    // the two fields read after the call.
                    apiPath = "api/now/table/incident?sysparm_fields=sys_id%2Cnumber";
                }
                else
                {
                    apiPath = _config.Staging_API_Path;
                    //text field
                    if (!string.IsNullOrEmpty(message) && !string.IsNullOrEmpty(_config.Staging_Message_Field))
                    {
                        parameters[_config.Staging_Message_Field] = message;
                    }

                    if (!string.IsNullOrEmpty(summary) && !string.IsNullOrEmpty(_config.Staging_Summary_Field))
                    {
                        parameters[_config.Staging_Summary_Field] = summary;
                    }

                    if (!string.IsNullOrEmpty(comment) && !string.IsNullOrEmpty(_config.Staging_Comment_Field))
                    {
                        parameters[_config.Staging_Comment_Field] = comment;
                    }

                    if (!string.IsNullOrEmpty(_config.AssignmentGroupId) && !string.IsNullOrEmpty(_config.Staging_AssignGroup_Field))
                    {
                        parameters[_config.Staging_AssignGroup_Field] = _config.AssignmentGroupId;
                    }

                    if (!string.IsNullOrEmpty(_config.CallerId) && !string.IsNullOrEmpty(_config.Staging_CallerId_Field))
                    {
                        parameters[_config.Staging_CallerId_Field] = _config.CallerId;
                    }
                }

                if (parameters?.Count > 0)
                {
                    foreach (var pair in parameters)
                    {
                        // Each dictionary key becomes one JSON property; a dictionary holds each
                        // key once, so Add never meets a duplicate here.
                        post.Add(pair.Key, pair.Value);
                    }
                }

                StringContent content = new StringContent(
                    post.ToString(), Encoding.UTF8, "application/json");

                var task = client.PostAsync(apiPath, content);
                // Logging runs while the request is in flight; Wait then blocks the calling
                // thread, and a failed request surfaces as an AggregateException from Wait.
                Log("(Service Now) POST: {0}\r\n{1}", apiPath, post.ToString());
                task.Wait();


                JObject res = task.Result.ParseHttpResponse();
                // The response is logged before the status check, so bodies of failed calls are
                // kept in the log too.
                Log("(Service Now) RESPONSE:\r\n{0}", res.ToString());

                // Only 201 Created counts as success for a create; even 200 OK throws.
                if (task.Result.StatusCode != HttpStatusCode.Created)
                {
                    throw new MyUserException($"{task.Result.ReasonPhrase} (Status Code: {task.Result.StatusCode})");
                }

                string sysId;
                if (!_config.bFreeForm)
                {
                    // A response without a result object makes the second indexer run on null and
                    // throw.
                    incidentNum = (string)res["result"]["number"];
                    sysId = (string)res["result"]["sys_id"];

                }
                else
                {
                    // SelectToken evaluates a JSON path against the response: a path of
                    // result.sys_id on {"result":{"sys_id":"abc"}} yields abc, and no match
                    // returns null, which raises the user exception.
                    var idfield = res.SelectToken(_config.Staging_IncidentID_JsonPath);
                    if (idfield == null)
                    {
                        throw new MyUserException("Invalid Result ({1}): \r\n{0}", res.ToString(), _config.Staging_IncidentID_JsonPath);
                    }
                    incidentNum = null;
                    sysId = idfield.ToString();
                }

                return sysId;
            }
        }


        /// <summary>
        /// Adds a note to an existing ticket: incident-table mode PATCHes the record's work_notes,
        /// and free-form mode POSTs the note and id to the staging path. Either 200 or 201 counts
        /// as success.
        /// </summary>
        public void UpdateTicket(string incidentID, string message, Dictionary<string, string> parameters)
        {
            if (parameters == null)
            {
                parameters = new Dictionary<string, string>();
            }
            else
            {
                // Strips the description, summary and comment keys (the configured staging names
                // when set, else the incident-table names), so a dictionary reused from
                // CreateTicket, which wrote those keys, does not overwrite the ticket's original
                // text.
                parameters.Remove((_config.bFreeForm && !string.IsNullOrEmpty(_config.Staging_Message_Field)) ? _config.Staging_Message_Field : "description");
                parameters.Remove((_config.bFreeForm && !string.IsNullOrEmpty(_config.Staging_Summary_Field)) ? _config.Staging_Summary_Field : "short_description");
                parameters.Remove((_config.bFreeForm && !string.IsNullOrEmpty(_config.Staging_Comment_Field)) ? _config.Staging_Comment_Field : "comments");
            }

            using (HttpClient client = new HttpClient())
            {
                client.Default(_config);
                string apiPath;
                string commentField;
                string idField;
                dynamic post = new JObject();

                if (!_config.bFreeForm)
                {
                    apiPath = $"api/now/table/incident/{incidentID}?sysparm_fields=sys_id%2Cnumber%2Cshort_description";
                    commentField = "work_notes";
                    idField = "sys_id";
                }
                else
                {
                    apiPath = _config.Staging_API_Path;
                    // Staging field names fall back to sys_id and description when the config
                    // leaves them empty.
                    idField = String.IsNullOrEmpty(_config.Staging_IncidentID_Field) ? "sys_id" : _config.Staging_IncidentID_Field;
                    commentField = String.IsNullOrEmpty(_config.Staging_Note_Field) ? "description" : _config.Staging_Note_Field;
                }

                // Set after the caller's entries, so the note and id replace any same-named caller
                // keys.
                parameters[commentField] = message;
                parameters[idField] = incidentID;

                foreach (var pair in parameters)
                {
                    post.Add(pair.Key, pair.Value);
                }

                StringContent content = new StringContent(
                    post.ToString(), Encoding.UTF8, "application/json");

                HttpResponseMessage resMessage;

                if (!_config.bFreeForm)
                {
                    Log("(Service Now) PATCH: {0}\r\n{1}", apiPath, post.ToString());
                    // Patch returns the response directly, so this branch needs no Wait.
                    resMessage = client.Patch(apiPath, content);
                }
                else
                {
                    var task = client.PostAsync(apiPath, content);
                    Log("(Service Now) POST: {0}\r\n{1}", apiPath, post.ToString());
                    task.Wait();

                    resMessage = task.Result;
                }

                JObject res = resMessage.ParseHttpResponse();
                Log("(Service Now) RESPONSE:\r\n{0}", res.ToString());

                if (resMessage.StatusCode != HttpStatusCode.OK && resMessage.StatusCode != HttpStatusCode.Created)
                {
                    throw new MyUserException($"{resMessage.ReasonPhrase} (Status Code: {resMessage.StatusCode})");
                }
                Log("(Service Now) RESPONSE: OK");
            }
        }

        /// <summary>
        /// Closes a ticket by setting its state to 7 with the given message. Incident-table mode
        /// also sends close_code and close_notes and uses PUT, while free-form mode POSTs to the
        /// staging path.
        /// </summary>
        public void CloseTicket(string incidentID, string message, string code, Dictionary<string, string> parameters)
        {
            if (parameters == null)
            {
                parameters = new Dictionary<string, string>();
            }
            else
            {
                // Same key stripping as UpdateTicket; in free-form mode the note field set below
                // may share a name with a removed key and is then added back with the close
                // message.
                parameters.Remove((_config.bFreeForm && !string.IsNullOrEmpty(_config.Staging_Message_Field)) ? _config.Staging_Message_Field : "description");
                parameters.Remove((_config.bFreeForm && !string.IsNullOrEmpty(_config.Staging_Summary_Field)) ? _config.Staging_Summary_Field : "short_description");
                parameters.Remove((_config.bFreeForm && !string.IsNullOrEmpty(_config.Staging_Comment_Field)) ? _config.Staging_Comment_Field : "comments");
            }

            using (HttpClient client = new HttpClient())
            {
                client.Default(_config);
                string apiPath;
                dynamic post = new JObject();

                if (!_config.bFreeForm)
                {
                    apiPath = $"api/now/table/incident/{incidentID}?sysparm_fields=sys_id%2Cnumber%2Cstate%2Cclose_code%2Cclose_notes";
                    parameters["state"] = "7"; //closed state
                    parameters["close_code"] = code;
                    parameters["close_notes"] = message;
                    parameters["sys_id"] = incidentID;
                }
                else
                {
                    apiPath = _config.Staging_API_Path;
                    var idField = String.IsNullOrEmpty(_config.Staging_IncidentID_Field) ? "sys_id" : _config.Staging_IncidentID_Field;
                    // The state field defaults to state and the note field to description when the
                    // config leaves them empty.
                    var stateField = String.IsNullOrEmpty(_config.Staging_Status_Field) ? "state" : _config.Staging_Status_Field;

                    var msgField = String.IsNullOrEmpty(_config.Staging_Note_Field) ? "description" : _config.Staging_Note_Field;
                    parameters[msgField] = message;

                    parameters[idField] = incidentID;
                    parameters[stateField] = "7"; //closed state
                }


                foreach (var pair in parameters)
                {
                    post.Add(pair.Key, pair.Value);
                }

                StringContent content = new StringContent(
                    post.ToString(), Encoding.UTF8, "application/json");


                Task<HttpResponseMessage> task;

                // Here the log line comes before the send starts, unlike in CreateTicket.
                if (!_config.bFreeForm)
                {
                    Log("(Service Now) PUT: {0}\r\n{1}", apiPath, post.ToString());
                    task = client.PutAsync(apiPath, content);
                }
                else
                {
                    Log("(Service Now) POST: {0}\r\n{1}", apiPath, post.ToString());
                    task = client.PostAsync(apiPath, content);
                }

                // Blocks until the response arrives; the status check below then accepts 200 or
                // 201.
                task.Wait();

                HttpResponseMessage resMessage = task.Result;

                JObject res = resMessage.ParseHttpResponse();
                Log("(Service Now) RESPONSE:\r\n{0}", res.ToString());

                if (resMessage.StatusCode != HttpStatusCode.OK && resMessage.StatusCode != HttpStatusCode.Created)
                {
                    throw new MyUserException($"{resMessage.ReasonPhrase} (Status Code: {resMessage.StatusCode})");
                }

                Log("(Service Now) RESPONSE: OK");
            }
        }
    }
}
