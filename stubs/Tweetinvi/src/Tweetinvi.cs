// Stand-in for the Tweetinvi Twitter client (no registry here serves it): only the members 101_FenriRia calls.
// Auth.SetUserCredentials keeps the four OAuth credentials; Tweet.PublishTweet posts the status to
// <base>/1.1/statuses/update.json, signed with OAuth 1.0a HMAC-SHA1 over those credentials, and returns the posted
// tweet, or null when the service refuses it or cannot be reached. Base URL: appSetting TwitterApiBaseUrl, else
// TWITTER_API_BASE_URL, else https://api.twitter.com.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Tweetinvi
{
    public class TwitterCredentials
    {
        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
        public string AccessToken { get; set; }
        public string AccessTokenSecret { get; set; }
    }

    public static class Auth
    {
        public static TwitterCredentials Credentials { get; private set; }

        // The credentials later calls are signed with
        public static TwitterCredentials SetUserCredentials(string consumerKey, string consumerSecret, string userAccessToken, string userAccessSecret)
        {
            Credentials = new TwitterCredentials { ConsumerKey = consumerKey, ConsumerSecret = consumerSecret, AccessToken = userAccessToken, AccessTokenSecret = userAccessSecret };
            return Credentials;
        }
    }

    public class Tweet
    {
        public string IdStr { get; set; }
        public string Text { get; set; }

        static string BaseUrl => (ConfigurationManager.AppSettings["TwitterApiBaseUrl"] ?? Environment.GetEnvironmentVariable("TWITTER_API_BASE_URL")
            ?? "https://api.twitter.com").TrimEnd('/');

        static string Escape(string s) => Uri.EscapeDataString(s ?? string.Empty);

        // OAuth 1.0a Authorization header of a request: HMAC-SHA1 of the method, URL and all parameters, keyed by both secrets
        static string OAuthHeader(TwitterCredentials c, string method, string url, IDictionary<string, string> bodyParameters)
        {
            var oauth = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                ["oauth_consumer_key"] = c.ConsumerKey,
                ["oauth_nonce"] = Guid.NewGuid().ToString("N"),
                ["oauth_signature_method"] = "HMAC-SHA1",
                ["oauth_timestamp"] = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString(),
                ["oauth_token"] = c.AccessToken,
                ["oauth_version"] = "1.0"
            };
            string parameters = string.Join("&", oauth.Concat(bodyParameters).Select(p => Escape(p.Key) + "=" + Escape(p.Value)).OrderBy(p => p, StringComparer.Ordinal));
            string baseString = method + "&" + Escape(url) + "&" + Escape(parameters);
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Escape(c.ConsumerSecret) + "&" + Escape(c.AccessTokenSecret))))
                oauth["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
            return "OAuth " + string.Join(", ", oauth.Select(p => Escape(p.Key) + "=\"" + Escape(p.Value) + "\""));
        }

        public static Tweet PublishTweet(string text)
        {
            var credentials = Auth.Credentials;
            if (credentials == null)
                return null;
            string url = BaseUrl + "/1.1/statuses/update.json";
            var body = new Dictionary<string, string> { ["status"] = text };
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Headers[HttpRequestHeader.Authorization] = OAuthHeader(credentials, "POST", url, body);
            byte[] data = Encoding.ASCII.GetBytes("status=" + Escape(text));
            try
            {
                using (var stream = request.GetRequestStream())
                    stream.Write(data, 0, data.Length);
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var json = JObject.Parse(reader.ReadToEnd());
                    return new Tweet { IdStr = (string)json["id_str"], Text = (string)json["text"] ?? text };
                }
            }
            catch (WebException)
            {
                return null;
            }
        }
    }
}
