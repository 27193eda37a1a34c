/*
 * Sends one alert action to the paging service through OpsGenieClient, with FireAlert reading
 * Operation to choose between closing an alert, posting a note to it, or creating it from the
 * string properties. All three address the alert by an alias taken from EventUuid, so close and
 * note calls reach the alert that a create with the same EventUuid made. Success is logged as
 * informational, while any exception is kept in exception, logged, and reported as false.
 */
using AAMCommon;
using BrabeNor.OpsGenieApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DrareVel;

namespace BrabeNor
{
    public class OpsGenie : PelvatraAlert
    {
        public OpsGenieClientConfig config { get; set; }

        public string Priority { get; set; }
        public string Message { get; set; }
        public string Description { get; set; }
        public string Note { get; set; }
        public string Teams { get; set; }
        public string Recipients { get; set; }
        public string Actions { get; set; }
        public string Tags { get; set; }
        public Dictionary<string, string> Parameters { get; set; }

        public string Machine { get; set; }
        public Guid? EventUuid { get; set; }
        public string exception { get; set; }
        public HelpDeskOperation Operation { get; set; }
        public bool IsLongRunning()
        {
            return false;
        }

        /// <summary>
        /// Turns a comma- or semicolon-separated list into trimmed entries: "ops; dba,,web" gives
        /// [ops, dba, web], and null or an empty string gives an empty list, so the alert never
        /// gets null lists.
        /// </summary>
        static List<string> Split(string list) => (list ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(m => m.Trim()).ToList();

        public bool FireAlert(IsShuttingDownCallback shuttingdown, GetAGVarCallback fnGetAGVar, GetCMDBXVarCallback fnGetCMDBXVar, GetCMDBXExtraVarCallback fnGetCMDBXExtraVar, DrareVel.LogLineCallback logger = null, object data = null)
        {
            // Cleared first so the property only describes a failure of this call.
            this.exception = string.Empty;
            try
            {
                OpsGenieClient client = new OpsGenieClient(config);
                // Without an EventUuid a fresh Guid is made, which no earlier create used as its
                // alias.
                string alias = EventUuid?.ToString() ?? Guid.NewGuid().ToString();
                if (this.Operation == HelpDeskOperation.RESOLVE)
                {
                    client.CloseAlert(alias, this.Message);
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, $"Successfully CLOSED OpsGenie Alert {alias}");
                }
                else if (this.Operation == HelpDeskOperation.ADD_NOTE || this.Operation == HelpDeskOperation.ACKNOWLEDGE)
                {
                    client.AddNote(alias, this.Message);
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, $"Successfully Posted Note to OpsGenie Alert {alias}");
                }
                else
                {
                    // Any other Operation creates an alert; Machine fills both Entity and Source.
                    var alert = new Alert
                    {
                        Message = this.Message, Description = this.Description, Note = this.Note, Priority = this.Priority, Alias = alias,
                        Entity = this.Machine, Source = this.Machine, Teams = Split(this.Teams), Recipients = Split(this.Recipients),
                        Actions = Split(this.Actions), Tags = Split(this.Tags), Parameters = this.Parameters
                    };
                    string requestId = client.CreateAlert(alert);
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, $"Successfully CREATED OpsGenie Alert {alias} (request {requestId})");
                }
                return true;
            }
            catch (Exception ex)
            {
                // On failure the short text goes to exception for the caller, and the full text
                // goes to log4net at fatal level and, when a callback exists, to that callback as
                // CRITICAL.
                this.exception = ex.ExceptionSimpleToString();
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                if (logger != null)
                {
                    logger(OmegaErrLevel.CRITICAL, ex.ExceptionToString(), data);
                }
            }
            return false;
        }
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
