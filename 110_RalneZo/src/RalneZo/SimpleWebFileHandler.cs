/*
 * Serves static files through an HTTP message-handler pipeline. Each request goes first to a
 * redirect hook, then to a health-check hook. Requests whose path starts with /api/ are passed
 * down to the inner handler, and every other request is answered from a stream that a derived
 * class supplies. Derived classes provide the stream lookup, the file's last write time and a
 * cache lifetime in minutes, and may override path adjustment and both hooks. A found file gets a
 * length and a media type guessed from its extension, and twelve listed extensions also get
 * Last-Modified, an ETag and optional expiry headers; a missing file yields 404.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.IO;
using System.Threading.Tasks;
using System.Net.Http.Headers;

namespace RalneZo
{
    /// <summary>
    /// Sits in the HttpClient or Web API handler chain as a DelegatingHandler, so it can answer a
    /// request itself or hand it on through base.SendAsync to the inner handler. A subclass must
    /// implement GetStream, GetLastWriteTimeUtc and GetJSCacheMinutes, and only then can it serve
    /// content. The static media-type table is public and can be called without an instance.
    /// </summary>
    public abstract class SimpleWebFileHandler : DelegatingHandler
    {
        /// <summary>
        /// Receives the request path after it has been lowercased and passed through AdjustUrl,
        /// e.g. "/js/app.js". Returning null or setting bNoMatch to true makes SendAsync answer
        /// 404. A returned stream becomes the response body, and SendAsync calls Seek and Length on
        /// it, so it must support both.
        /// </summary>
        protected abstract Stream GetStream(string suffix, out bool bNoMatch);
        /// <summary>
        /// Receives only the file name taken from the original, un-lowercased request path, e.g.
        /// "App.js" for "/js/App.js", not the adjusted path given to GetStream. The value is used
        /// for Last-Modified and is mixed into the ETag, so it should stay stable while the file is
        /// unchanged.
        /// </summary>
        protected abstract DateTime GetLastWriteTimeUtc(string suffix);

        /// <param name="relpath">relative path, eg /js/executionNodeAdmin.js</param>
        /// <returns>true if the request was handled</returns>
        protected virtual bool IsTemporaryRedirected(HttpRequestMessage request, string relpath, out Task<HttpResponseMessage> rsp)
        {
            // The base version never redirects. An override that returns true must set rsp,
            // because SendAsync returns that task unchanged before the health check, the /api/
            // test or any file lookup runs.
            rsp = null;
            return false;
        }
        /// <summary>
        /// Handles "health check" requests
        /// </summary>
        /// <returns>A response if appropriate</returns>
        protected virtual HttpResponseMessage HandleHealthCheck(HttpRequestMessage request, out bool bProcessed)
        {
            // The base version reports the request as not processed. SendAsync uses the returned
            // response only when bProcessed is true, so an override must set the flag to take over
            // a request.
            bProcessed = false;
            // Builds a 200 OK response for the request. With bProcessed left false, SendAsync goes
            // on past this step, so the response reaches the caller only in an override that sets
            // the flag.
            return request.CreateResponse(HttpStatusCode.OK);
        }
        /// <summary>
        /// Provide a chance to adjust the url path from "source code paths" to appropriate delivery paths
        /// </summary>
        protected virtual string AdjustUrl(string relpath)
        {
            // Identity by default. An override receives the lowercased path and its result is what
            // GetStream sees, while the content type, the caching switch and GetLastWriteTimeUtc
            // still work from the original relpath, so renaming extensions here does not change
            // the headers.
            return relpath;
        }
        /// <summary>
        /// Lifetime in minutes for the Expires and Cache-Control headers on the cacheable
        /// extensions. Zero or a negative value leaves both headers off, while Last-Modified and
        /// the ETag are still sent.
        /// </summary>
        protected abstract int GetJSCacheMinutes();

        /// <summary>
        /// Dispatches in a fixed order: redirect hook, health check, /api/ pass-through, then a
        /// static file lookup on a thread-pool task. The first three steps run on the caller's
        /// thread before any task is started, so their overrides run synchronously.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
        {
            // AbsolutePath drops the query string and fragment and keeps the path in its escaped
            // form, e.g. "/js/app.js?v=3" gives "/js/app.js", so cache-busting query values do not
            // affect which file is found.
            var relpath = request.RequestUri.AbsolutePath;
            Task<HttpResponseMessage> rsp;
            // Runs before every other check, so a redirect override can intercept any path,
            // including /api/ paths and health-check paths.
            if (IsTemporaryRedirected(request, relpath, out rsp))
                return rsp;
            bool bHealthCheck;
            // Called for every request that was not redirected, and before the /api/ test, so a
            // health-check override sees API traffic as well.
            var healthRsp = HandleHealthCheck(request, out bHealthCheck);
            // Only the flag decides; the response built by HandleHealthCheck is wrapped in a
            // completed task without starting a thread-pool task.
            if (bHealthCheck)
                return Task.FromResult(healthRsp);
            // The test is case-sensitive and is made before the path is lowercased, so only paths
            // beginning exactly with "/api/" are handed to the inner handler; "/API/x" falls
            // through to the file lookup.
            if (relpath.StartsWith("/api/"))
            {
                // Pass on
                return base.SendAsync(request, cancellationToken);
            }
            // The file lookup and header building run on a thread-pool task, so GetStream and
            // GetLastWriteTimeUtc run off the calling thread and must tolerate being called
            // concurrently for parallel requests.
            return Task<HttpResponseMessage>.Factory.StartNew(() => {
                Stream s;
                bool bNoMatch;
                // Lowercases before AdjustUrl, so both the adjustment and the stream lookup work
                // in lowercase; e.g. "/JS/App.js" reaches GetStream as "/js/app.js" when AdjustUrl
                // is not overridden. The null guard turns a missing path into an empty string
                // instead of a null reference.
                s = GetStream(AdjustUrl((relpath ?? "").ToLower()), out bNoMatch);
                // Either signal alone is enough for 404, so an implementation may report no match
                // without returning a stream, or return null without setting the flag.
                if (bNoMatch || s == null)
                {
                    // 404
                    return request.CreateResponse(HttpStatusCode.NotFound);
                }

                // CreateResponse without a status code gives 200 OK, and the headers below are
                // added to this response.
                var retVal = request.CreateResponse();
                // The supplied stream itself becomes the body and is read when the content is
                // sent, so it must not be closed or reused by the subclass after GetStream
                // returns.
                retVal.Content = new StreamContent(s);
                // Rewinds to the start so the body and the Length below describe the whole file
                // even if GetStream left the position elsewhere; Seek needs a seekable stream.
                s.Seek(0, SeekOrigin.Begin);
                // Content-Length is the full stream length, independent of the current position,
                // e.g. a 2048-byte file yields Content-Length 2048.
                retVal.Content.Headers.ContentLength = s.Length;
                // The media type is guessed from the original relpath, not the adjusted path, so a
                // file found through AdjustUrl is typed by the extension the client asked for.
                retVal.Content.Headers.ContentType = GuessMediaTypeFromExtension(relpath);
                // Extension matching is case-insensitive through ToLower. A path with no extension
                // gives an empty string and hits the default branch. Only the twelve extensions
                // listed get validation and expiry headers, and every other file is sent without
                // them.
                switch (Path.GetExtension(relpath)?.ToLower())
                {
                    case ".js":
                    case ".css":
                    case ".html":
                    case ".json":
                    case ".png":
                    case ".gif":
                    case ".jpg":
                    case ".woff2":
                    case ".woff":
                    case ".svg":
                    case ".eot":
                    case ".ttf":
                        // Path.GetFileName keeps only the last segment, e.g. "/css/site.css" gives
                        // "site.css", so two files with the same name in different folders get the
                        // same write time from the subclass unless it resolves them some other
                        // way.
                        DateTime lastWriteTimeUtc = GetLastWriteTimeUtc(Path.GetFileName(relpath));
                        // Last-Modified lets clients send conditional requests, and the same time
                        // also feeds the ETag on the next line.
                        retVal.Content.Headers.LastModified = lastWriteTimeUtc;
                        // The ETag combines stream length and write time, so it changes when
                        // either the size or the write time changes; it is added as a raw header
                        // string that already carries its surrounding quotes.
                        retVal.Headers.Add("ETag", getETag(s.Length, lastWriteTimeUtc));
                        // Read on every request, so a subclass can change the cache lifetime at
                        // run time without rebuilding the handler.
                        var cacheMinutes = GetJSCacheMinutes();
                        // A value of zero or below skips both expiry headers, leaving only
                        // Last-Modified and the ETag for revalidation.
                        if (cacheMinutes > 0)
                        {
                            // Expires is an absolute UTC time counted from this request, e.g. with
                            // 10 minutes a request at 12:00:00 UTC gets 12:10:00 UTC.
                            retVal.Content.Headers.Expires = DateTime.UtcNow.AddMinutes(cacheMinutes);
                            // max-age is in seconds, so minutes are multiplied by 60, e.g. 10
                            // minutes gives "max-age=600" and 1440 minutes gives "max-age=86400".
                            retVal.Headers.Add("Cache-Control", String.Format("max-age={0}", cacheMinutes * 60));
                        }

                        break;
                    // Any other extension, or none, gets only Content-Length and Content-Type,
                    // with no Last-Modified, ETag or expiry.
                    default:
                        break;
                }


                // The finished 200 response becomes the task's result; the 404 path above returns
                // early and never reaches this point.
                return retVal;
            });
        }
        /// <summary>
        /// Maps a path's extension to a media type, ignoring case. The path may be a full request
        /// path or a bare file name, e.g. "/Index.HTML" gives ".html" and then text/html. Any
        /// extension not listed, an empty extension or a null path falls to text/plain.
        /// </summary>
        public static MediaTypeHeaderValue GuessMediaTypeFromExtension(string path)
        {
            // Path.GetExtension returns only the part from the last dot, e.g. "a.min.js" gives
            // ".js", and null for a null path; the null-conditional operator keeps that null,
            // which matches no case and goes to the default.
            switch (Path.GetExtension(path)?.ToLower())
            {
                // Every case label is a literal extension with its leading dot. Because the switch
                // runs on a string, adding a label that already exists fails to compile, so check
                // the table before adding an entry.
                case ".323":
                    return new MediaTypeHeaderValue("text/h323");
                case ".aaf":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".aca":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".accdb":
                    return new MediaTypeHeaderValue("application/msaccess");
                case ".accde":
                    return new MediaTypeHeaderValue("application/msaccess");
                case ".accdt":
                    return new MediaTypeHeaderValue("application/msaccess");
                case ".acx":
                    return new MediaTypeHeaderValue("application/internet-property-stream");
                case ".afm":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".ai":
                    return new MediaTypeHeaderValue("application/postscript");
                case ".aif":
                    return new MediaTypeHeaderValue("audio/x-aiff");
                case ".aifc":
                    return new MediaTypeHeaderValue("audio/aiff");
                case ".aiff":
                    return new MediaTypeHeaderValue("audio/aiff");
                case ".application":
                    return new MediaTypeHeaderValue("application/x-ms-application");
                case ".art":
                    return new MediaTypeHeaderValue("image/x-jg");
                case ".asd":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".asf":
                    return new MediaTypeHeaderValue("video/x-ms-asf");
                case ".asi":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".asm":
                    return new MediaTypeHeaderValue("text/plain");
                case ".asr":
                    return new MediaTypeHeaderValue("video/x-ms-asf");
                case ".asx":
                    return new MediaTypeHeaderValue("video/x-ms-asf");
                case ".atom":
                    return new MediaTypeHeaderValue("application/atom+xml");
                case ".au":
                    return new MediaTypeHeaderValue("audio/basic");
                case ".avi":
                    return new MediaTypeHeaderValue("video/x-msvideo");
                case ".axs":
                    return new MediaTypeHeaderValue("application/olescript");
                case ".bas":
                    return new MediaTypeHeaderValue("text/plain");
                case ".bcpio":
                    return new MediaTypeHeaderValue("application/x-bcpio");
                case ".bin":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".bmp":
                    return new MediaTypeHeaderValue("image/bmp");
                case ".c":
                    return new MediaTypeHeaderValue("text/plain");
                case ".cab":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".calx":
                    return new MediaTypeHeaderValue("application/vnd.ms-office.calx");
                case ".cat":
                    return new MediaTypeHeaderValue("application/vnd.ms-pki.seccat");
                case ".cdf":
                    return new MediaTypeHeaderValue("application/x-cdf");
                case ".chm":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".class":
                    return new MediaTypeHeaderValue("application/x-java-applet");
                case ".clp":
                    return new MediaTypeHeaderValue("application/x-msclip");
                case ".cmx":
                    return new MediaTypeHeaderValue("image/x-cmx");
                case ".cnf":
                    return new MediaTypeHeaderValue("text/plain");
                case ".cod":
                    return new MediaTypeHeaderValue("image/cis-cod");
                case ".cpio":
                    return new MediaTypeHeaderValue("application/x-cpio");
                case ".cpp":
                    return new MediaTypeHeaderValue("text/plain");
                case ".crd":
                    return new MediaTypeHeaderValue("application/x-mscardfile");
                case ".crl":
                    return new MediaTypeHeaderValue("application/pkix-crl");
                case ".crt":
                    return new MediaTypeHeaderValue("application/x-x509-ca-cert");
                case ".csh":
                    return new MediaTypeHeaderValue("application/x-csh");
                // The .css entry is one of the cacheable extensions in SendAsync, so stylesheets
                // get text/css together with the caching headers.
                case ".css":
                    return new MediaTypeHeaderValue("text/css");
                case ".csv":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".cur":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".dcr":
                    return new MediaTypeHeaderValue("application/x-director");
                case ".deploy":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".der":
                    return new MediaTypeHeaderValue("application/x-x509-ca-cert");
                case ".dib":
                    return new MediaTypeHeaderValue("image/bmp");
                case ".dir":
                    return new MediaTypeHeaderValue("application/x-director");
                case ".disco":
                    return new MediaTypeHeaderValue("text/xml");
                case ".dll":
                    return new MediaTypeHeaderValue("application/x-msdownload");
                case ".dll.config":
                    return new MediaTypeHeaderValue("text/xml");
                case ".dlm":
                    return new MediaTypeHeaderValue("text/dlm");
                case ".doc":
                    return new MediaTypeHeaderValue("application/msword");
                case ".docm":
                    return new MediaTypeHeaderValue("application/vnd.ms-word.document.macroEnabled.12");
                case ".docx":
                    return new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.wordprocessingml.document");
                case ".dot":
                    return new MediaTypeHeaderValue("application/msword");
                case ".dotm":
                    return new MediaTypeHeaderValue("application/vnd.ms-word.template.macroEnabled.12");
                case ".dotx":
                    return new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.wordprocessingml.template");
                case ".dsp":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".dtd":
                    return new MediaTypeHeaderValue("text/xml");
                case ".dvi":
                    return new MediaTypeHeaderValue("application/x-dvi");
                case ".dwf":
                    return new MediaTypeHeaderValue("drawing/x-dwf");
                case ".dwp":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".dxr":
                    return new MediaTypeHeaderValue("application/x-director");
                case ".eml":
                    return new MediaTypeHeaderValue("message/rfc822");
                case ".emz":
                    return new MediaTypeHeaderValue("application/octet-stream");
                // Font files such as .eot and .ttf are sent as application/octet-stream, while
                // SendAsync still treats them as cacheable.
                case ".eot":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".eps":
                    return new MediaTypeHeaderValue("application/postscript");
                case ".etx":
                    return new MediaTypeHeaderValue("text/x-setext");
                case ".evy":
                    return new MediaTypeHeaderValue("application/envoy");
                case ".exe":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".exe.config":
                    return new MediaTypeHeaderValue("text/xml");
                case ".fdf":
                    return new MediaTypeHeaderValue("application/vnd.fdf");
                case ".fif":
                    return new MediaTypeHeaderValue("application/fractals");
                case ".fla":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".flr":
                    return new MediaTypeHeaderValue("x-world/x-vrml");
                case ".flv":
                    return new MediaTypeHeaderValue("video/x-flv");
                // The .gif, .jpg and .png entries are the image types that also receive
                // Last-Modified, ETag and expiry headers in SendAsync.
                case ".gif":
                    return new MediaTypeHeaderValue("image/gif");
                case ".gtar":
                    return new MediaTypeHeaderValue("application/x-gtar");
                case ".gz":
                    return new MediaTypeHeaderValue("application/x-gzip");
                case ".h":
                    return new MediaTypeHeaderValue("text/plain");
                case ".hdf":
                    return new MediaTypeHeaderValue("application/x-hdf");
                case ".hdml":
                    return new MediaTypeHeaderValue("text/x-hdml");
                case ".hhc":
                    return new MediaTypeHeaderValue("application/x-oleobject");
                case ".hhk":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".hhp":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".hlp":
                    return new MediaTypeHeaderValue("application/winhlp");
                case ".hqx":
                    return new MediaTypeHeaderValue("application/mac-binhex40");
                case ".hta":
                    return new MediaTypeHeaderValue("application/hta");
                case ".htc":
                    return new MediaTypeHeaderValue("text/x-component");
                case ".htm":
                    return new MediaTypeHeaderValue("text/html");
                // Both .htm and .html map to text/html, but only .html is in the SendAsync
                // cacheable list, so .htm pages are sent without caching headers.
                case ".html":
                    return new MediaTypeHeaderValue("text/html");
                case ".htt":
                    return new MediaTypeHeaderValue("text/webviewhtml");
                case ".hxt":
                    return new MediaTypeHeaderValue("text/html");
                case ".ico":
                    return new MediaTypeHeaderValue("image/x-icon");
                case ".ics":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".ief":
                    return new MediaTypeHeaderValue("image/ief");
                case ".iii":
                    return new MediaTypeHeaderValue("application/x-iphone");
                case ".inf":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".ins":
                    return new MediaTypeHeaderValue("application/x-internet-signup");
                case ".isp":
                    return new MediaTypeHeaderValue("application/x-internet-signup");
                case ".IVF":
                    return new MediaTypeHeaderValue("video/x-ivf");
                case ".jar":
                    return new MediaTypeHeaderValue("application/java-archive");
                case ".java":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".jck":
                    return new MediaTypeHeaderValue("application/liquidmotion");
                case ".jcz":
                    return new MediaTypeHeaderValue("application/liquidmotion");
                case ".jfif":
                    return new MediaTypeHeaderValue("image/pjpeg");
                case ".jpb":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".jpe":
                    return new MediaTypeHeaderValue("image/jpeg");
                case ".jpeg":
                    return new MediaTypeHeaderValue("image/jpeg");
                case ".jpg":
                    return new MediaTypeHeaderValue("image/jpeg");
                // Scripts are sent as application/x-javascript; this is the type that
                // GetJSCacheMinutes governs for .js files in SendAsync.
                case ".js":
                    return new MediaTypeHeaderValue("application/x-javascript");
                case ".jsx":
                    return new MediaTypeHeaderValue("text/jscript");
                case ".latex":
                    return new MediaTypeHeaderValue("application/x-latex");
                case ".lit":
                    return new MediaTypeHeaderValue("application/x-ms-reader");
                case ".lpk":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".lsf":
                    return new MediaTypeHeaderValue("video/x-la-asf");
                case ".lsx":
                    return new MediaTypeHeaderValue("video/x-la-asf");
                case ".lzh":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".m13":
                    return new MediaTypeHeaderValue("application/x-msmediaview");
                case ".m14":
                    return new MediaTypeHeaderValue("application/x-msmediaview");
                case ".m1v":
                    return new MediaTypeHeaderValue("video/mpeg");
                case ".m3u":
                    return new MediaTypeHeaderValue("audio/x-mpegurl");
                case ".man":
                    return new MediaTypeHeaderValue("application/x-troff-man");
                case ".manifest":
                    return new MediaTypeHeaderValue("application/x-ms-manifest");
                case ".map":
                    return new MediaTypeHeaderValue("text/plain");
                case ".mdb":
                    return new MediaTypeHeaderValue("application/x-msaccess");
                case ".mdp":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".me":
                    return new MediaTypeHeaderValue("application/x-troff-me");
                case ".mht":
                    return new MediaTypeHeaderValue("message/rfc822");
                case ".mhtml":
                    return new MediaTypeHeaderValue("message/rfc822");
                case ".mid":
                    return new MediaTypeHeaderValue("audio/mid");
                case ".midi":
                    return new MediaTypeHeaderValue("audio/mid");
                case ".mix":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".mmf":
                    return new MediaTypeHeaderValue("application/x-smaf");
                case ".mno":
                    return new MediaTypeHeaderValue("text/xml");
                case ".mny":
                    return new MediaTypeHeaderValue("application/x-msmoney");
                case ".mov":
                    return new MediaTypeHeaderValue("video/quicktime");
                case ".movie":
                    return new MediaTypeHeaderValue("video/x-sgi-movie");
                case ".mp2":
                    return new MediaTypeHeaderValue("video/mpeg");
                case ".mp3":
                    return new MediaTypeHeaderValue("audio/mpeg");
                case ".mpa":
                    return new MediaTypeHeaderValue("video/mpeg");
                case ".mpe":
                    return new MediaTypeHeaderValue("video/mpeg");
                case ".mpeg":
                    return new MediaTypeHeaderValue("video/mpeg");
                case ".mpg":
                    return new MediaTypeHeaderValue("video/mpeg");
                case ".mpp":
                    return new MediaTypeHeaderValue("application/vnd.ms-project");
                case ".mpv2":
                    return new MediaTypeHeaderValue("video/mpeg");
                case ".ms":
                    return new MediaTypeHeaderValue("application/x-troff-ms");
                case ".msi":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".mso":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".mvb":
                    return new MediaTypeHeaderValue("application/x-msmediaview");
                case ".mvc":
                    return new MediaTypeHeaderValue("application/x-miva-compiled");
                case ".nc":
                    return new MediaTypeHeaderValue("application/x-netcdf");
                case ".nsc":
                    return new MediaTypeHeaderValue("video/x-ms-asf");
                case ".nws":
                    return new MediaTypeHeaderValue("message/rfc822");
                case ".ocx":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".oda":
                    return new MediaTypeHeaderValue("application/oda");
                case ".odc":
                    return new MediaTypeHeaderValue("text/x-ms-odc");
                case ".ods":
                    return new MediaTypeHeaderValue("application/oleobject");
                case ".one":
                    return new MediaTypeHeaderValue("application/onenote");
                case ".onea":
                    return new MediaTypeHeaderValue("application/onenote");
                case ".onetoc":
                    return new MediaTypeHeaderValue("application/onenote");
                case ".onetoc2":
                    return new MediaTypeHeaderValue("application/onenote");
                case ".onetmp":
                    return new MediaTypeHeaderValue("application/onenote");
                case ".onepkg":
                    return new MediaTypeHeaderValue("application/onenote");
                case ".osdx":
                    return new MediaTypeHeaderValue("application/opensearchdescription+xml");
                case ".p10":
                    return new MediaTypeHeaderValue("application/pkcs10");
                case ".p12":
                    return new MediaTypeHeaderValue("application/x-pkcs12");
                case ".p7b":
                    return new MediaTypeHeaderValue("application/x-pkcs7-certificates");
                case ".p7c":
                    return new MediaTypeHeaderValue("application/pkcs7-mime");
                case ".p7m":
                    return new MediaTypeHeaderValue("application/pkcs7-mime");
                case ".p7r":
                    return new MediaTypeHeaderValue("application/x-pkcs7-certreqresp");
                case ".p7s":
                    return new MediaTypeHeaderValue("application/pkcs7-signature");
                case ".pbm":
                    return new MediaTypeHeaderValue("image/x-portable-bitmap");
                case ".pcx":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".pcz":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".pdf":
                    return new MediaTypeHeaderValue("application/pdf");
                case ".pfb":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".pfm":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".pfx":
                    return new MediaTypeHeaderValue("application/x-pkcs12");
                case ".pgm":
                    return new MediaTypeHeaderValue("image/x-portable-graymap");
                case ".pko":
                    return new MediaTypeHeaderValue("application/vnd.ms-pki.pko");
                case ".pma":
                    return new MediaTypeHeaderValue("application/x-perfmon");
                case ".pmc":
                    return new MediaTypeHeaderValue("application/x-perfmon");
                case ".pml":
                    return new MediaTypeHeaderValue("application/x-perfmon");
                case ".pmr":
                    return new MediaTypeHeaderValue("application/x-perfmon");
                case ".pmw":
                    return new MediaTypeHeaderValue("application/x-perfmon");
                // PNG images get image/png and are on the cacheable list in SendAsync.
                case ".png":
                    return new MediaTypeHeaderValue("image/png");
                case ".pnm":
                    return new MediaTypeHeaderValue("image/x-portable-anymap");
                case ".pnz":
                    return new MediaTypeHeaderValue("image/png");
                case ".pot":
                    return new MediaTypeHeaderValue("application/vnd.ms-powerpoint");
                case ".potm":
                    return new MediaTypeHeaderValue("application/vnd.ms-powerpoint.template.macroEnabled.12");
                case ".potx":
                    return new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.presentationml.template");
                case ".ppam":
                    return new MediaTypeHeaderValue("application/vnd.ms-powerpoint.addin.macroEnabled.12");
                case ".ppm":
                    return new MediaTypeHeaderValue("image/x-portable-pixmap");
                case ".pps":
                    return new MediaTypeHeaderValue("application/vnd.ms-powerpoint");
                case ".ppsm":
                    return new MediaTypeHeaderValue("application/vnd.ms-powerpoint.slideshow.macroEnabled.12");
                case ".ppsx":
                    return new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.presentationml.slideshow");
                // The PowerPoint, Word and Excel entries pair each legacy extension with the older
                // vendor types and each newer x-suffixed extension with the Open XML types.
                case ".ppt":
                    return new MediaTypeHeaderValue("application/vnd.ms-powerpoint");
                case ".pptm":
                    return new MediaTypeHeaderValue("application/vnd.ms-powerpoint.presentation.macroEnabled.12");
                case ".pptx":
                    return new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.presentationml.presentation");
                case ".prf":
                    return new MediaTypeHeaderValue("application/pics-rules");
                case ".prm":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".prx":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".ps":
                    return new MediaTypeHeaderValue("application/postscript");
                case ".psd":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".psm":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".psp":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".pub":
                    return new MediaTypeHeaderValue("application/x-mspublisher");
                case ".qt":
                    return new MediaTypeHeaderValue("video/quicktime");
                case ".qtl":
                    return new MediaTypeHeaderValue("application/x-quicktimeplayer");
                case ".qxd":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".ra":
                    return new MediaTypeHeaderValue("audio/x-pn-realaudio");
                case ".ram":
                    return new MediaTypeHeaderValue("audio/x-pn-realaudio");
                case ".rar":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".ras":
                    return new MediaTypeHeaderValue("image/x-cmu-raster");
                case ".rf":
                    return new MediaTypeHeaderValue("image/vnd.rn-realflash");
                case ".rgb":
                    return new MediaTypeHeaderValue("image/x-rgb");
                case ".rm":
                    return new MediaTypeHeaderValue("application/vnd.rn-realmedia");
                case ".rmi":
                    return new MediaTypeHeaderValue("audio/mid");
                case ".roff":
                    return new MediaTypeHeaderValue("application/x-troff");
                case ".rpm":
                    return new MediaTypeHeaderValue("audio/x-pn-realaudio-plugin");
                case ".rtf":
                    return new MediaTypeHeaderValue("application/rtf");
                case ".rtx":
                    return new MediaTypeHeaderValue("text/richtext");
                case ".scd":
                    return new MediaTypeHeaderValue("application/x-msschedule");
                case ".sct":
                    return new MediaTypeHeaderValue("text/scriptlet");
                case ".sea":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".setpay":
                    return new MediaTypeHeaderValue("application/set-payment-initiation");
                case ".setreg":
                    return new MediaTypeHeaderValue("application/set-registration-initiation");
                case ".sgml":
                    return new MediaTypeHeaderValue("text/sgml");
                case ".sh":
                    return new MediaTypeHeaderValue("application/x-sh");
                case ".shar":
                    return new MediaTypeHeaderValue("application/x-shar");
                case ".sit":
                    return new MediaTypeHeaderValue("application/x-stuffit");
                case ".sldm":
                    return new MediaTypeHeaderValue("application/vnd.ms-powerpoint.slide.macroEnabled.12");
                case ".sldx":
                    return new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.presentationml.slide");
                case ".smd":
                    return new MediaTypeHeaderValue("audio/x-smd");
                case ".smi":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".smx":
                    return new MediaTypeHeaderValue("audio/x-smd");
                case ".smz":
                    return new MediaTypeHeaderValue("audio/x-smd");
                case ".snd":
                    return new MediaTypeHeaderValue("audio/basic");
                case ".snp":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".spc":
                    return new MediaTypeHeaderValue("application/x-pkcs7-certificates");
                case ".spl":
                    return new MediaTypeHeaderValue("application/futuresplash");
                case ".src":
                    return new MediaTypeHeaderValue("application/x-wais-source");
                case ".ssm":
                    return new MediaTypeHeaderValue("application/streamingmedia");
                case ".sst":
                    return new MediaTypeHeaderValue("application/vnd.ms-pki.certstore");
                case ".stl":
                    return new MediaTypeHeaderValue("application/vnd.ms-pki.stl");
                case ".sv4cpio":
                    return new MediaTypeHeaderValue("application/x-sv4cpio");
                case ".sv4crc":
                    return new MediaTypeHeaderValue("application/x-sv4crc");
                case ".swf":
                    return new MediaTypeHeaderValue("application/x-shockwave-flash");
                case ".t":
                    return new MediaTypeHeaderValue("application/x-troff");
                case ".tar":
                    return new MediaTypeHeaderValue("application/x-tar");
                case ".tcl":
                    return new MediaTypeHeaderValue("application/x-tcl");
                case ".tex":
                    return new MediaTypeHeaderValue("application/x-tex");
                case ".texi":
                    return new MediaTypeHeaderValue("application/x-texinfo");
                case ".texinfo":
                    return new MediaTypeHeaderValue("application/x-texinfo");
                case ".tgz":
                    return new MediaTypeHeaderValue("application/x-compressed");
                case ".thmx":
                    return new MediaTypeHeaderValue("application/vnd.ms-officetheme");
                case ".thn":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".tif":
                    return new MediaTypeHeaderValue("image/tiff");
                case ".tiff":
                    return new MediaTypeHeaderValue("image/tiff");
                case ".toc":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".tr":
                    return new MediaTypeHeaderValue("application/x-troff");
                case ".trm":
                    return new MediaTypeHeaderValue("application/x-msterminal");
                case ".tsv":
                    return new MediaTypeHeaderValue("text/tab-separated-values");
                // .ttf has a case here, whereas .svg, .woff, .woff2 and .json, which the caching
                // switch treats as cacheable, have none and so are sent as text/plain.
                case ".ttf":
                    return new MediaTypeHeaderValue("application/octet-stream");
                // .txt yields text/plain, the same result as the default branch, so unlisted text
                // files are typed the same way as listed ones.
                case ".txt":
                    return new MediaTypeHeaderValue("text/plain");
                case ".u32":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".uls":
                    return new MediaTypeHeaderValue("text/iuls");
                case ".ustar":
                    return new MediaTypeHeaderValue("application/x-ustar");
                case ".vbs":
                    return new MediaTypeHeaderValue("text/vbscript");
                case ".vcf":
                    return new MediaTypeHeaderValue("text/x-vcard");
                case ".vcs":
                    return new MediaTypeHeaderValue("text/plain");
                case ".vdx":
                    return new MediaTypeHeaderValue("application/vnd.ms-visio.viewer");
                case ".vml":
                    return new MediaTypeHeaderValue("text/xml");
                case ".vsd":
                    return new MediaTypeHeaderValue("application/vnd.visio");
                case ".vss":
                    return new MediaTypeHeaderValue("application/vnd.visio");
                case ".vst":
                    return new MediaTypeHeaderValue("application/vnd.visio");
                case ".vsto":
                    return new MediaTypeHeaderValue("application/x-ms-vsto");
                case ".vsw":
                    return new MediaTypeHeaderValue("application/vnd.visio");
                case ".vsx":
                    return new MediaTypeHeaderValue("application/vnd.visio");
                case ".vtx":
                    return new MediaTypeHeaderValue("application/vnd.visio");
                case ".wav":
                    return new MediaTypeHeaderValue("audio/wav");
                case ".wax":
                    return new MediaTypeHeaderValue("audio/x-ms-wax");
                case ".wbmp":
                    return new MediaTypeHeaderValue("image/vnd.wap.wbmp");
                case ".wcm":
                    return new MediaTypeHeaderValue("application/vnd.ms-works");
                case ".wdb":
                    return new MediaTypeHeaderValue("application/vnd.ms-works");
                case ".wks":
                    return new MediaTypeHeaderValue("application/vnd.ms-works");
                case ".wm":
                    return new MediaTypeHeaderValue("video/x-ms-wm");
                case ".wma":
                    return new MediaTypeHeaderValue("audio/x-ms-wma");
                case ".wmd":
                    return new MediaTypeHeaderValue("application/x-ms-wmd");
                case ".wmf":
                    return new MediaTypeHeaderValue("application/x-msmetafile");
                case ".wml":
                    return new MediaTypeHeaderValue("text/vnd.wap.wml");
                case ".wmlc":
                    return new MediaTypeHeaderValue("application/vnd.wap.wmlc");
                case ".wmls":
                    return new MediaTypeHeaderValue("text/vnd.wap.wmlscript");
                case ".wmlsc":
                    return new MediaTypeHeaderValue("application/vnd.wap.wmlscriptc");
                case ".wmp":
                    return new MediaTypeHeaderValue("video/x-ms-wmp");
                case ".wmv":
                    return new MediaTypeHeaderValue("video/x-ms-wmv");
                case ".wmx":
                    return new MediaTypeHeaderValue("video/x-ms-wmx");
                case ".wmz":
                    return new MediaTypeHeaderValue("application/x-ms-wmz");
                case ".wps":
                    return new MediaTypeHeaderValue("application/vnd.ms-works");
                case ".wri":
                    return new MediaTypeHeaderValue("application/x-mswrite");
                case ".wrl":
                    return new MediaTypeHeaderValue("x-world/x-vrml");
                case ".wrz":
                    return new MediaTypeHeaderValue("x-world/x-vrml");
                case ".wsdl":
                    return new MediaTypeHeaderValue("text/xml");
                case ".wvx":
                    return new MediaTypeHeaderValue("video/x-ms-wvx");
                case ".x":
                    return new MediaTypeHeaderValue("application/directx");
                case ".xaf":
                    return new MediaTypeHeaderValue("x-world/x-vrml");
                case ".xaml":
                    return new MediaTypeHeaderValue("application/xaml+xml");
                case ".xap":
                    return new MediaTypeHeaderValue("application/x-silverlight-app");
                case ".xbap":
                    return new MediaTypeHeaderValue("application/x-ms-xbap");
                case ".xbm":
                    return new MediaTypeHeaderValue("image/x-xbitmap");
                case ".xdr":
                    return new MediaTypeHeaderValue("text/plain");
                case ".xla":
                    return new MediaTypeHeaderValue("application/vnd.ms-excel");
                case ".xlam":
                    return new MediaTypeHeaderValue("application/vnd.ms-excel.addin.macroEnabled.12");
                case ".xlc":
                    return new MediaTypeHeaderValue("application/vnd.ms-excel");
                case ".xlm":
                    return new MediaTypeHeaderValue("application/vnd.ms-excel");
                case ".xls":
                    return new MediaTypeHeaderValue("application/vnd.ms-excel");
                case ".xlsb":
                    return new MediaTypeHeaderValue("application/vnd.ms-excel.sheet.binary.macroEnabled.12");
                case ".xlsm":
                    return new MediaTypeHeaderValue("application/vnd.ms-excel.sheet.macroEnabled.12");
                case ".xlsx":
                    return new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
                case ".xlt":
                    return new MediaTypeHeaderValue("application/vnd.ms-excel");
                case ".xltm":
                    return new MediaTypeHeaderValue("application/vnd.ms-excel.template.macroEnabled.12");
                case ".xltx":
                    return new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.spreadsheetml.template");
                case ".xlw":
                    return new MediaTypeHeaderValue("application/vnd.ms-excel");
                case ".xml":
                    return new MediaTypeHeaderValue("text/xml");
                case ".xof":
                    return new MediaTypeHeaderValue("x-world/x-vrml");
                case ".xpm":
                    return new MediaTypeHeaderValue("image/x-xpixmap");
                case ".xps":
                    return new MediaTypeHeaderValue("application/vnd.ms-xpsdocument");
                case ".xsd":
                    return new MediaTypeHeaderValue("text/xml");
                case ".xsf":
                    return new MediaTypeHeaderValue("text/xml");
                case ".xsl":
                    return new MediaTypeHeaderValue("text/xml");
                case ".xslt":
                    return new MediaTypeHeaderValue("text/xml");
                case ".xsn":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".xtp":
                    return new MediaTypeHeaderValue("application/octet-stream");
                case ".xwd":
                    return new MediaTypeHeaderValue("image/x-xwindowdump");
                case ".z":
                    return new MediaTypeHeaderValue("application/x-compress");
                case ".zip":
                    return new MediaTypeHeaderValue("application/x-zip-compressed");
                // Unknown extensions, an empty extension and a null path all end here, so this
                // method never returns null and SendAsync always sets a Content-Type.
                default:
                    return new MediaTypeHeaderValue("text/plain");
            }
        }
        /// <summary>
        /// Builds a quoted hexadecimal entity tag from the content length and the write time. Two
        /// files give the same tag only when their XOR values coincide, and a change to either the
        /// length or the write time changes the tag in most cases.
        /// </summary>
        protected string getETag(long length, DateTime LastWriteTimeUtc)
        {
            // All we need to do is avoid collisions, doesn't matter how random these things are.
            // Mix the write time and size together here, bad, but ok as far as eTags go.
            Int64 FileSize = length;
            // ToFileTime gives a 64-bit count of 100-nanosecond intervals, and XOR with the size
            // folds the length into it, e.g. a file time of 0x100 and a length of 0x0F give 0x10F.
            Int64 Tag = ((LastWriteTimeUtc.ToFileTime() ^ FileSize));
            // Convert.ToString with base 16 writes lowercase hex without a prefix, and the
            // surrounding double quotes give the quoted form that HTTP entity tags require, e.g.
            // 0x10F becomes "\"10f\"".
            return "\"" + Convert.ToString(Tag, 16) + "\"";
        }
    }

}
