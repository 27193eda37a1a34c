// Stand-in for the Meraki dashboard API client library that 196_DalbeVel calls (no registry here serves one): only the
// members it uses, calling the dashboard's REST API (base URL from appSetting MerakiApiBaseUrl or MERAKI_API_BASE_URL).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json;

namespace MerakiApi
{
    public class MrkDevice
    {
        public string name { get; set; }
        public string serial { get; set; }
        public string mac { get; set; }
        public string model { get; set; }
        public string networkId { get; set; }
        public string lanIp { get; set; }
        public string status { get; set; }
    }

    public class MrkClient
    {
        public string id { get; set; }
        public string mac { get; set; }
        public string ip { get; set; }
        public string description { get; set; }
        public string mdnsName { get; set; }
        public string recentDeviceSerial { get; set; }
    }

    public class MrkOrganization
    {
        public string id { get; set; }
        public string name { get; set; }
        public List<MrkDevice> devices { get; set; } = new List<MrkDevice>();
    }

    public class MrkOrganizations
    {
        public List<MrkOrganization> organizations { get; set; } = new List<MrkOrganization>();
    }

    public static class MrkInfrastructure
    {
        private static string apiKey;
        private static string userAgent = "MerakiApi";

        public static string BaseUrl
        {
            get
            {
                return (ConfigurationManager.AppSettings["MerakiApiBaseUrl"] ?? Environment.GetEnvironmentVariable("MERAKI_API_BASE_URL")
                    ?? "https://api.meraki.com/api/v1").TrimEnd('/');
            }
        }

        public static void SetApiKey(string key)
        {
            apiKey = key;
        }

        // every organization the API key sees, with its devices and their status
        public static MrkOrganizations GetOrganizations(string caller, int retry)
        {
            if (!string.IsNullOrEmpty(caller)) userAgent = "MerakiApi " + caller;
            var result = new MrkOrganizations();
            foreach (var org in Get<List<MrkOrganization>>("/organizations", retry))
            {
                org.devices = Get<List<MrkDevice>>("/organizations/" + org.id + "/devices", retry);
                var statuses = Get<List<MrkDevice>>("/organizations/" + org.id + "/devices/statuses", retry)
                    .Where(s => s.serial != null).GroupBy(s => s.serial).ToDictionary(g => g.Key, g => g.First().status);
                foreach (var device in org.devices)
                    if (device.serial != null && statuses.TryGetValue(device.serial, out string status)) device.status = status;
                result.organizations.Add(org);
            }
            return result;
        }

        // GET of one API path; a 429 (rate limit) or a network failure is tried again up to retry times
        internal static T Get<T>(string path, int retry)
        {
            if (string.IsNullOrEmpty(apiKey))
                throw new InvalidOperationException("No Meraki API key is set");
            for (int i = 0; ; i++)
            {
                var request = (HttpWebRequest)WebRequest.Create(BaseUrl + path);
                request.Headers["X-Cisco-Meraki-API-Key"] = apiKey;
                request.Accept = "application/json";
                request.UserAgent = userAgent;
                try
                {
                    using (var response = (HttpWebResponse)request.GetResponse())
                    using (var reader = new StreamReader(response.GetResponseStream()))
                        return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
                }
                catch (WebException ex) when (i < retry && ((ex.Response as HttpWebResponse)?.StatusCode == (HttpStatusCode)429 || ex.Response == null))
                {
                    // The dashboard answers a 429 with a Retry-After header, but this stub ignores
                    // it and waits a fixed second. Once the retries are spent, or on any other
                    // HTTP error status, the WebException reaches the caller.
                    Thread.Sleep(1000);
                }
            }
        }
    }

    public static class MrkNetwork
    {
        // clients seen in the network over the last timespan (one page of up to 1000, or all pages)
        public static List<MrkClient> GetClients(string networkId, bool bAllPages, TimeSpan timespan)
        {
            var clients = new List<MrkClient>();
            string startingAfter = null;
            do
            {
                var page = MrkInfrastructure.Get<List<MrkClient>>(string.Format("/networks/{0}/clients?timespan={1}&perPage=1000{2}",
                    networkId, (int)timespan.TotalSeconds, startingAfter == null ? "" : "&startingAfter=" + Uri.EscapeDataString(startingAfter)), 0);
                clients.AddRange(page);
                startingAfter = page.Count >= 1000 ? page.Last().id : null;
            } while (bAllPages && startingAfter != null);
            return clients;
        }
    }
}
