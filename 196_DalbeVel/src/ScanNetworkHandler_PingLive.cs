/*
 * Runs a ping scan for one request by passing the IP ranges to an external executable and
 * collecting what it reports. FastScanIP writes the helper's ranges as JSON into a fresh temporary
 * folder and starts the tool with input, output, timeout and thread arguments. The tool's stdout
 * and stderr lines reach a static buffer, keyed by process id, through an event handler. While the
 * tool runs, the buffer is drained about once per second and sent on as scan progress, and a
 * cancelled request kills the tool. On exit, the output file's lines are parsed into
 * foundIPAddressList and the temporary folder is deleted.
 */
using NorviRa;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using DrareVel;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using Newtonsoft.Json;
using System.IO;

namespace DalbeVel
{
    /// <summary>
    /// Holds one ping target for a request: an address, an optional port, credentials and an
    /// untyped result slot.
    /// </summary>
    class PingWorkItem
    {
        public Guid reqUuid { get; set; }
        public IPAddress ip { get; set; }
        public List<DrareVel.ScanCredential> credentials { get; set; }
        public int? port { get; set; }
        public Object result { get; set; }
    }

    /// <summary>
    /// Bundles a request id and one found machine with a global-state object that several params
    /// may reference.
    /// </summary>
    class PingLiveParam
    {
        public Guid reqUuid;
        public OmegaCMDBXNetworkScanFoundItem machine;
        public PingLiveGlobalVariables global;
    }

    class PingLiveGlobalVariables
    {
        public List<OmegaCMDBXNetworkScanFoundItem> live_machines = new List<OmegaCMDBXNetworkScanFoundItem>();
        public int runningTotal;
        public Dictionary<string, OmegaCMDBXNetworkScanFoundItem> dictItem;
    }

    class FastScanPingHelper
    {
        static readonly log4net.ILog log = log4net.LogManager.GetLogger
                  (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static, so output from every helper instance lands in this one dictionary; entries are
        /// keyed by the tool's process id, and every access locks the dictionary itself.
        /// </summary>
        static Dictionary<int, List<String>> dictQIOutput = new Dictionary<int, List<String>>();

        public Guid reqUuid { get; set; }
        /// <summary>
        /// Given in seconds and converted to milliseconds for the tool, so the default of 3 is
        /// passed as /timeout:3000.
        /// </summary>
        public int timeout { get; set; } = 3;
        public int retry { get; set; } = 1;
        public int threadLimit { get; set; } = 30;
        public List<ScanNetworkSegment> ipranges { get; set; } // parse these IP segments
        /// <summary>
        /// Filled from the tool's output file as pairs of IP and the rest of the line; it must be
        /// non-null before FastScanIP runs, because it is used as a lock object.
        /// </summary>
        public Dictionary<string, string> foundIPAddressList { get; set; }
        
        /// <summary>
        /// One handler serves both stdout and stderr, and a null Data, which marks the end of a
        /// stream, is ignored. A process's first line finds no key, so the catch branch creates its
        /// list.
        /// </summary>
        void Proc_QIOutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            var proc = sender as Process;
            if (proc != null && e?.Data != null)
            {
                var p = e.Data.ParseStringByNewLine(false, false);
                lock (dictQIOutput)
                {
                    List<string> l;
                    try
                    {
                        l = dictQIOutput[proc.Id];
                    }
                    catch
                    {
                        l = new List<string>();
                        dictQIOutput[proc.Id] = l;
                    }
                    l.AddRange(p);
                }
            }
        }

        /// <summary>
        /// Expects obj to be a FastScanPingHelper; any exception, including one from a null or
        /// wrong-typed argument, ends in the outer catch and is only logged, and foundIPAddressList
        /// is left untouched.
        /// </summary>
        static public void FastScanIP(Object obj)
        {
            var param = obj as FastScanPingHelper;

            try
            {
                // A new GUID-named folder per call keeps concurrent scans from overwriting each
                // other's input and output files.
                string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString());
                if (!System.IO.Directory.Exists(folder))
                {
                    System.IO.Directory.CreateDirectory(folder);
                }
                var input_file = System.IO.Path.Combine(folder, "Ping_Ranges.json");
                var output_file = System.IO.Path.Combine(folder, "Ping_Ranges.txt");
                // TypeNameHandling.Auto writes a type name wherever an object's runtime type
                // differs from its declared type, so derived segment types keep their type in the
                // file.
                System.IO.File.WriteAllText(input_file, Newtonsoft.Json.JsonConvert.SerializeObject(param.ipranges, new Newtonsoft.Json.JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto }));

