/*
 * Prepares an HttpClient for the service-desk API. It points the client at the configured URL,
 * asks for JSON replies, and attaches Basic credentials that every later request carries.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Text;

namespace BrabeNor.ServiceManagerApi
{
    public static class HttpClientExtensions
    {
        public static void Default(this HttpClient client, ServiceManagerClientConfig config)
        {
            client.BaseAddress = new Uri(config.URL);
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(
                new MediaTypeWithQualityHeaderValue("application/json")
            );
            string authinfo = string.Format("{0}:{1}", config.User, config.Password);
            // Basic auth sends "user:password" in Base64. Encoding.UTF8 keeps every character,
            // including non-ASCII ones, before the Base64 step.
            var base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(authinfo));
                     
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", base64);            

        }
    }
}
