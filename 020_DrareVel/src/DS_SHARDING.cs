/*
 * Lists the time units a sharded table can be split by; Sharding.Advance moves one unit per value,
 * and treats any value other than hour, month or year as a day.
 */
using System.Management.Automation;
using System.Management;
using System.IO.Ports;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Net = System.Net;
using Sec = System.Net.NetworkInformation;
using Smtp = System.Net.Mail;
using log4net;

#region schedule_calendar_enum

namespace DrareVel
{
#region DS_SHARDING_Enum

    public enum DS_SHARDING {
        SHARDING_HOUR = 0,
        SHARDING_DAY,
        SHARDING_MONTH,
        SHARDING_YEAR
    }

#endregion // DS_SHARDING_Enum

}

#endregion