                try
                {
                    using (System.Diagnostics.Process process = new System.Diagnostics.Process())
                    {
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.FileName = Utilities.GetCurrentAssemblyDirectory() + "\\EXTRA\\SendPingAsync.exe";
                        List<string> slParams = new List<string>();
                        slParams.Add(string.Format("/input:\"{0}\"", input_file));
                        slParams.Add(string.Format("/output:\"{0}\"", output_file));
                        slParams.Add(string.Format("/timeout:{0}", param.timeout * 1000));
                        slParams.Add(string.Format("/thread:{0}", param.threadLimit));
                        process.StartInfo.Arguments = string.Join(" ", slParams);
                        process.StartInfo.RedirectStandardOutput = true;
                        process.StartInfo.RedirectStandardError = true;
                        // Both streams feed the same buffer, so error text also reaches the scan
                        // response as progress.
                        process.OutputDataReceived += new DataReceivedEventHandler(param.Proc_QIOutputDataReceived);
                        process.ErrorDataReceived += new DataReceivedEventHandler(param.Proc_QIOutputDataReceived);
                        process.Start();
                        // Start their output and the error asynchronous read operations:
                        process.BeginOutputReadLine();
                        process.BeginErrorReadLine();

                        // A one-second wait per turn caps how late a cancellation check or a
                        // progress flush can be.
                        while (process.WaitForExit(1000) == false)
                        {
                            if (GlobalVariables.IsTaskCancelled(param.reqUuid))
                            {
                                // Returning here skips reading the output file, but the finally
                                // block still removes the temporary folder.
                                process.Kill();
                                process.WaitForExit();
                                lock (dictQIOutput)
                                {
                                    dictQIOutput.Remove(process.Id);
                                }
                                return;
                            }

                            List<string> slScanRes;
                            lock (dictQIOutput)
                            {
                                try
                                {
                                    // The lines are copied and then cleared under the lock, so
                                    // each line is sent only once, and the send happens outside
                                    // the lock so the output handler is not blocked.
                                    var sl = dictQIOutput[process.Id];
                                    slScanRes = sl.ToList();
                                    sl.Clear();
                                }
                                catch
                                {
                                    dictQIOutput[process.Id] = new List<string>();
                                    slScanRes = null;
                                }
                            }

                            if (slScanRes?.Count > 0)
                            {
                                ScanNetworkHelper.UpdateScanResponse(param.reqUuid, slScanRes.ToArray());
                            }
                        }

                        // Process completed; the untimed wait lets the asynchronous readers finish.
                        process.WaitForExit();
                        List<string> sl1;
                        // Lines that arrived after the last poll are still in the buffer and are
                        // sent here once.
                        lock (dictQIOutput)
                        {
                            try
                            {
                                sl1 = dictQIOutput[process.Id];
                            }
                            catch
                            {
                                sl1 = null;
                            }
                            dictQIOutput.Remove(process.Id);
                        }

                        if (sl1?.Count > 0)
                        {
                            ScanNetworkHelper.UpdateScanResponse(param.reqUuid, sl1.ToArray());
                        }
                    }

                    if (System.IO.File.Exists(output_file))
                    {
                        // finishing the job, retrieve found IP addresses
                        var sl = System.IO.File.ReadAllLines(output_file).ToList();

                        lock (param.foundIPAddressList)
                        {
                            sl.ForEach(m =>
                            {
                                int idx = m.IndexOf(',');
                                if (idx > 0)
                                {
                                    param.foundIPAddressList[m.Substring(0, idx)] = m.Substring(idx + 1);
                                }
                                else
                                {
                                    param.foundIPAddressList[m] = string.Empty;
                                }
                            });
                        }
                    }
                }
                finally
                {
                    // Remove temporary folder
                    try
                    {
                        // A failed delete is swallowed so that cleanup never replaces the scan's
                        // outcome with an exception.
                        System.IO.Directory.Delete(folder, true);
                    }
                    catch { }
                }
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }
        }
    }

    /// <summary>
    /// Each member is a distinct single bit, so values can be combined with bitwise OR.
    /// </summary>
    [Flags]
    enum ClusterEnum : uint
    {
        Node = 0x00000001,
        ResType = 0x00000002,
        Resource = 0x00000004,
        Group = 0x00000008,
        Network = 0x00000010,
        NetInterface = 0x00000020,
        InternalNetwork = 0x80000000
    }

    enum ClusterResourceControlCode : uint
    {
        GetResourceType = 0x0100002D
    }
}
