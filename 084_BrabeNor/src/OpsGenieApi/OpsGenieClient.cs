/*
 * Wraps a single HttpClient, configured by the Default extension from the config, and sends every
 * call as a blocking JSON POST whose reply is parsed into a dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace BrabeNor.OpsGenieApi
{
    // The paging service's alert calls (v2/alerts): create one under an alias, add a note to it, close it.
    public class OpsGenieClient
    {
        private readonly HttpClient _client = new HttpClient();

        public OpsGenieClient(OpsGenieClientConfig config)
        {
            _client.Default(config);
        }

        private Dictionary<string, object> Post(string path, object body)
        {
            // Null properties are left out of the JSON, so unset alert fields are not sent.
            var content = new StringContent(JsonConvert.SerializeObject(body, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }), Encoding.UTF8, "application/json");
            return _client.PostAsync(path, content).Result.ParseHttpResponse<Dictionary<string, object>>();
        }

        /// <returns>The id of the accepted request.</returns>
        public string CreateAlert(Alert alert)
        {
            // Teams become responders of type team, followed by Recipients as responders of type
            // user, in that order.
            var request = new CreateAlertRequest
            {
                message = alert.Message, alias = alert.Alias, source = alert.Source, description = alert.Description, tags = alert.Tags,
                priority = alert.Priority, details = alert.Parameters, entity = alert.Entity, note = alert.Note,
                responders = alert.Teams.Select(m => new Responder { name = m, type = "team" }).Concat(alert.Recipients.Select(m => new Responder { name = m, type = "user" }))
            };
            // The dictionary indexer throws if the reply has no requestId key; a null value yields
            // null.
            return Post("v2/alerts", request)["requestId"]?.ToString();
        }

        /// <summary>
        /// identifierType=alias makes the service read the path segment as the alert's alias rather
        /// than its id.
        /// </summary>
        public void AddNote(string alias, string note) => Post($"v2/alerts/{alias}/notes?identifierType=alias", new AlertActionRequest { note = note });

        public void CloseAlert(string alias, string note) => Post($"v2/alerts/{alias}/close?identifierType=alias", new AlertActionRequest { note = note });
    }
}
