/*
 * Publishes an array of messages as tweets using the four credential properties, and reports
 * success as one Boolean. Credentials are applied before any message is sent, and sending stops at
 * the first failure, which is logged.
 */
using DrareVel;
using System;
using System.Reflection;
using Tweetinvi;

namespace FenriRia
{
    public class Twitter
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public String UserAccessToken { get; set; }
        public String UserAccessSecret { get; set; }
        public String ConsumerKey { get; set; }
        public String ConsumerSecret { get; set; }

        public Boolean Tweet(String[] messages)
        {
            try
            {
                // Sets the credentials the later PublishTweet calls rely on, so all four
                // properties should be filled before calling Tweet.
                var user = Auth.SetUserCredentials(ConsumerKey, ConsumerSecret, UserAccessToken, UserAccessSecret);
                if (user == null)
                {
                    log.Error("Failed to authenticate with Twitter");
                    return false;
                }
                // Messages go out in array order; if the second of three fails, the first stays
                // published and the third is never sent.
                foreach (var message in messages)
                {
                    var tweet = Tweetinvi.Tweet.PublishTweet(message);
                    if (tweet == null)
                    {
                        log.ErrorFormat("Failed to tweet: {0}",message);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so callers see it only as false.
                log.FatalFormat("Unhandled Exception in {0}: {1}",MethodInfo.GetCurrentMethod().Name,e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }
            return false;
        }
    }
}
