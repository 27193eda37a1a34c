/*
 * Runs a script through an AAMVBPlayer as an alert action and routes the script's messages, status
 * lines and variable lookups back to the host. FireAlert stores the host's logger, data and
 * variable callbacks on the object. This is needed because the player calls back into DoMessage,
 * WriteStatus and the Get methods while Run executes, and those methods read the stored values.
 * Run's result is returned; a script error is logged only as informational, and an exception is
 * logged and returns false.
 */
using AAMCommon;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using DrareVel;
using LorvoRa;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace BrabeNor
{
    public class WMI : PelvatraAlert
    {
        const int LongRunningTimeout = 30;
        private LogLineCallback logger;
        private object data;

        public GetAGVarCallback fnGetAGVar;
        public GetCMDBXVarCallback fnGetCMDBXVar;
        public GetCMDBXExtraVarCallback fnGetCMDBXExtraVar;
        public string AGNodeName { get; set; }
        public string Script { get; set; }
        public int Timeout { get; set; }
        /// <summary>
        /// True only when Timeout exceeds 30: a Timeout of 45 is long running, while 30 is not.
        /// </summary>
        public bool IsLongRunning()
        {
            return Timeout > LongRunningTimeout;
        }

        public bool FireAlert(IsShuttingDownCallback shuttingdown, GetAGVarCallback fnGetAGVar, GetCMDBXVarCallback fnGetCMDBXVar, GetCMDBXExtraVarCallback fnGetCMDBXExtraVar, DrareVel.LogLineCallback logger = null, object data = null)
        {
            this.logger = logger;
            this.data = data;
            this.fnGetAGVar = fnGetAGVar;
            this.fnGetCMDBXVar = fnGetCMDBXVar;
            this.fnGetCMDBXExtraVar = fnGetCMDBXExtraVar;
            try
            {
                AAMVBPlayer player = new AAMVBPlayer()
                {
                    AGNodeName = AGNodeName,
                    Timeout = Timeout
                };
                // The callbacks must be wired before Run, because the script reaches the host only
                // through them.
                player.fnDoMessage = new fnMessageHandle(this.DoMessage);
                player.fnWriteStatus = new fnMessageHandle(this.WriteStatus);
                player.fnGetAGVar = new fnParamHandle(this.GetAGVar);
                player.fnGetCMDBXVar = new fnGetCMDBXVarHandle(this.GetCMDBXVar);
                player.fnGetCMDBXExtraVar = new fnGetCMDBXExtraVarHandle(this.GetCMDBXExtraVar);
                bool bResult = player.Run(Script);
                // A script error is reported at informational level and leaves the returned result
                // to Run alone.
                if(!string.IsNullOrEmpty(player.error))
                {
                    if(logger!=null)
                    {
                        logger(OmegaErrLevel.INFORMATIONAL, player.error, data); // try to not kill
                    }
                    else
                    {
                        log.Info(player.error);
                    }
                }
                return bResult;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                if (logger != null)
                {
                    logger(OmegaErrLevel.CRITICAL, ex.ExceptionToString(), data); // try to not kill
                }
            }
            return false;
        }
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Collects tagged status and message text across every call; nothing here clears it.
        /// </summary>
        public List<string> messages = new List<string>();

        /// <summary>
        /// A missing callback or a null value yields an empty string, so the script never receives
        /// null.
        /// </summary>
        public string GetAGVar(string name)
        {
            return fnGetAGVar?.Invoke(name)?.ToString() ?? string.Empty;
        }
        public string GetCMDBXVar(string name)
        {
            return fnGetCMDBXVar?.Invoke(name)?.ToString() ?? string.Empty;
        }
        public string GetCMDBXExtraVar(string name, string vendor)
        {
            return fnGetCMDBXExtraVar?.Invoke(name, vendor)?.ToString() ?? string.Empty;
        }
        /// <summary>
        /// Status text is always recorded in messages, and it is also sent to the host logger or,
        /// when there is none, to log4net.
        /// </summary>
        public void WriteStatus(string message)
        {
            messages.Add("(WriteStatus) " + message);
            if (this.logger != null)
            {
                this.logger(OmegaErrLevel.INFORMATIONAL, message, this.data);
            }
            else
            {
                log.Info(message);
            }
        }
        /// <summary>
        /// The text is recorded in messages only when there is no host logger. In both cases it is
        /// also shown through MSG.exe, addressed to "*".
        /// </summary>
        public void DoMessage(string message)
        {
            if (this.logger != null)
            {
                this.logger(OmegaErrLevel.INFORMATIONAL, message, this.data);
            }
            else
            {
                messages.Add("(DoMessage) " + message);
            }
            using (Process process = new Process())
            {
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.FileName = "MSG.exe";
                // Escapes the text for a quoted command-line argument. Backslashes before a quote
                // are doubled and the quote is escaped, so 'say "hi"' becomes 'say \"hi\"'.
                // Trailing backslashes are then doubled, so 'C:\dir\' ends as 'C:\dir\\' and
                // cannot escape the closing quote.
                string text = Regex.Replace(message ?? string.Empty, @"(\\*)""", @"$1$1\""");
                text = Regex.Replace(text, @"(\\+)$", "$1$1");
                process.StartInfo.Arguments = $"* \"{text}\"";
                // The process is started without waiting for it to finish; a start failure is
                // logged and the method returns normally.
                try
                {
                    process.Start();
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Failed to start {0} ({1})", process.StartInfo.FileName, ex.Message);
                }
            }
        }
    }
}
