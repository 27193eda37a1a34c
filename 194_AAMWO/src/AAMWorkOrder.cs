/*
 * Reads and writes batches of work-order requests as files. Each file holds one header (vendor,
 * requesting user and machine, UTC stamp) and a list of WOBase items. WriteWO saves the current
 * instance as XML or JSON, writing a temporary file first and then moving it into place. ReadWO is
 * the reading entry point: it calls ReadWOHelper up to three times, and that method uses XML for
 * MIXED_REQ and a JSON wrapper for each other kind. ReadWO can then delete the file, rename it to
 * .BAD, or leave it, depending on the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Threading;

namespace AAMWO
{
    [XmlRoot("AAM_WORKORDERS")]
    public class AAMWorkOrder
    {
        /// <summary>
        /// Chooses the format and wrapper that ReadWOHelper uses: only MIXED_REQ is read as XML.
        /// MIXED_REQ is 0, so it is also the enum's default value.
        /// </summary>
        public enum AAMWorkOrderType
        {
            MIXED_REQ = 0,
            FIRE_EVENT_REQ = 1,
            RESOLVE_EVENT_REQ = 2,
            RESET_EVENT_OCCUR_REQ = 3,
            ANSWER_EVENT_REQ = 4
        }

        [XmlElement("REQ_SERVER")]
        public string RequestServer { get; set; }

        [XmlElement("REQ_USER")]
        public string RequestUser { get; set; }

        [XmlElement("VENDOR")]
        public string Vendor { get; set; }

        [XmlElement("REQ_UTC")]
        public DateTime ReqTimeUtc { get; set; }

        /// <summary>
        /// Initialized here, so a new instance and an XML document with no WORKORDERS element both
        /// give an empty list rather than null.
        /// </summary>
        [XmlArray("WORKORDERS")]
        public List<WOBase> Collection = new List<WOBase>();

        /// <summary>
        /// XmlSerializer calls this constructor before it fills elements from the file. So the
        /// local machine, user and current UTC time remain only for elements the document lacks.
        /// </summary>
        public AAMWorkOrder()
        {
            this.ReqTimeUtc = DateTime.UtcNow;
            this.RequestServer = Environment.MachineName;
            this.RequestUser = Environment.UserName;
        }

        /// <summary>
        /// Returns true as soon as one of three attempts succeeds; the out values come from the
        /// last attempt. When bRemoveWO is set, the finally block deletes the file on success and
        /// renames it to wo + ".BAD" on a non-retriable failure. On a retriable failure, meaning
        /// the file could not be read, it leaves the file in place so a later call can try again.
        /// </summary>
        public static bool ReadWO(string wo, bool bRemoveWO, AAMWorkOrderType eType, out string Vendor, out string RequestUser, out string RequestServer, 
                                   out List<WOBase> reqList, out string err, out bool bRetirable)
        {
            const int RETRIES = 3;
            bool bSucceeded = false;
            bRetirable = false;
            Vendor = string.Empty;
            RequestUser = string.Empty;
            RequestServer = string.Empty;
            reqList = null;
            err = string.Empty;

            try
            {
                for (int i = 0; i < RETRIES; ++i)
                {
                    if (AAMWorkOrder.ReadWOHelper(wo, eType, out Vendor, out RequestUser, out RequestServer, out reqList, out err, out bRetirable))
                    {
                        // Set before returning because the finally block runs after the return and
                        // checks it.
                        bSucceeded = true;
                        return true;
                    }
                    // A failed attempt waits 100 ms, so three failures add about 300 ms.
                    Thread.Sleep(100);
                }

                return false;
            }
            finally
            {
                if (bRemoveWO)
                {
                    // Cleanup errors are swallowed so they never replace the method's result.
                    try
                    {
                        if (bSucceeded)
                        {
                            File.Delete(wo);
                        }
                        else
                        {
                            // Only content failures are set aside. Any existing .BAD copy is
                            // deleted first, because File.Move throws when the destination exists.
                            if (!bRetirable)
                            {
                                if (File.Exists(wo + ".BAD"))
                                {
                                    File.Delete(wo + ".BAD");
                                }
                                File.Move(wo, wo + ".BAD");
                            }
                        }
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Makes one attempt to load wo in the format that eType names, putting any exception text
        /// in err and returning false. bRetriable starts true and is cleared once the file is
        /// opened or read, so it stays true only when getting at the file failed. An eType outside
        /// the five named values matches no case and returns true with reqList null.
        /// </summary>
        public static bool ReadWOHelper(string wo, AAMWorkOrderType eType, out string Vendor, out string RequestUser, out string RequestServer,
                                             out List<WOBase> reqList, out string err, out bool bRetriable)
        {
            bool bOK = false;

            Vendor = string.Empty;
            RequestUser = string.Empty;
            RequestServer = string.Empty;
            reqList = null;
            err = string.Empty;
            bRetriable = true;

            try
            {
                switch (eType)
                {
                    case AAMWorkOrderType.MIXED_REQ:
                        using (FileStream fileStream = new FileStream(wo, FileMode.Open))
                        {
                            // The file is open at this point, so any later failure lies in the XML
                            // content.
                            bRetriable = false;
                            XmlSerializer reader = new XmlSerializer(typeof(AAMWorkOrder));
                            AAMWorkOrder a = (AAMWorkOrder)reader.Deserialize(fileStream);

                            reqList = a.Collection;
                            Vendor = a.Vendor;
                            RequestUser = a.RequestUser;
                            RequestServer = a.RequestServer;
                        }
                        break;

                    case AAMWorkOrderType.FIRE_EVENT_REQ:
                        {
                            string jsonText = File.ReadAllText(wo);
                            bRetriable = false;
                            JsonFireEventReqWorkOrder fr = JsonConvert.DeserializeObject<JsonFireEventReqWorkOrder>(jsonText);
                            // The wrapper's items are copied into a new List<WOBase>. If
                            // deserialization gives null, reading fr.Collection throws, and that
                            // is reported as non-retriable.
                            reqList = new List<WOBase>();
                            foreach (var item in fr.Collection)
                            {
                                reqList.Add(item);
                            }
                            Vendor = fr.Vendor;
                            RequestUser = fr.RequestUser;
                            RequestServer = fr.RequestServer;
                        }
                        break;

                    // This case and the two after it repeat the FIRE_EVENT_REQ steps and differ
                    // only in the wrapper type.
                    case AAMWorkOrderType.RESOLVE_EVENT_REQ:
                        {
                            string jsonText = File.ReadAllText(wo);
                            bRetriable = false;
                            JsonResolveEventReqWorkOrder fr = JsonConvert.DeserializeObject<JsonResolveEventReqWorkOrder>(jsonText);
                            reqList = new List<WOBase>();
                            foreach (var item in fr.Collection)
                            {
                                reqList.Add(item);
                            }
                            Vendor = fr.Vendor;
                            RequestUser = fr.RequestUser;
                            RequestServer = fr.RequestServer;
                        }
                        break;

                    case AAMWorkOrderType.RESET_EVENT_OCCUR_REQ:
                        {
                            string jsonText = File.ReadAllText(wo);
                            bRetriable = false;
                            JsonResetEventOccurReqWorkOrder fr = JsonConvert.DeserializeObject<JsonResetEventOccurReqWorkOrder>(jsonText);
                            reqList = new List<WOBase>();
                            foreach (var item in fr.Collection)
                            {
                                reqList.Add(item);
                            }
                            Vendor = fr.Vendor;
                            RequestUser = fr.RequestUser;
                            RequestServer = fr.RequestServer;
                        }
                        break;

                    case AAMWorkOrderType.ANSWER_EVENT_REQ:
                        {
                            string jsonText = File.ReadAllText(wo);
                            bRetriable = false;
                            JsonAnswerEventReqWorkOrder fr = JsonConvert.DeserializeObject<JsonAnswerEventReqWorkOrder>(jsonText);
                            reqList = new List<WOBase>();
                            foreach (var item in fr.Collection)
                            {
                                reqList.Add(item);
                            }
                            Vendor = fr.Vendor;
                            RequestUser = fr.RequestUser;
                            RequestServer = fr.RequestServer;
                        }
                        break;
                }

                bOK = true;
            }
            catch (Exception ex)
            {
                err = ex.ToString();
            }

            return bOK;
        }

        /// <summary>
        /// Saves this instance to wo; it returns false and puts the exception text in err on
        /// failure. Both branches write to wo + ".tmp" first, so the final name never refers to a
        /// half-written file.
        /// </summary>
        public bool WriteWO(string wo, bool bXml, out string err)
        {
            err = string.Empty;
            try
            {
                if (bXml)
                {
                    using (FileStream fileStream = new FileStream(wo + ".tmp", System.IO.FileMode.Create))
                    {
                        // Serializes the header and the Collection under the AAM_WORKORDERS root,
                        // in the form that ReadWOHelper reads back for MIXED_REQ.
                        XmlSerializer writer = new XmlSerializer(typeof(AAMWorkOrder));
                        writer.Serialize(fileStream, this);
                        fileStream.Close();
                    }
                }
                else
                {
                    // NOTE: TypeNameHandling is set to Auto, which writes the type names where the declared type
                    // differs from the actual one.
                    JsonSerializerSettings jss = new JsonSerializerSettings();
                    jss.TypeNameHandling = TypeNameHandling.Auto;
                    
                    // Serialize everything to the .tmp file.
                    string outText = JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented, jss);
                    File.WriteAllText(wo + ".tmp", outText);
                }

                // If the work order file already exists, we should delete it before moving the .tmp file to it.
                if (File.Exists(wo))
                {
                    File.Delete(wo);
                }

                File.Move(wo + ".tmp", wo);

                return true;
            }
            catch (Exception ex)
            {
                err = ex.ToString();
                return false;
            }
        }
    }
}
