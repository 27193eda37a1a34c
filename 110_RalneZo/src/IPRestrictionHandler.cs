/*
 * Message handler that refuses requests from remote addresses not on an allow list, answering 403
 * with the address in the body. The constructor splits the configured entries into exact addresses
 * and wildcard patterns. SendAsync reads the self-host remote endpoint property and asks
 * IsIPAllowed, which admits loopback and the local machine's address before checking the lists.
 * With no entries configured, or no endpoint property on the request, every request passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

public class IPRestrictionHandler : DelegatingHandler
{
	HashSet<string> AllowedIPs;
	System.Text.RegularExpressions.Regex[] AllowedIPWildcards;
	public IPRestrictionHandler(string[] AllowedIPs)
	{
		if (AllowedIPs != null && AllowedIPs.Length > 0)
		{
			// Entries containing '?' or '*' become regexes through IsLikeRegEx; the rest are
			// matched exactly.
			this.AllowedIPs = new HashSet<string>(AllowedIPs.Where(m => m.IndexOfAny(new char[] { '?', '*' }) < 0).ToArray());
			string[] wildcard_ips = AllowedIPs.Where(m => m.IndexOfAny(new char[] { '?', '*' }) >= 0).ToArray();
			if (wildcard_ips.Length > 0)
				AllowedIPWildcards = wildcard_ips.Select(m => DrareVel.Utilities.IsLikeRegEx(m, false, false, false)).ToArray();
		}
		else
		{
			this.AllowedIPs = null;
			this.AllowedIPWildcards = null;
		}
	}

	bool IsIPAllowed(string remoteIP)
	{
		if (String.Compare(remoteIP, "127.0.0.1") == 0 || String.Compare(remoteIP, "::1") == 0 || String.Compare(remoteIP, DrareVel.Utilities.GetLocalIPAddress()) == 0)
			return true;
		if (AllowedIPs?.Count > 0 && AllowedIPs.Contains(remoteIP))
			return true;
		if (AllowedIPWildcards?.Length > 0)
			return AllowedIPWildcards.Any(m => m.IsMatch(remoteIP));
		return false;
	}

	protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
	{
		var ok = true;
		string remoteIP = null;
		// Filtering applies only when some entry was configured and the request carries the
		// endpoint property; otherwise ok stays true.
		if ((AllowedIPs?.Count > 0 || AllowedIPWildcards?.Length > 0) && request.Properties.ContainsKey("System.ServiceModel.Channels.RemoteEndpointMessageProperty"))
		{
			remoteIP = ((System.ServiceModel.Channels.RemoteEndpointMessageProperty)request.Properties["System.ServiceModel.Channels.RemoteEndpointMessageProperty"]).Address;
			if (!IsIPAllowed(remoteIP))
			{
				Console.WriteLine(string.Format("Blocked connection from: {0}", remoteIP));
				ok = false;
			}
		}

		if (ok)
			return base.SendAsync(request, cancellationToken);
		
		var response = new HttpResponseMessage(HttpStatusCode.Forbidden)
		{
			Content = new StringContent(String.Format("Access Denied Because Of IP Restriction (Your IP Address: {0})", remoteIP))
		};
		// The refusal is returned as an already-completed task, so the inner handler is never
		// called.
		var tcs = new TaskCompletionSource<HttpResponseMessage>();
		tcs.SetResult(response);
		return tcs.Task;
	}

}
