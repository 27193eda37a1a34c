/*
 * Process-wide static state shared by the scan workers. It holds a stop event, a registry of
 * pending scan results keyed by request Guid, and OID lookup tables. Three loaders each read a
 * JSON file beside the assembly, or fall back to a resource embedded in the assembly, and
 * deserialize it with Newtonsoft.Json. On any failure a loader logs and returns null. Callers keep
 * the loaded data; g_oid2DetectType, for example, is filled lazily by the SNMP worker under a lock
 * on that dictionary.
 */
using DrareVel;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace DalbeVel
{
    public static class GlobalVariables
    {
        private static readonly ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static EventWaitHandle g_eventStop = null;
        /// <summary>
        /// Keyed by request Guid; readers such as IsTaskCancelled lock this dictionary, so writers
        /// should lock it too.
        /// </summary>
        public static Dictionary<Guid, ScanPendingResult> g_ScanResponses = new Dictionary<Guid, ScanPendingResult>();

        /// <summary>
        /// Guid.Empty means the work is not tied to a tracked request, so it can never be
        /// cancelled.
        /// </summary>
        public static bool IsTaskCancelled(Guid reqUuid)
        {
            if (reqUuid == Guid.Empty)
            {
                return false;
            }

            lock (g_ScanResponses)
            {
                try
                {
                    // WaitOne(0) polls without blocking. The event is manual-reset, so once set it
                    // reports true on every later poll. An unknown Guid throws
                    // KeyNotFoundException, which the empty catch turns into false.
                    return g_ScanResponses[reqUuid].eventCancel.WaitOne(0);
                }
                catch (Exception)
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Lookup tables keyed by OID string; the loaders below do not fill them, callers do.
        /// </summary>
        public static Dictionary<string, string> g_oid2Product = new Dictionary<string, string>();
        public static Dictionary<string, string> g_oid2Vendor = new Dictionary<string, string>();
        public static Dictionary<string, string> g_oid2DetectType = new Dictionary<string, string>();

        /// <summary>
        /// The loaders give a file in the assembly directory priority over the embedded copy, so a
        /// deployed file can override the built-in data. Each call reads and parses again, without
        /// caching.
        /// </summary>
        public static Dictionary<string, string> LoadProducts()
        {
            try
            {
                // The path is joined with a backslash, Windows style, rather than with
                // Path.Combine.
                string fn = Utilities.GetCurrentAssemblyDirectory() + @"\PRODUCTS.json";

                string json;
                if (File.Exists(fn))
                {
                    json = File.ReadAllText(fn);
                }
                else
                {
                    // GetManifestResourceStream returns null when the resource name is absent, and
                    // the StreamReader constructor then throws ArgumentNullException, so a missing
                    // resource ends in the fatal log and a null return.
                    using (var embeddedResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("DalbeVel.JSON.PRODUCTS.json"))
                    using (var embeddedResourceStreamReader = new StreamReader(embeddedResourceStream))
                        json = embeddedResourceStreamReader.ReadToEnd();
                }

                // Expects a flat JSON object of string keys to string values; a JSON null literal
                // deserializes to null.
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(json); ;
            }
            catch (MyUserException e)
            {
                log.Error(e.Message);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return null;
        }

        /// <summary>
        /// Same file-then-resource pattern, producing a list of oid/type pairs. Duplicate OIDs are
        /// kept here; the SNMP worker lets the later entry overwrite the earlier one.
        /// </summary>
        public static List<DetectMib> LoadDetection()
        {
            try
            {
                string fn = Utilities.GetCurrentAssemblyDirectory() + @"\DETECTION.json";

                string json;
                if (File.Exists(fn))
                {
                    json = File.ReadAllText(fn);
                }
                else
                {
                    using (var embeddedResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("DalbeVel.JSON.DETECTION.json"))
                    using (var embeddedResourceStreamReader = new StreamReader(embeddedResourceStream))
                        json = embeddedResourceStreamReader.ReadToEnd();
                }

                return JsonConvert.DeserializeObject<List<DetectMib>>(json);
            }
            catch (MyUserException e)
            {
                log.Error(e.Message);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return null;
        }

        /// <summary>
        /// Same file-then-resource pattern for the AZ_LOCATION list. Null means the load failed or
        /// the JSON was null.
        /// </summary>
        public static List<NorviRa.AZLocation> LoadAZLocation()
        {
            try
            {
                string fn = Utilities.GetCurrentAssemblyDirectory() + @"\AZ_LOCATION.json";

                string json;
                if (File.Exists(fn))
                {
                    json = File.ReadAllText(fn);
                }
                else
                {
                    using (var embeddedResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("DalbeVel.JSON.AZ_LOCATION.json"))
                    using (var embeddedResourceStreamReader = new StreamReader(embeddedResourceStream))
                        json = embeddedResourceStreamReader.ReadToEnd();
                }

                return JsonConvert.DeserializeObject<List<NorviRa.AZLocation>>(json);
            }
            catch (MyUserException e)
            {
                log.Error(e.Message);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return null;
        }
    }
}
