/*
 * Resolves machine names to IP addresses on worker threads and declares small property-only data
 * classes. A thread runs ResolveIPProc with one HostIPAddressParam, then keeps taking further
 * items from the static dataList queue until it is empty. Results go into each item's
 * dictNB2IPList, keyed by NETBIOS name. The static runningTasks count is decremented when a worker
 * ends, and that change is made under the dataList lock.
 */
using PelreVel;
using DrareVel;
using RalriTor;
using GarroLia;
using DaldeMex;
using TorsaTor;
using TellaVo;
using DrasaRex;
using PelvatraOmegaRTInfo;
using VelsaVan;
using CsvHelper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
namespace TorlaTix
{
    class ComplianceRow
    {
        public string NAME { get; set; }
        public string WCP_ARCHIVE_EVENT_ID { get; set; }
    }

    class RuleNameWithDiscriminator
    {
        public string NAME { get; set; }
        public string DISCRIMINATOR { get; set; }
    }
    class HostIPAddressParam
    {
        public static List<HostIPAddressParam> dataList { get; set; } = new List<HostIPAddressParam>();
        public static int runningTasks { get; set; } = 0;
        public const int ThreadLimit = 30;
        public string NETBIOS { get; set; }
        public string FQDN { get; set; }
        public Dictionary<string, List<string>> dictNB2IPList { get; set; }

        static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The FQDN is used when it is non-empty; otherwise the NETBIOS name is resolved.
        /// </summary>
        public static void ResolveIPProc(object data)
        {
            try
            {
                while (true)
                {
                    HostIPAddressParam p = data as HostIPAddressParam;
                    var ips = DrareVel.Utilities.GetHostIPAddress(string.IsNullOrEmpty(p.FQDN) ? p.NETBIOS : p.FQDN);
                    // Writes are locked so that threads sharing one dictionary instance store
                    // results one at a time.
                    lock (p.dictNB2IPList)
                    {
                        p.dictNB2IPList[p.NETBIOS] = ips;
                    }
                    log.InfoFormat("Resolved IP Address: {1} ({0})", p.NETBIOS, string.Join(",", ips));
                    lock (dataList)
                    {
                        if (dataList.Count <= 0)
                        {
                            break;
                        }
                        // Items are taken from the front of the list, and the 300 ms pause runs
                        // while the lock is still held.
                        data = dataList[0];
                        dataList.Remove(dataList[0]);
                        Thread.Sleep(300);
                    }
                }

            }
            catch
            {
                // Any exception ends this worker's whole loop, not just the current item, and the
                // warning names the item that failed.
                log.WarnFormat("Could not resolve IP address for machine '{0}'", (data as HostIPAddressParam).NETBIOS);
            }
            finally
            {
                lock (dataList)
                {
                    runningTasks--;
                }

            }
        }
    }
    class RedundantItem
    {
        public string Name { get; set; }
        public string Redudant { get; set; }
    }    
}
