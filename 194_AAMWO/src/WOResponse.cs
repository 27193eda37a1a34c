/*
 * Extends WOBase with a critical flag and a comment. GetCommentLines splits the comment on '\n'
 * and trims each line, which drops any '\r'.
 */
using System;

namespace AAMWO
{
    public class WOResponse : WOBase
    {
        [System.Xml.Serialization.XmlElement("CRITICAL")]
        public bool bCritical { get; set; }

        [System.Xml.Serialization.XmlElement("COMMENT")]
        public string Comment { get; set; }

        public string[] GetCommentLines()
        {
            return Array.ConvertAll(this.Comment.Split('\n'), p => p.Trim());
        }
    }
}
