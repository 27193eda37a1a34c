using System.Reflection;
using DrareVel;
using log4net;

namespace ArgentSMS
{
    /// <summary>Told of a failure of the modem or the SMS service (port or service name, description, error code).</summary>
    public delegate bool BadSMSNotify(string port, string errorDescription, int errorCode);

    /// <summary>Called for each SMS read from the inbox; bShouldDelete removes it there.</summary>
    public delegate bool ProcessSMSCallback(string sender, string message, object data, out bool bShouldDelete);

    /// <summary>Sends and reads SMS messages.</summary>
    public abstract class SMS
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected GSMConfig config;
        protected BadSMSNotify notify;

        public string errorMessage { get; protected set; } = string.Empty;

        public virtual bool InitializeSMS(GSMConfig config, BadSMSNotify notify)
        {
            this.config = config;
            this.notify = notify;
            return config != null;
        }

        public abstract bool SendSMS(string phone, string message);

        // Hands the messages in the inbox to the callback: bReceivedOnly skips stored outgoing ones, bUnreadOnly read ones.
        // processed counts the messages handed on, failed those the callback refused or that could not be deleted.
        public abstract bool ReadSMS(ProcessSMSCallback callback, object data, bool bReceivedOnly, ref int processed, ref int failed, bool bUnreadOnly);

        protected bool Fail(string port, string description, int code)
        {
            errorMessage = description;
            log.ErrorFormat("{0}: {1} (error {2})", port, description, code);
            notify?.Invoke(port, description, code);
            return false;
        }
    }
}
