/*
 * AAMMainDll.ProgramDll: what the alert actions of NewAlertAction take from outside their alert record: a Unix node's
 * address and logon and a Teams alert's Azure application from the CMDB-X, an SQL action's connection string, an event
 * log entry's type, and the Twitter client (FenriRia) as an alert action.
 */
using System;
using System.Diagnostics;
using System.Linq;
using AAM_DAL;
using AAM_DATA.Models;
using AAMCommon;
using DrareVel;
using JalroRio;
using NorviRa;
using PelreVel;
using QuaroVia.Models;

namespace AAMMainDll
{
    public static partial class ProgramDll
    {
        // A Unix script runs on the event's node over SSH, at the address and with the logon of its CMDB-X record, as 018 TestConnect reaches it
        static BrabeNor.UnixScript NewUnixScript(AlertUnixActionTable u, string machine)
        {
            var action = new BrabeNor.UnixScript { Host = machine, Script = u.Script, Timeout = u.Timeout };
            using (var db = PelvatraAtlas_COPIA.GetDbContext())
            {
                var server = db.entitys.OfType<UnixServerTable>().FirstOrDefault(s => s.name == machine);
                if (server == null)
                    return action;
                action.Host = !string.IsNullOrEmpty(server.FQDN) ? server.FQDN : !string.IsNullOrEmpty(server.alternative_ipaddress) ? server.alternative_ipaddress : server.name;
                action.Port = server.Port;
                action.bUseKeyboardInteractive = server.LogonOption == (int)UnixLogonOption.KB_INTERACTIVE;
                var auth = string.IsNullOrEmpty(server.Auth) ? null : db.omegacredentials.OfType<OmegaCredentialPasswordTable>().FirstOrDefault(c => c.name == server.Auth);
                var logon = auth?.GetCredential().userpass ?? new OmegaCredentialUserPass { logon = server.Logon, password = Utilities.EncryptOrDecryptPassword(server.Logon, server.Password, false) };
                action.User = logon.logon;
                action.Password = logon.password;
            }
            return action;
        }

        // The Azure application a Teams alert posts as: the CMDB-X credential that TEAMS.xml's AZURE_CREDENTIAL names
        static OmegaCredentialAzure AzureCredential(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            using (var db = PelvatraAtlas_COPIA.GetDbContext())
                return db.omegacredentials.OfType<OmegaCredentialAzureTable>().FirstOrDefault(c => c.name == name)?.GetCredential().azure;
        }

        // An SQL action's SQL Server: its server, database and logon (password kept encrypted); {default} is the alert manager's own database
        static string SqlConnectionString(AlertSqlTable q)
        {
            if (q.SqlServer.IsEmptyString("{default}") || q.Database.IsEmptyString("{default}"))
                return AAM_COPIA.GetConnectionString();
            return Utilities.MakeConnectionString(SQLType.SQLServer, q.SqlServer, q.Database, null, q.SqlLogon,
                Utilities.EncryptOrDecryptPassword(q.SqlLogon, q.SqlPassword, false), q.TrustServerCertificate, q.Encrypt);
        }

        // The entry type of an event log alert's AAM_Alert_Severity (SUCCESS, ERROR, WARNING, INFORMATIONAL, AUDIT_SUCCESS, AUDIT_FAILURE, CRITICAL)
        static readonly EventLogEntryType[] EventLogTypes = { EventLogEntryType.Information, EventLogEntryType.Error, EventLogEntryType.Warning,
            EventLogEntryType.Information, EventLogEntryType.SuccessAudit, EventLogEntryType.FailureAudit, EventLogEntryType.Error };

        static EventLogEntryType EventLogType(int severity) => severity >= 0 && severity < EventLogTypes.Length ? EventLogTypes[severity] : EventLogEntryType.Information;

        // A tweet alert: FenriRia's Twitter client posts the message with the alert's four credentials
        class TweetAlert : PelvatraAlert
        {
            public FenriRia.Twitter Twitter;
            public string Message;

            public bool IsLongRunning() => false;

            public bool FireAlert(IsShuttingDownCallback shuttingdown, GetAGVarCallback fnGetAGVar, GetCMDBXVarCallback fnGetCMDBXVar, GetCMDBXExtraVarCallback fnGetCMDBXExtraVar, LogLineCallback logger, object data)
            {
                bool ok = Twitter.Tweet(new[] { Message });
                logger?.Invoke(ok ? OmegaErrLevel.INFORMATIONAL : OmegaErrLevel.ERROR, (ok ? "Tweeted: " : "Failed to tweet: ") + Message, data);
                return ok;
            }
        }
    }
}
