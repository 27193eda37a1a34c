/*
 * Runs a framed request/response exchange over an SSL socket and can download a file to disk.
 * ConnectSSL attaches the handlers and connects. SendReqData queues an 8-byte big-endian header
 * plus an optional UTF-16 JSON body. SSL_OnDataIn then moves through states: an 8-byte answer
 * header, then a payload of the announced size, and for a file reply, raw bytes streamed into a
 * ".tmp" file until the announced length arrives. RecordLength is changed between these steps to
 * set how incoming data is split into events. The outcome is left in status and data, and
 * eventDone is set when the connection drops, so a caller can wait on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using nsoftware.IPWorks;
using System.Reflection;
using DrareVel;
using log4net;

namespace DalbeLio
{
    public class MyIpport : Ipport
    {
        public MyIpport()
        {
            RuntimeLicense = "YOUR_IPWORKS_RUNTIME_LICENSE";
        }

        /// <summary>
        /// Set only in SSL_OnDisconnected; being manual-reset, it stays signaled after the first
        /// disconnect until someone resets it.
        /// </summary>
        public EventWaitHandle eventDone = new EventWaitHandle(false, EventResetMode.ManualReset);
        public SSLClientStatus status { get; set; }
        /// <summary>
        /// Payload byte count taken from the second header word; it becomes RecordLength so the
        /// payload arrives as one record.
        /// </summary>
        public int expected_size { get; set; }
        public byte[] TextB { get; set; }
        public string remote_address { get; set; }
        public int port { get; set; }
        public string workFolder { get; set; }
        /// <summary>
        /// False while the next record is the 8-byte answer header, true once a payload or file
        /// bytes are expected.
        /// </summary>
        public bool bWaitData { get; set; }
        public string data { get; set; }
        public OmegaFileInfo fi { get; set; }
        public string filePath { get; set; }
        public FileStream stream { get; set; }
        /// <summary>
        /// Bytes of the file still to receive; starts at fi.length and drops by each chunk's size.
        /// </summary>
        public long xferLeft { get; set; }
        /// <summary>
        /// True only while Connect runs; if Connect throws, it stays true.
        /// </summary>
        public bool bConnectionIssue { get; set; }

        /// <summary>
        /// The stream and wait handle are released before the base and set to null, so later null
        /// checks treat them as gone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }
            if (eventDone != null)
            {
                eventDone.Dispose();
                eventDone = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called once xferLeft reaches zero. It closes the temp file, checks its size, replaces
        /// filePath with it and stamps the server's modification time. Because stream is set to
        /// null here, the Disconnected handler that follows does not mark the download as failed.
        /// </summary>
        private void EndFileXfer()
        {
            var tmpFile = filePath + ".tmp";
            try
            {
                stream.Close();
                stream.Dispose();
                stream = null;
                var tmpFileInfo = new FileInfo(tmpFile);
                // Example: fi.length 1000, but the last chunk pushes the total written to 1010;
                // xferLeft is -10, which ends the transfer, and this check then fails the
                // download.
                if (tmpFileInfo.Length != fi.length)
                    throw new MyUserException("File Transfer is disrupted");

                try
                {
                    if (File.Exists(filePath))
                        File.Delete(filePath);
                    File.Move(tmpFile, filePath);
                }
                catch
                {
                    // If delete-and-move fails, an overwriting copy is tried; the temp file is
                    // still removed in finally.
                    File.Copy(tmpFile, filePath, true);
                }
                File.SetLastWriteTimeUtc(filePath, fi.LastWriteTimeUtc);
                status = SSLClientStatus.OK;
                data = "Downloaded file: " + filePath;
            }
            catch (Exception exception)
            {
                status = SSLClientStatus.DOWNLOAD_FAILED;
                data = exception.ExceptionSimpleToString();
            }
            finally
            {
                // Runs on success and failure alike; after a successful Move the temp file is
                // already gone.
                try { File.Delete(tmpFile); }
                catch { }
            }
        }
        public void ConnectSSL(string remote_address, int port)
        {
            this.remote_address = remote_address;
            this.port = port;
            // Handlers are added on every call, before Connect, so they are attached when the
            // first events arrive.
            SSLEnabled = true;
            OnSSLServerAuthentication += SSL_OnSSLServerAuthentication;
            OnDisconnected += SSL_OnDisconnected;
            OnDataIn += SSL_OnDataIn;

            bConnectionIssue = true;
            Connect(remote_address, port);
            bConnectionIssue = false;
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Example: req 3 with json "{}" gives 00 00 00 03, then 00 00 00 04, then the 4 UTF-16
        /// bytes. Both header words are reversed on little-endian machines so they go out
        /// big-endian.
        /// </summary>
        public void SendReqData(SSLServerRequest req, string json)
        {
            // layout of a data packet:
            //  - header (8 bytes): request, packetSize. Each 4 bytes
            //  - optional data(packetSize bytes): converted to Bytes

            var l = new List<byte>();
            var reqB = BitConverter.GetBytes((int)req);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(reqB);
            l.AddRange(reqB);

            // A null or empty json sends a size of 0 and no body.
            byte[] data = null;
            if (!string.IsNullOrEmpty(json))
                data = System.Text.Encoding.Unicode.GetBytes(json);

            var size = BitConverter.GetBytes(data == null ? 0 : data.Length);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(size);
            l.AddRange(size);

            if (data != null && data.Length > 0)
            {
                l.AddRange(data);
            }

            // Sets the next incoming record to 8 bytes, the size of the answer header.
            RecordLength = 8;
            DataToSendB = l.ToArray();
        }

        #region Event Handlers
        /// <summary>
        /// Static handler shared by all instances; the instance comes from sender. bWaitData picks
        /// between parsing the header and handling the payload, and status records whether the
        /// payload is text, a file description or file bytes.
        /// </summary>
        private static void SSL_OnDataIn(object sender, IpportDataInEventArgs e)
        {
            var ipw = sender as MyIpport;
            if (!ipw.bWaitData)
            {
                // it is an answer

                if (e.TextB.Length != 8)
                {
                    ipw.status = SSLClientStatus.DOWNLOAD_FAILED;
                    ipw.data = "Data corruption";
                    ipw.Disconnect();
                    return;
                }
                // The first header word is the server's status: 0 means OK, -1 means a file
                // description follows (WAIT_XFER), and any other value is a bad request.
                var bytes = e.TextB.Take(4).ToArray();
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(bytes);
                var status = BitConverter.ToInt32(bytes, 0);
                if (status == 0)
                {
                    ipw.status = SSLClientStatus.OK;
                }
                else if (status == -1)
                {
                    ipw.status = SSLClientStatus.WAIT_XFER;
                }
                else
                {
                    ipw.status = SSLClientStatus.BAD_REQ;
                    ipw.data = "Server return error status";
                }
                bytes = new ArraySegment<byte>(e.TextB, 4, 4).Array;
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(bytes);
                ipw.expected_size = BitConverter.ToInt32(bytes, 0);
                // A size of 0 means nothing follows, so disconnecting ends the exchange and
                // triggers eventDone.
                if (ipw.expected_size > 0)
                {
                    ipw.RecordLength = ipw.expected_size;
                    ipw.bWaitData = true;
                }
                else
                {
                    ipw.Disconnect();
                }
            }
            else
            {
                // During a file transfer, chunks of any size are written straight to the temp
                // file.
                if (ipw.status == SSLClientStatus.FILE_XFER)
                {
                    try
                    {
                        ipw.stream.Write(e.TextB, 0, e.TextB.Length);
                        ipw.xferLeft -= e.TextB.Length;
                        if (ipw.xferLeft <= 0)
                        {
                            ipw.EndFileXfer();
                            ipw.Disconnect();
                        }
                    }
                    catch (Exception exception)
                    {
                        ipw.status = SSLClientStatus.DOWNLOAD_FAILED;
                        ipw.data = exception.ExceptionSimpleToString();
                        ipw.Disconnect();
                    }
                }
                else if (e.TextB.Length != ipw.expected_size)
                {
                    ipw.status = SSLClientStatus.DOWNLOAD_FAILED;
                    ipw.data = "Scrambled data packets";
                    ipw.Disconnect();
                }
                else
                {
                    // In WAIT_XFER the payload is a UTF-16 JSON file description.
                    if (ipw.status == SSLClientStatus.WAIT_XFER)
                    {
                        try
                        {
                            ipw.status = SSLClientStatus.OK;
                            ipw.fi =
                              JsonConvert.DeserializeObject<OmegaFileInfo>(System.Text.Encoding.Unicode.GetString(e.TextB),
                                                                           new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None });
                            // A null bNotModified is read as a missing file, and true as
                            // unchanged; both end without a transfer.
                            if (ipw.fi == null || ipw.fi.bNotModified == null)
                            {
                                ipw.data = "File does not exist";
                                ipw.Disconnect();
                            }
                            else if (ipw.fi != null && ipw.fi.bNotModified == true)
                            {
                                ipw.data = "File was not modified";
                                ipw.Disconnect();
                            }
                            else
                            {
                                // PathInFolder rejects names that would resolve outside the work
                                // folder.
                                ipw.filePath = PathInFolder(ipw.GetWorkFolder(), ipw.fi.FileName);
                                if (File.Exists(ipw.filePath))
                                    File.Delete(ipw.filePath);
                                // CreateNew throws if the temp file exists; the catch below then
                                // reports DOWNLOAD_FAILED.
                                ipw.stream = new FileStream(ipw.filePath + ".tmp", FileMode.CreateNew, FileAccess.Write);
                                ipw.xferLeft = ipw.fi.length;
                                // RecordLength 0 passes data on as it arrives instead of in fixed
                                // records, because the file length can exceed any single record.
                                ipw.RecordLength = 0;
                                ipw.status = SSLClientStatus.FILE_XFER;
                            }
                        }
                        catch (Exception exception)
                        {
                            ipw.status = SSLClientStatus.DOWNLOAD_FAILED;
                            ipw.data = exception.ExceptionSimpleToString();
                            ipw.Disconnect();
                        }
                    }
                    else
                    {
                        // Any other status, including BAD_REQ, stores the payload text in data,
                        // replacing an earlier message.
                        ipw.data = System.Text.Encoding.Unicode.GetString(e.TextB);
                        ipw.Disconnect();
                    }
                }

            }
        }

        /// <summary>
        /// A stream still open means EndFileXfer never ran, so the partial temp file is discarded
        /// and the download is reported as failed. eventDone is set on every disconnect.
        /// </summary>
        private static void SSL_OnDisconnected(object sender, IpportDisconnectedEventArgs e)
        {
            var ipw = sender as MyIpport;
            if (ipw.stream != null)
            {
                ipw.stream.Close();
                try { File.Delete(ipw.filePath + ".tmp"); }
                catch { }
                ipw.status = SSLClientStatus.DOWNLOAD_FAILED;
                ipw.data = "File download was terminated";
            }
            ipw.eventDone.Set();

            log.DebugFormat("Disconnected from {0}", ipw.remote_address);
        }

        /// <summary>
        /// Only logs the certificate details when the library did not accept it; e.Accept is left
        /// unchanged.
        /// </summary>
        private static void SSL_OnSSLServerAuthentication(object sender, IpportSSLServerAuthenticationEventArgs e)
        {
            if(!e.Accept)
            {
                log.DebugFormat("Server provided the following certificate:\r\n" +
                    "    Subject: " + e.CertSubject + "\r\n" +
                    "    Issuer: " + e.CertIssuer + "\r\n" +
                    "The following problems have been determined for this certificate: " + e.Status + "\r\n");
            }
        }

        /// <summary>
        /// Example: folder "C:\work" and fileName "..\x" resolve to "C:\x", which lacks the
        /// "C:\work\" prefix and is rejected. An empty name resolves to the root itself and is
        /// rejected by the length test. Returns the unnormalized joined path.
        /// </summary>
        private static string PathInFolder(string folder, string fileName)
        {
            var path = folder + "\\" + fileName;
            var root = Path.GetFullPath(folder + "\\");
            var full = Path.GetFullPath(path);
            if (full.Length <= root.Length || !full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new MyUserException("Invalid file name: " + fileName);
            return path;
        }

        /// <summary>
        /// Falls back to the temp path when no workFolder is set. The trailing backslash is
        /// stripped so PathInFolder joins with exactly one, and the folder is created if missing.
        /// </summary>
        private string GetWorkFolder()
        {
            string folder;
            if (string.IsNullOrEmpty(workFolder))
                folder = Path.GetTempPath();
            else
                folder = workFolder;
            if (folder.EndsWith("\\"))
                folder = folder.Substring(0, folder.Length - 1); // remove trailing '\'
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            return folder;
        }
        #endregion
    }
}
