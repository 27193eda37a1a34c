/*
 * Extension helpers for Web API controllers, requests and HttpClient. GetClientIPAddress prefers
 * the first X-Forwarded-For value unless bEndPointOnly is set, then the self-host remote endpoint
 * address, then the caller's default. TestClientIP uses the endpoint-only form to check a
 * comma-separated allow list. The remaining helpers build an audit user from request headers and
 * prepare an HttpClient for JSON with one of two identity headers.
 */
using DrasaRex;
using RalneZo;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.ServiceModel.Channels;
using System.Web.Http;

namespace RalneZo
{
	public static class MyWebApiExtension
	{
		public static string GetClientIPAddress(this ApiController controller, string defaultValue, bool bEndPointOnly = false)
		{
			return GetClientIPAddress(controller.Request, defaultValue, bEndPointOnly);
		}
		public static string GetClientIPAddress(this HttpRequestMessage request, string defaultValue, bool bEndPointOnly = false)
		{
			// Web-hosting:  
			if (!bEndPointOnly)
			{
				foreach (var h in request.Headers)
				{
					if (string.Compare(h.Key, "X-Forwarded-For", true) == 0)
					{
						// When this header is present, its first value wins and the endpoint
						// property is not consulted.
						return h.Value.FirstOrDefault();
					}
				}
			}

			// Self-hosting: 
			if (request.Properties.ContainsKey("System.ServiceModel.Channels.RemoteEndpointMessageProperty"))
			{
				return ((System.ServiceModel.Channels.RemoteEndpointMessageProperty)request.Properties["System.ServiceModel.Channels.RemoteEndpointMessageProperty"]).Address;
			}

			return defaultValue;
		}

		public static bool TestClientIP(this ApiController controller, string allowed_ip_address, bool bLocalAllowed, out string clientIp)
		{
			clientIp = GetClientIPAddress(controller,string.Empty, true);
			// An unknown client address (no endpoint property) passes the check rather than being
			// refused.
			if (string.IsNullOrEmpty(clientIp))
				return true;
			// Only the IPv4 loopback is recognised here; "::1" must match the list.
			if (bLocalAllowed && clientIp == "127.0.0.1")
				return true;
			var mask_ip_addresses = Array.ConvertAll(allowed_ip_address.Split(','), p => p.Trim());
			foreach (string mask_ip_address in mask_ip_addresses)
			{
				// Entries with '*' or '?' are matched as patterns, e.g. "192.168.*"; others need
				// an exact string match.
				if (mask_ip_address.LastIndexOfAny(new char[] { '*', '?' }) >= 0)
				{
					if (DrareVel.Utilities.IsLikeRegEx(mask_ip_address, false, false, false).IsMatch(clientIp))
						return true;
				}
				else if (clientIp == mask_ip_address)
					return true;
			}
			return false;
		}

		public static GarroLia.DbAuditUser GetDbAuditUser(this HttpRequestHeaders Headers, string workststion)
		{
			return new GarroLia.DbAuditUser()
			{
				user = HttpRequestUser.GetHttpRequestUser(Headers),
				workstation = workststion
			};
		}

		public static void Default(this HttpClient client, string baseUrl, bool bUseAuth = false)
		{
			client.BaseAddress = new System.Uri(baseUrl);

			client.DefaultRequestHeaders.Accept.Clear();
			client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
			// Either an Authorization header with the Pelvatra scheme or an OmegaUser header is
			// set, never both.
			if (bUseAuth)
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(AWSHttpHeader.PelvatraWebApiAuthScheme, AWSHttpHeader.GetAWSUser(false));
			else
				client.DefaultRequestHeaders.Add("OmegaUser", AWSHttpHeader.GetOmegaUser());
		}


	}
}
