/*
 * Reads the ranges from a JSON array and expands each into single addresses. It then starts one
 * task per address, and each task waits on a semaphore before pinging, so no more than the thread
 * count run together. A replying address is looked up in reverse DNS and stored in a concurrent
 * dictionary shared by all tasks. Main blocks until every task ends and only then writes the file,
 * so nothing is written if reading or expanding the input throws.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace SendPingAsync
{
    // Pings every address of the ranges (start to end, within the start address's network under the mask) with at most
    // /thread pings at a time; prints each live address and writes "address,host name" lines to the output file.
    [DataContract]
    class Range
    {
        [DataMember] public string start_ip_address;
        [DataMember] public string end_ip_address;
        [DataMember] public string network_mask;
    }

    class Program
    {
        static int Main(string[] args)
        {
            // Only arguments shaped "/name:value" count. The name is lowercased and quotes are
            // trimmed from the value, and a name given twice makes ToDictionary throw.
            var opts = args.Where(a => a.StartsWith("/") && a.Contains(':'))
                .ToDictionary(a => a.Substring(1, a.IndexOf(':') - 1).ToLowerInvariant(), a => a.Substring(a.IndexOf(':') + 1).Trim('"'));
            if (!opts.ContainsKey("input") || !opts.ContainsKey("output"))
            {
                Console.Error.WriteLine("Usage: SendPingAsync /input:<ranges.json> /output:<found.txt> [/timeout:<ms>] [/thread:<n>]");
                return 1;
            }
            // Missing, non-numeric, zero or negative values fall back to 3000 ms for the timeout
            // and 30 for the thread count.
            int timeout = opts.TryGetValue("timeout", out string t) && int.TryParse(t, out int ms) && ms > 0 ? ms : 3000;
            int threads = opts.TryGetValue("thread", out string n) && int.TryParse(n, out int th) && th > 0 ? th : 30;

            var addresses = new List<IPAddress>();
            using (var input = File.OpenRead(opts["input"]))
                foreach (Range range in (List<Range>)new DataContractJsonSerializer(typeof(List<Range>)).ReadObject(input))
                    addresses.AddRange(Expand(range.start_ip_address, range.end_ip_address, range.network_mask));

            var found = new ConcurrentDictionary<string, string>();
            using (var gate = new SemaphoreSlim(threads))
            {
                Task.WaitAll(addresses.Select(async ip =>
                {
                    await gate.WaitAsync();
                    try
                    {
                        using (var ping = new Ping())
                        {
                            PingReply reply = await ping.SendPingAsync(ip, timeout);
                            if (reply.Status != IPStatus.Success) return;
                        }
                        string host = string.Empty;
                        try { host = Dns.GetHostEntry(ip).HostName; } catch { }
                        found[ip.ToString()] = host;
                        Console.WriteLine("Found: {0} {1}", ip, host);
                    }
                    catch (Exception ex) { Console.Error.WriteLine("{0}: {1}", ip, ex.Message); }
                    finally { gate.Release(); }
                }).ToArray());
            }
            File.WriteAllLines(opts["output"], found.OrderBy(f => f.Key).Select(f => f.Key + "," + f.Value));
            return 0;
        }

        static IEnumerable<IPAddress> Expand(string start, string end, string mask)
        {
            byte[] m = IPAddress.Parse(mask).GetAddressBytes();
            byte[] s = IPAddress.Parse(start).GetAddressBytes();
            byte[] e = string.IsNullOrEmpty(end) ? null : IPAddress.Parse(end).GetAddressBytes();
            if (m.Length != s.Length || (e != null && e.Length != s.Length))
                throw new ArgumentException("Bad parameters: " + start + " " + end + " " + mask);
            byte[] ip = (byte[])s.Clone();
            while ((e == null || Compare(ip, e) <= 0) && Enumerable.Range(0, m.Length).All(i => (ip[i] & m[i]) == (s[i] & m[i])))
            {
                yield return new IPAddress(ip);
                int k = ip.Length - 1;
                while (k >= 0 && ++ip[k] == 0) k--;
                if (k < 0) yield break;
            }
        }

        /// <summary>
        /// Comparing byte by byte from the first byte gives numeric order for addresses of equal
        /// length.
        /// </summary>
        static int Compare(byte[] a, byte[] b)
        {
            for (int i = 0; i < a.Length; i++)
                if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return 0;
        }
    }
}
