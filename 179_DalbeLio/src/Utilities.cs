/*
 * Blocking HTTP upload and download helpers built on HttpClient, each sending an OmegaUser header.
 * Each failure leaves as a MyUserException carrying a simplified message. DownloadUrl names the
 * saved file from the Content-Disposition header, keeps it inside the chosen folder through
 * PathInFolder, and copies the response's Last-Modified time onto it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Reflection;
using DrareVel;
using DrasaRex;
using static JalteDor.HttpUtilExtension;
using log4net;
using Newtonsoft.Json;

namespace DalbeLio
{
    public static class Utilities
    {
        /// <summary>
        /// Reads the whole file into memory and posts it as the multipart part "file" under its own
        /// name, with its last write time in Last-Modified. A non-success reply is thrown with the
        /// printed response.
        /// </summary>
        public static void UploadUrl(string baseUrl, string request, int httpTimeout, string filePath)
        {
            try
            {
                var form = new MultipartFormDataContent();

                byte[] buffer = File.ReadAllBytes(filePath);
                var imageContent = new ByteArrayContent(buffer);
                imageContent.Headers.ContentType = MediaTypeHeaderValue.Parse("multipart/form-data");
                imageContent.Headers.LastModified = File.GetLastWriteTimeUtc(filePath);
                form.Add(imageContent, "file", Path.GetFileName(filePath));

                // httpTimeout is in seconds.
                using (var client = new HttpClient {Timeout = TimeSpan.FromSeconds(httpTimeout)})
                {
                    client.BaseAddress = new Uri(baseUrl);
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Add("OmegaUser", AWSHttpHeader.GetOmegaUser());
                    var response = client.PostAsync(request, form);
                    // Blocks until the request completes; a failure surfaces through the catch
                    // below.
                    response.Wait();
                    if (response.Result.IsSuccessStatusCode)
                        log.DebugFormat("Uploaded: {0}", filePath);
                    else
                    {
                        string requestOut;
                        response.Result.PrintSimpleHttpResponse(out requestOut);
                        throw new MyUserException(requestOut);
                    }
                }
            }
            catch (Exception exception)
            {
                // Every exception, including the MyUserException thrown above, is wrapped again
                // with a simplified message.
                throw new MyUserException(exception.ExceptionSimpleToString());
            }
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Same containment check as in MyIpport: the resolved path must lie strictly under the
        /// folder.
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
        /// connects to URL server and downloads data
        /// Uses content disposition filename
        /// </summary>
        /// <returns>Downloaded path</returns>
        public static string DownloadUrl(string baseUrl, string request, MyFileInfo fi, int httpTimeout, out DownloadStatus status, string workFolder = null)
        {
            // OK unless the server answers 204 or 304; both of those return an empty string
            // instead of a path.
            status = DownloadStatus.OK;
            try
            {
                using (var client = new HttpClient {Timeout = TimeSpan.FromSeconds(httpTimeout)})
                {
                    client.BaseAddress = new Uri(baseUrl);
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("OmegaUser", AWSHttpHeader.GetOmegaUser());
                    // No fi sends a GET; otherwise fi is posted as JSON, which lets the server
                    // answer NotModified.
                    var response = fi == null ? client.GetAsync(request) : client.PostAsJsonAsync(request, fi);
                    response.Wait();
                    if (response.Result.StatusCode == HttpStatusCode.NoContent)
                    {
                        status = DownloadStatus.NO_CONTENT;
                        return string.Empty;
                    }

                    if (response.Result.StatusCode == HttpStatusCode.NotModified)
                    {
                        status = DownloadStatus.NOT_MODIFIED;
                        return string.Empty;
                    }
                    // For an error reply, the message is the JSON Message field if present,
                    // otherwise the raw body text.
                    if (!response.Result.IsSuccessStatusCode)
                    {
                        var str = response.Result.Content.ReadAsStringAsync();
                        str.Wait();
                        if (str.Result != null)
                        {
                            string message;
                            try
                            {
                                var o = JsonConvert.DeserializeObject<SimpleHttpResponse>(str.Result);
                                message = o.Message ?? str.Result;
                            }
                            catch
                            {
                                message = str.Result;
                            }
                            throw new MyUserException(message);
                        }

                        throw new MyUserException(response.Result.ToString());
                    }

                    // Surrounding quotes are trimmed from the Content-Disposition filename before
                    // use.
                    var fileName = response.Result.Content.Headers.ContentDisposition.FileName.Trim('"');
                    // True when no workFolder is given; the file is then written directly into the
                    // temp path. Otherwise it goes through a ".tmp" file that replaces the target
                    // only after the copy finishes.
                    var bWorkFolder = string.IsNullOrEmpty(workFolder);
                    string folder;
                    if (bWorkFolder)
                        folder = Path.GetTempPath();
                    else
                        folder = workFolder;
                    if (folder.EndsWith("\\"))
                        folder = folder.Substring(0, folder.Length - 1); // remove trailing '\'
                    if (!Directory.Exists(folder))
                        Directory.CreateDirectory(folder);
                    // From here on, folder holds the full file path.
                    folder = PathInFolder(folder, fileName);
                    using (var httpFile = File.Create(bWorkFolder ? folder : folder + ".tmp"))
                    {
                        response.Result.Content.CopyToAsync(httpFile).Wait();
                    }
                    if (!bWorkFolder)
                    {
                        if (File.Exists(folder))
                            File.Delete(folder);
                        File.Move(folder + ".tmp", folder);
                    }
                    // A missing Last-Modified header is only an error for POST requests, where fi
                    // was supplied.
                    var dt = response.Result.Content.Headers.LastModified;
                    if (dt != null)
                        File.SetLastWriteTimeUtc(folder, dt.Value.UtcDateTime);
                    else if (fi != null)
                        throw new MyUserException("***Internal Error. Last modification time was not included in HTTP header");
                    return folder;
                }
            }
            catch (Exception exception)
            {
                throw new MyUserException(exception.ExceptionSimpleToString());
            }
        }

    }
}
