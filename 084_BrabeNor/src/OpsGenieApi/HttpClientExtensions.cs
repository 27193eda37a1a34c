/*
 * Configures an HttpClient for the paging service and turns its replies into objects or readable
 * exceptions. Default sets the fixed base address, the JSON Accept header and the key header. It
 * must run before the first request, because HttpClient rejects a BaseAddress change once a
 * request has been sent. ParseHttpResponse reads each body synchronously and deserialises success
 * replies into the caller's type. On failure it throws MyUserException with text built from the
 * error reply.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using DrareVel;

namespace BrabeNor.OpsGenieApi
{
    public class OpsGenieClientConfig
    {

        public string ApiBaseUrl { get; set; } = "https://api.opsgenie.com/";

        public string ApiKey { get; set; }
    }

    public static class HttpClientExtensions
    {
        public static void Default(this HttpClient client, OpsGenieClientConfig config)
        {
            client.BaseAddress = new Uri(config.ApiBaseUrl);
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(
                new MediaTypeWithQualityHeaderValue("application/json")
            );                     
            // Every request then carries "Authorization: GenieKey" followed by the configured key.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("GenieKey", config.ApiKey);

        }

        public static T ParseHttpResponse<T>(this HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                var t = response.Content.ReadAsStringAsync();
                // Wait blocks the calling thread, and a failed read surfaces as an
                // AggregateException rather than a MyUserException.
                t.Wait();                

                if (t.Result != null)                
                    return JsonConvert.DeserializeObject<T>(t.Result);                                
                else                
                    throw new MyUserException("Invalid Json data: " + t.Result);                                
            }
            else
            {
                var t = response.Content.ReadAsStringAsync();
                t.Wait();
                if (t.Result != null)
                {
                    SimpleHttpResponse r = null;
                    try
                    {
                        // If the body is not valid JSON, the raw body becomes the exception
                        // message.
                        r = JsonConvert.DeserializeObject<SimpleHttpResponse>(t.Result);
                    }
                    catch
                    {
                        throw new MyUserException(t.Result.ToString());
                    }                                                                    

                    // The result is null when the body is empty or holds the JSON null, so the
                    // response's own text description is used instead.
                    if (r == null)
                        throw new MyUserException(response.ToString());

                    if (r.errors?.Count > 0)
                    {
                        string message = r.Message + Environment.NewLine + Environment.NewLine;
                        // For example, Message "Bad request" with errors {"a":"x"} gives "Bad
                        // request", a blank line, then "Error: a - x". Two entries are listed as
                        // "1. a - x" and "2. b - y" under a heading instead.
                        if (r.errors.Count == 1)
                        {
                            message += "Error: ";
                            foreach (var error in r.errors)
                            {
                                message += string.Format("{0} - {1}", error.Key, error.Value) + Environment.NewLine;
                            }
                        }
                        else
                        {
                            message += "Found errors as following:" + Environment.NewLine;
                            int i = 0;
                            foreach (var error in r.errors)
                            {
                                message += string.Format("{0}. {1} - {2}", ++i, error.Key, error.Value) + Environment.NewLine;
                            }
                        }
                        throw new MyUserException(message);
                    }
                    else
                    {
                        // With no error entries, only the top-level Message is used.
                        throw new MyUserException(r.Message);
                    }                        
                }
                else
                    throw new MyUserException(response.ToString());
            }

        }

    }
}
