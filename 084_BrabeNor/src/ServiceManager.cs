// The Service Manager alert action (AAMMain's AlertServiceManagerTable), missing from the tree: it opens an incident
// through ServiceManagerApi.ServiceManagerClient at the URL and logon of SERVICEMANAGER.xml (DrareVel.ServiceManagerConfig),
// with the alert's parameters as the incident's fields.
using AAMCommon;
using BrabeNor.ServiceManagerApi;
using DrareVel;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BrabeNor
{
    public class ServiceManager : PelvatraAlert
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ServiceManagerConfig config { get; set; }
        public Dictionary<string, string> Parameters { get; set; }
        public string incidentID { get; set; }

        public bool IsLongRunning()
        {
            return false;
        }

        public bool FireAlert(IsShuttingDownCallback shuttingdown, GetAGVarCallback fnGetAGVar, GetCMDBXVarCallback fnGetCMDBXVar, GetCMDBXExtraVarCallback fnGetCMDBXExtraVar, LogLineCallback logger = null, object data = null)
        {
            try
            {
                var client = new ServiceManagerClient(new ServiceManagerClientConfig
                {
                    URL = config.URL, User = config.User, Password = Utilities.EncryptOrDecryptPassword(config.User, config.Password, false)
                });
                this.incidentID = client.CreateTicket(Parameters);
                Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, $"Successfully CREATED Service Manager Incident {this.incidentID}");
                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                logger?.Invoke(OmegaErrLevel.CRITICAL, ex.ExceptionToString(), data);
            }
            return false;
        }
    }
}
