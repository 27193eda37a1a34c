/*
 * Gathers alert settings into one object, with a separate list of rows for each kind of alert
 * action. It overrides two base members so that every instance reports the same fixed table name
 * and category.
 */
using System.Collections.Generic;
using AAM_DATA.Models;

namespace AAMHelper.XferData
{
    public partial class AlertXferDataJson : AAMXferDataJson
    {
        /// <summary>
        /// No list is initialized here, so any list not assigned stays null rather than empty.
        /// </summary>
        public List<AlertServiceNowTable> servicenow { get; set; }
        public List<AlertServiceManagerTable> servicemanager { get; set; }
        public List<AlertOpsGenieTable> opsgenie { get; set; }
        public List<AlertBeepTable> beep { get; set; }
        public List<AlertTeamsTable> teams { get; set; }
        public List<AlertEmailTable> email { get; set; }
        public List<AlertMessageTable> message { get; set; }
        public List<AlertRebootTable> reboot { get; set; }
        public List<AlertSnmpTable> snmp { get; set; }
        public List<AlertCommandTable> command { get; set; }
        public List<AlertAS400Table> as400 { get; set; }
        public List<AlertSqlTable> sql { get; set; }
        public List<AlertServiceTable> service { get; set; }
        public List<AlertSMSTable> sms { get; set; }
        public List<AlertUnixActionTable> unix { get; set; }
        public List<AlertWMIActionTable> wmi { get; set; }
        public List<AlertHelpDeskTable> helpdesk { get; set; }
        public List<AlertEventLogTable> eventlog { get; set; }
        public List<AlertPSTable> ps { get; set; }
        public List<AlertTweetTable> tweet { get; set; }

        /// <summary>
        /// The name is a constant and does not depend on which lists hold data.
        /// </summary>
        public override string GetSqlTableName()
        {
            return "VALNEVO_AAM_ALERT";
        }

        /// <summary>
        /// Fixed label, the same for every instance.
        /// </summary>
        public override string GetCategory()
        {
            return "Alert";
        }
    }
}
