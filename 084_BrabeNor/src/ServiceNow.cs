/*
 * Creates, resolves or updates a ServiceNow incident as an alert action. FireAlert builds a client
 * from config, the assignment group and the caller, flattens Parameters into a name-to-value map,
 * and picks the call by state. An empty incidentID means a new incident is created; incidentID and
 * incidentNum are then kept, so the next FireAlert on the same object acts on that incident.
 * Success returns true; any exception is stored in exception, logged, passed to the logger as
 * critical, and false is returned.
 */
using AAMCommon;
using BrabeNor.ServiceNowApi;
using System;
using System.Collections.Generic;
using System.Reflection;
using DrareVel;
using Microsoft.SqlServer.Server;
using System.Security.Policy;
namespace BrabeNor
{
    public class ServiceNow : PelvatraAlert
    {
        public ServiceNowConfig config { get; set; }

        public string CallerId { get; set; }
        public string AssignmentGroupId { get; set; }
        public List<ServiceNowParameter> Parameters { get; set; }

        public string Machine { get; set; }
        public string Message { get; set; }
        public string Summary { get; set; }
        public string ConsoleComment { get; set; }
        public string incidentID { get; set; }
        public string incidentNum { get; set; }
        public string exception { get; set; }
        public HelpDeskOperation Operation { get; set; }
        /// <summary>
        /// Always false, so callers don't treat this alert as long running.
        /// </summary>
        public bool IsLongRunning()
        {
            return false;
        }

        public bool FireAlert(IsShuttingDownCallback shuttingdown, GetAGVarCallback fnGetAGVar, GetCMDBXVarCallback fnGetCMDBXVar, GetCMDBXExtraVarCallback fnGetCMDBXExtraVar, DrareVel.LogLineCallback logger = null, object data = null)
        {            
            // Cleared first so that exception reflects only this call.
            this.exception = string.Empty;
            try
            {
                ServiceNowClient client = new ServiceNowClient(
                    new ServiceNowClientConfig(config, AssignmentGroupId, CallerId)
                    );

                Dictionary<string,string> parameters = new Dictionary<string, string>();
                // Entries with an empty name are skipped, and when names repeat, the last value
                // wins.
                if (this.Parameters?.Count>0)
                {
                    foreach (var parameter in this.Parameters)
                    {
                        if(!string.IsNullOrEmpty(parameter.name))
                            parameters[parameter.name] = parameter.value;
                    }
                }
                // No stored incident id means this is the first event, so a ticket is created and
                // both its id and its number are kept for later calls.
                if (string.IsNullOrEmpty(this.incidentID))
                {
                    // create a new ticket
                    this.incidentID = client.CreateTicket(this.Message, Summary, this.ConsoleComment, parameters, out string number);
                    this.incidentNum = number;
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, $"Successfully CREATED ServiceNow Ticket#{this.incidentNum} ({this.incidentID})");
                }
                else if (this.Operation == HelpDeskOperation.RESOLVE)
                {
                    // Resolve closes the ticket, passing "Closed" along with the message.
                    client.CloseTicket(this.incidentID, this.Message, "Closed", parameters);
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, $"Successfully RESOLVED ServiceNow Ticket#{this.incidentNum} ({this.incidentID})");
                }
                else if (this.Operation == HelpDeskOperation.ACKNOWLEDGE)
                {
                    client.UpdateTicket(this.incidentID, this.Message, parameters);
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, $"Successfully ACKNOWLEDGED ServiceNow Ticket#{this.incidentNum} ({this.incidentID})");
                }
                else
                {
                    // Any other operation makes the same update call as ACKNOWLEDGE; only the
                    // logged wording differs.
                    client.UpdateTicket(this.incidentID, this.Message, parameters);
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, $"Successfully UPDATED ServiceNow Ticket#{this.incidentNum} ({this.incidentID})");
                }
                return true;
            }
            catch (Exception ex)
            {
                this.exception = ex.ExceptionSimpleToString();
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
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
