using System;
using DrareVel;

namespace DalbeLio
{
    // the file description the SSL server sends before a file's bytes (JSON), see MyIpport.SSL_OnDataIn
    public class OmegaFileInfo : MyFileInfo
    {
        public string FileName;

        // true: the client's copy is current, nothing follows
        public bool? bNotModified;
    }

    // result of Utilities.DownloadUrl
    public enum DownloadStatus
    {
        OK,
        NO_CONTENT,
        NOT_MODIFIED
    }

    // error body of a Web API reply
    class SimpleHttpResponse
    {
        public String Message { get; set; }
    }
}
