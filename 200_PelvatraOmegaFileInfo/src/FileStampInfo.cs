/*
 * Describes one file by its checksum, name, UTC modification time, byte length and a list of
 * folder names.
 */
using System;
using System.Collections.Generic;

namespace PelvatraOmegaFileInfo
{
    public class FileStampInfo
    {
        public string checksum { get; set; }
        public string name { get; set; }
        public DateTime modify_time_utc { get; set; }
        public Int64 length { get; set; }
        public List<string> folders { get; set; } = new List<string>();
    }
}
