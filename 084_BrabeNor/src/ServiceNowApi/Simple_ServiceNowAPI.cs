/*
 * Prepares HttpClient instances for a ServiceNow endpoint and turns its replies into JSON or
 * exceptions. Default sets the base address and a JSON Accept header, then either adds Basic
 * credentials or, when a token endpoint is configured, blocks while fetching an OAuth
 * client-credentials bearer token. ParseHttpResponse blocks to read the body, returning a JObject
 * on success and throwing MyUserException with a formatted error text otherwise, while Patch sends
 * a blocking PATCH. ServiceNowClientConfig builds these settings from a ServiceNowConfig, copying
 * either staging field names (free-form mode) or assignment group, caller and extra parameters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using BrabeNor.OpsGenieApi;
using DrareVel;
using Newtonsoft.Json.Linq;

namespace BrabeNor.ServiceNowApi {
    public static class HttpClientExtensions {
        public static void Default(this HttpClient client, ServiceNowClientConfig config) {
            client.BaseAddress = new Uri(config.URL);
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // A null or empty TokenEndpoint selects Basic auth; for example, user "a" with
            // password "b" is sent as the Base64 of "a:b".
            if (String.IsNullOrEmpty(config.TokenEndpoint)) {
                var userCreds = string.Format("{0}:{1}", config.User, config.Password);
                var base64Creds = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(userCreds));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", base64Creds);
            } else {
                // Wait blocks the caller until the token is set, and any failure in the chain
                // surfaces as an AggregateException.
                GetAccessTokenAsync(client, config).Wait();
            }
        }

        /// <summary>
        /// A relative TokenEndpoint resolves against the BaseAddress set just before in Default, so
        /// this call depends on that order.
        /// </summary>
        private static Task GetAccessTokenAsync(this HttpClient client, ServiceNowClientConfig config) {
            var formContent = new FormUrlEncodedContent(new Dictionary<string, string> {
                    { "grant_type", "client_credentials" },
                    { "client_id", config.User },
                    { "client_secret", config.Password }
                });
            return client.PostAsync(config.TokenEndpoint, formContent)
                .ContinueWith(responseTask => {
                    // The form body is no longer needed once the POST has completed, whether it
                    // succeeded or not.
                    formContent.Dispose();
                    var response = responseTask.Result;
                    // A non-success status disposes the response and rethrows, faulting the whole
                    // chain so Default's Wait throws.
                    try {
                        response.EnsureSuccessStatusCode();
                    } catch {
                        response.Dispose();
                        throw;
                    }
                    var readTask = response.Content.ReadAsStringAsync();
                    // The response is disposed only after the body is read, and readTask itself is
                    // returned so the string flows to the next step.
                    readTask.ContinueWith(t => response.Dispose());
                    return readTask;
                }).Unwrap()
                .ContinueWith(stringTask => {
                    // Result rethrows if reading failed; the bearer header is set on the shared
                    // client, so every later request uses this token.
                    var deserializedOutput = JsonConvert.DeserializeObject<TokenResponse>(stringTask.Result);
                    var accessToken = deserializedOutput.AccessToken;
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                });
        }

        /// <summary>
        /// Reads the body synchronously; success yields a parsed JObject, and failure always throws
        /// MyUserException with the best message available.
        /// </summary>
        public static JObject ParseHttpResponse(this HttpResponseMessage response) {
            if (response.IsSuccessStatusCode) {
                Task<string> asyncDataTask = response.Content.ReadAsStringAsync();
                asyncDataTask.Wait();
                if (asyncDataTask.Result != null) {
                    return JObject.Parse(asyncDataTask.Result);
                } else throw new MyUserException("Invalid Json data: " + asyncDataTask.Result);
            } else {
                Task<string> asyncDataTask = response.Content.ReadAsStringAsync();
                asyncDataTask.Wait();
                if (asyncDataTask.Result != null) {
                    // A body that cannot be deserialized into SimpleHttpResponse is thrown back
                    // verbatim as the message.
                    SimpleHttpResponse httpStatus = null;
                    try {
                        httpStatus = JsonConvert.DeserializeObject<SimpleHttpResponse>(asyncDataTask.Result);
                    } catch {
                        throw new MyUserException(asyncDataTask.Result.ToString());
                    }
                    // With no errors collection, the message falls back to the body's Message,
                    // then to the response's own string form.
                    if (httpStatus?.errors?.Count > 0) {
                        string strErrorMsg = httpStatus.Message + Environment.NewLine + Environment.NewLine;
                        // One error reads "Error: key - value"; several are numbered, as "1. key -
                        // value", "2. key - value".
                        if (httpStatus.errors.Count == 1) {
                            strErrorMsg += "Error: ";
                            foreach (var pair in httpStatus.errors) {
                                strErrorMsg += string.Format("{0} - {1}", pair.Key, pair.Value) + Environment.NewLine;
                            }
                        } else {
                            strErrorMsg += "Found errors as following:" + Environment.NewLine;
                            int errorCount = 0;
                            foreach (var pair in httpStatus.errors) {
                                strErrorMsg += string.Format("{0}. {1} - {2}", ++errorCount, pair.Key, pair.Value) + Environment.NewLine;
                            }
                        }
                        throw new MyUserException(strErrorMsg);
                    } else throw new MyUserException(httpStatus?.Message ?? response.ToString());
                } else throw new MyUserException(response.ToString());
            }
        }
        /// <summary>
        /// Builds the PATCH method by hand and blocks on SendAsync, returning the response without
        /// checking its status.
        /// </summary>
        public static HttpResponseMessage Patch(this HttpClient client, string requestUri, System.Net.Http.HttpContent content) {

            var method = new HttpMethod("PATCH");
            var request = new HttpRequestMessage(method, requestUri) {
                Content = content
            };
            var task = client.SendAsync(request);
            task.Wait();
            return task.Result;
        }
    }


    /// <summary>
    /// Maps the token endpoint's JSON reply, which Default reads only for the access token.
    /// </summary>
    public class TokenResponse {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
    }

    public class ServiceNowClientConfig {
        public string URL { get; set; }

        public string AssignmentGroupId { get; set; }

        public string CallerId { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        public string TokenEndpoint { get; set; }

        public string Staging_API_Path { get; set; }

        public string Staging_IncidentID_JsonPath { get; set; }

        public string Staging_IncidentID_Field { get; set; }

        public string Staging_AssignGroup_Field { get; set; }

        public string Staging_CallerId_Field { get; set; }

        public string Staging_Message_Field { get; set; }

        public string Staging_Summary_Field { get; set; }

        public string Staging_Comment_Field { get; set; }

        public string Staging_Note_Field { get; set; }

        public string Staging_Status_Field { get; set; }

        public string LogPath { get; set; }
        /// <summary>
        /// Defaults to 10 when the configuration does not set it.
        /// </summary>
        public int TraceLogSizeLimit { get; set; } = 10;

        public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Free-form mode is on whenever Staging_API_Path is non-empty, and it decides which group
        /// of fields the constructor fills.
        /// </summary>
        public bool bFreeForm => !string.IsNullOrEmpty(Staging_API_Path);
        public ServiceNowClientConfig(ServiceNowConfig config, string AssignmentGroupId, string CallerId) {
            URL = config.URL;
            User = config.User;
            // The stored password is passed through Utilities.EncryptOrDecryptPassword, keyed with
            // the user name and given false as its mode flag.
            Password = Utilities.EncryptOrDecryptPassword(config.User,config.Password, false);
            TokenEndpoint = config.TokenEndpoint;
            LogPath = config.LogPath;
            Staging_API_Path = config.Staging_API_Path;
            if (bFreeForm) {
                Staging_IncidentID_JsonPath = config.Staging_IncidentID_JsonPath;
                Staging_IncidentID_Field = config.Staging_IncidentID_Field;
                Staging_Message_Field = config.Staging_Message_Field;
                Staging_Summary_Field = config.Staging_Summary_Field;
                Staging_Comment_Field = config.Staging_Comment_Field;
                Staging_AssignGroup_Field = config.Staging_AssignGroup_Field;
                Staging_CallerId_Field = config.Staging_CallerId_Field;
                Staging_Status_Field = config.Staging_Status_Field;
                Staging_Note_Field = config.Staging_Note_Field;
            } else {
                // The argument wins unless it is null or IsEmptyString reports it empty against
                // "{default}", in which case the config's group id is used.
                this.AssignmentGroupId = AssignmentGroupId != null && !AssignmentGroupId.IsEmptyString("{default}") ? AssignmentGroupId : config.AssignmentGroupId;
                this.CallerId = CallerId != null && !CallerId.IsEmptyString("{default}") ? CallerId : config.CallerId;

                if (config.Parameters?.Count>0) {
                    foreach (var parameter in config.Parameters) {
                        // Parameters with the same name overwrite each other, so the last one in
                        // config.Parameters is kept.
                        Parameters[parameter.name] = parameter.value;
                    }
                }

            }
        }
    }
}
