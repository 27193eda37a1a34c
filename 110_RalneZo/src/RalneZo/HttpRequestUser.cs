/*
 * Extracts caller identity from Web API request headers. GetHttpRequestUser scans headers in order
 * and returns on the first OmegaUser header, parsed by CoreHelper.ParseOmegaUserToken, which also
 * yields the user type, or on the first Authorization header carrying Basic credentials. Other
 * helpers read a forwarded user name and a list of ancestor GUIDs. Failures are swallowed and give
 * null or an empty list.
 */
using DrareVel;
using DrasaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;

namespace RalneZo
{
	public class HttpRequestUser
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public static string GetHttpRequestUser(HttpRequestHeaders Headers, out OmegaUserType eDemoUserType, bool bPreAuth = false)
		{
			eDemoUserType = OmegaUserType.NotDefined;
			try
			{
				foreach (var h in Headers)
				{
					// Header names are compared case-insensitively; an Authorization header that
					// isn't Basic is skipped and scanning continues.
					if (string.Compare(h.Key, "OmegaUser", true) == 0)
					{
						try
						{
							return CoreHelper.ParseOmegaUserToken(h.Value.FirstOrDefault(), out eDemoUserType);
						}
						catch(Exception e)
						{
							log.WarnFormat("Bad Auth. Exception: {0}", e.ExceptionSimpleToString());
							return null;
						}
					}
					else if (string.Compare(h.Key, "Authorization", true) == 0)
					{
						var data = h.Value.FirstOrDefault();
						if (data.StartsWith("Basic "))
						{
							UTF8Encoding encoding = new UTF8Encoding();
							var base64Encoded = data.ToString().Substring("Basic ".Length).Trim();
							string cvtData;
							string[] parts;
							string user, password;
							try
							{
								var bytes = Convert.FromBase64String(base64Encoded);
								cvtData = encoding.GetString(bytes);
							}
							catch
							{
								return null;
							}

							parts = cvtData.Split(':');
							// The decoded text must hold exactly one colon, so a password
							// containing ':' gives null.
							if (parts.Length != 2)
								return null;

							user = parts[0];
							password = parts[1];

							// With bPreAuth the result is "Basic:user:password" instead of just
							// the user name.
							return bPreAuth ? string.Format("Basic:{0}:{1}", user, password) : user;
						}
					}
				}
			}
			catch { }
			return null;
		}

		public static string GetHttpRequesWIAUser(HttpRequestHeaders Headers)
		{
			string WIAUser = null;

			try
			{
				foreach (var h in Headers)
				{
					if (string.Compare(h.Key, "X-Forwarded-User", true) == 0)
					{
						WIAUser = h.Value.FirstOrDefault();
						return WIAUser;
					}
				}
			}
			catch { }
			return null;
		}

		public static string GetHttpRequestUser(HttpRequestHeaders Headers)
		{
			OmegaUserType eDemoUserType;
			return GetHttpRequestUser(Headers, out eDemoUserType);
		}

		public static List<string> GetHttpRequestAncestorGuids(HttpRequestHeaders Headers)
		{
			List<string> ret = new List<string>();
			try
			{
				foreach (var h in Headers)
				{
					if (string.Compare(h.Key, "OmegaAncestors", true) == 0)
					{
						var data = h.Value.FirstOrDefault();
						if (string.IsNullOrEmpty(data))
							return ret;
						else
							return Array.ConvertAll(data.Split(','), p => p.Trim().ToLower()).ToList();
					}
				}
			}
			catch { }
			return ret;
		}


	}
}
