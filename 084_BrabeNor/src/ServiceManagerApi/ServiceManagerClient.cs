/*
 * Wraps three incident operations of a REST service in blocking calls: creating an incident,
 * adding a journal message to one and resolving one. Each method makes its own HttpClient, passes
 * it with the stored config to Default, and builds a JSON body whose root holds a single Incident
 * object. It posts that body and waits on the task for the response. A non-success status becomes
 * a MyUserException carrying the status code, the reason phrase and the response text. The config
 * object is the only state the methods share.
 */
using DrareVel;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace BrabeNor.ServiceManagerApi
{
    public class ServiceManagerClient
    {
        /// <summary>
        /// Kept for the client's lifetime and passed to Default on every call; CreateTicket also
        /// falls back to its Parameters.
        /// </summary>
        private readonly ServiceManagerClientConfig _config;

        public ServiceManagerClient(ServiceManagerClientConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// Posts the incident to SM and returns its id
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public string CreateTicket(Dictionary<string, string> parameters)
        {
            using (var httpClient = new HttpClient())
            {
                httpClient.Default(_config);
                dynamic body = new JObject();
                body.Incident = new JObject();
                // Caller parameters replace the config's parameters rather than merging with them:
                // caller {Title: A} with config {Title: B, Area: C} sends only Title A. Config
                // values are used only when parameters is null or empty, and if both are empty the
                // body is {"Incident": {}}.
                if (parameters?.Count > 0)
                    foreach (var kvp in parameters) body.Incident.Add(kvp.Key, kvp.Value);
                else if (_config.Parameters?.Count > 0)
                    foreach (var kvp in _config.Parameters) body.Incident.Add(kvp.Key, kvp.Value);

                var postContent = new StringContent(body.ToString(), Encoding.UTF8, "application/json");
                var postTask = httpClient.PostAsync($"SM/9/rest/incidents", postContent);
                // Blocks the calling thread until the response arrives, so the method stays
                // synchronous for its callers.
                postTask.Wait();
                var response = postTask.Result;

                if (response.IsSuccessStatusCode)
                {
                    var contentTask = response.Content.ReadAsStringAsync();
                    contentTask.Wait();

                    try
                    {
                        dynamic result = JObject.Parse(contentTask.Result);
                        // The null-conditional operators make this return null, not throw, when
                        // the response JSON has no Incident or no IncidentID.
                        return result.Incident?.IncidentID?.ToString();
                    }
                    catch
                    {
                        // Any parse failure is rethrown with the raw response body attached, so
                        // the caller sees exactly what the server sent.
                        throw new MyUserException("*** BAD SYNTAX IN RESPONSE ***" + Environment.NewLine + 
                            contentTask.Result);
                    }
                }

                // Reached only for non-success statuses; response.ToString() adds the status line
                // and headers to the message.
                throw new MyUserException($"Error: {response.StatusCode}" + Environment.NewLine +
                    $"Reason: {response.ReasonPhrase}" + Environment.NewLine +
                    $"{response.ToString()}");
            }
        }

        /// <summary>
        /// Adds the message to the ticket's journal
        /// </summary>
        /// <param name="incidentID"></param>
        /// <param name="message"></param>
        public void UpdateTicket(string incidentID, string message)
        {
            using (var httpClient = new HttpClient())
            {
                httpClient.Default(_config);
                dynamic body = new JObject();
                body.Incident = new JObject();
                // The id is sent both in the body and in the URL path.
                body.Incident.IncidentID = incidentID;
                dynamic update = new JArray();
                update.Add(message);
                // JournalUpdates is sent as a one-element array holding the message.
                body.Incident.JournalUpdates = update;

                var putContent = new StringContent(body.ToString(), Encoding.UTF8, "application/json");
                // This is a POST to the incident's own path, the same request CloseTicket makes;
                // only the body differs.
                var postTask = httpClient.PostAsync($"SM/9/rest/incidents/{incidentID}", putContent);
                postTask.Wait();
                var response = postTask.Result;

                if (response.IsSuccessStatusCode)
                {
                    return;
                }

                throw new MyUserException($"Error: {response.StatusCode}" + Environment.NewLine +
                    $"Reason: {response.ReasonPhrase}" + Environment.NewLine +
                    $"{response.ToString()}");
            }
        }

        /// <summary>
        /// Closes a ticket
        /// </summary>
        /// <param name="incidentID"></param>
        /// <param name="message"></param>
        public void CloseTicket(string incidentID, string message)
        {
            using (var httpClient = new HttpClient())
            {
                httpClient.Default(_config);
                dynamic body = new JObject();
                body.Incident = new JObject();
                body.Incident.IncidentID = incidentID;
                // A null or empty message leaves JournalUpdates out of the body, so the request
                // then only changes Status.
                if (!string.IsNullOrEmpty(message))
                {
                    dynamic update = new JArray();
                    update.Add(message);
                    body.Incident.JournalUpdates = update;
                }
                // Setting Status to Resolved is what separates this request from UpdateTicket's.
                body.Incident.Status = "Resolved";

                var postContent = new StringContent(body.ToString(), Encoding.UTF8, "application/json");
                var postTask = httpClient.PostAsync($"SM/9/rest/incidents/{incidentID}", postContent);
                postTask.Wait();
                var response = postTask.Result;

                if (response.IsSuccessStatusCode)
                {
                    return;
                }

                // Uses the same error format as the other two methods.
                throw new MyUserException($"Error: {response.StatusCode}" + Environment.NewLine +
                    $"Reason: {response.ReasonPhrase}" + Environment.NewLine +
                    $"{response.ToString()}");
            }
        }

    }
}
