/*
 * Posts an alert to a Microsoft Teams channel and follows up on the same message for later events.
 * FireAlert builds a client configuration from the shared TeamsConfig and from this object's Azure
 * credentials, channel, flow URL and token scope. It then collects the user parameters, adds
 * reserved fields, and either creates a message when MessageId is empty or posts a resolution,
 * acknowledgement or note against the existing one. The new MessageId is kept on the object, so a
 * later FireAlert updates that thread. Success returns true; any exception is stored in exception,
 * logged, passed to the logger as critical, and false is returned.
 */
using AAMCommon;
using NorviRa;
using DrareVel;
using BrabeNor.TeamsApi;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;

namespace BrabeNor
{
    public class Teams : PelvatraAlert
    {
        public TeamsConfig config { get; set; }
        public string ApplicationId { get; set; }
        public string DirectoryId { get; set; }
        public string CertificateThumbPrint { get; set; }
        public int AzureCloudInstance { get; set; }
        public string TeamId { get; set; }
        public string ChannelId { get; set; }
        public string PowerAutomateUrl { get; set; }
        public List<TeamsParameter> Parameters { get; set; }

        public string Machine { get; set; }
        public string Message { get; set; }
        public string Summary { get; set; }
        public string ConsoleComment { get; set; }
        public Guid? EventUuid { get; set; }
        public string MessageId { get; set; }
        public bool bUseAdaptiveCard { get; set; }
        public int Importance { get; set; }
        public string PublicFQDN { get; set; }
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
                TeamsClientConfig clientConfig = new TeamsClientConfig(config);
                clientConfig.azure = new OmegaCredentialAzure { 
                    ApplicationId = ApplicationId, 
                    DirectoryId = DirectoryId, 
                    CertificateThumbPrint = CertificateThumbPrint, 
                    AzureCloudInstance = AzureCloudInstance 
                };
                // Team and channel are overridden only as a pair: if either is empty, both come
                // from config, so a team from one source is never matched with a channel from the
                // other.
                if (string.IsNullOrEmpty(this.TeamId)||string.IsNullOrEmpty(this.ChannelId))
                {
                    clientConfig.TeamId = config.TeamId;    // use defailt team ID
                    clientConfig.ChannelId = config.ChannelId; // use default channel ID
                }
                else
                {
                    clientConfig.TeamId = this.TeamId;
                    clientConfig.ChannelId = this.ChannelId;
                }
                // An empty per-alert flow URL falls back to the configured one.
                clientConfig.Url = string.IsNullOrEmpty(this.PowerAutomateUrl) ? config.PowerAutomateUrl : PowerAutomateUrl;


                // A configured scope always wins; only without one does the scope follow the cloud
                // instance.
                if (!string.IsNullOrEmpty(config.Scope))
                {
                    clientConfig.Scope = config.Scope;
                }
                else
                {
                    // Define the client configuration
                    switch ((AzureCloudInstanceType)AzureCloudInstance.Int2Enum(AzureCloudInstanceType.PUBLIC))
                    {
                        case AzureCloudInstanceType.PUBLIC:
                        case AzureCloudInstanceType.CHINA:
                        case AzureCloudInstanceType.US:
                        default:
                            clientConfig.Scope = "https://service.flow.microsoft.com//.default";
                            break;
                        case AzureCloudInstanceType.DOD:
                            clientConfig.Scope = "https://gov.service.flow.microsoft.us/.default";
                            break;
                        case AzureCloudInstanceType.GCCHIGH:
                            clientConfig.Scope = "https://high.service.flow.microsoft.us/.default";
                            break;
                        case AzureCloudInstanceType.GERMANY:
                            clientConfig.Scope = "https://service.flow.appsplatform.us/.default";
                            break;
                    }
                }
                // The card choice, importance and public FQDN go to the client as well as into the
                // parameters built below.
                TeamsClient client = new TeamsClient(clientConfig, this.bUseAdaptiveCard, this.Importance, this.PublicFQDN);
                Dictionary<string,string> parameters = new Dictionary<string, string>();
                // Entries with an empty name are skipped, and when names repeat, the last value
                // wins.
                if (this.Parameters?.Count>0)
                {
                    foreach (TeamsParameter parameter in this.Parameters)
                    {
                        if(!string.IsNullOrEmpty(parameter.name))
                            parameters[parameter.name] = parameter.value;
                    }
                }
                // Reserved keys are written after the user's parameters, so node, event_uuid,
                // fqdn, importance and status replace any user entries with the same name.
                parameters["node"] = Machine;
                if(this.EventUuid!=null)
                {
                    parameters["event_uuid"] = this.EventUuid?.ToString();
                }
                parameters["fqdn"] = this.PublicFQDN;
                // Importance 1 gives an "Important" prefix, 2 gives an "Urgent" prefix, and any
                // other value, 0 included, gives an empty one; for example, 2 puts "*** Urgent ***
                // " in the importance field.
                switch(this.Importance)
                {
                    case 1:                 // Important
                        parameters["importance"] = "*** Important *** ";
                        break;
                    case 2:                 // Urgent
                        parameters["importance"] = "*** Urgent *** ";
                        break;
                    default:                // Normal
                        parameters["importance"] = string.Empty;
                        break;
                }
                // No stored message id means this is the first event: the message is created with
                // status "Created" and the returned id is kept.
                if (string.IsNullOrEmpty(MessageId))
                {
                    parameters["status"] = "Created";
                    MessageId = client.CreateTicket(this.Message, this.Summary, this.ConsoleComment, parameters);
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, $"Successfully CREATED Teams Message#{MessageId}");
                }
                else if (this.Operation == HelpDeskOperation.RESOLVE)
                {
                    // The status values "Resolved", "Answered" and "Note" tell each follow-up post
                    // what kind of event it reports.
                    parameters["status"] = "Resolved";
                    client.UpdateTicket(MessageId, this.Message, parameters);
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, $"Successfully Posted Resolution Teams Message#{MessageId}");
                }
                else if (this.Operation == HelpDeskOperation.ACKNOWLEDGE)
                {
                    parameters["status"] = "Answered";
                    client.UpdateTicket(MessageId, this.Message, parameters);
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, $"Successfully Posted Acknowledgement Teams Message#{MessageId}");
                }
                else
                {
                    parameters["node"] = Machine;
                    parameters["status"] = "Note";
                    if (this.EventUuid != null)
                    {
                        parameters["event_uuid"] = this.EventUuid?.ToString();
                    }
                    client.UpdateTicket(MessageId, this.Message, parameters);
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, $"Successfully Posted Note Teams Message#{MessageId}");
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
