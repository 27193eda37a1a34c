/*
 * Holds one stored command output for a machine: an int index, the command, its UTC time, the
 * backup text and a changes text.
 */
using System;

namespace NorviRa
{
    public class OmegaCMDBXDeviceConfiguration
    {
        public string machine { get; set; }
        public int index { get; set; }
        public string command { get; set; }
        public DateTime BackupUtc { get; set; }
        public string backup { get; set; }
        public string changes { get; set; }
    }
}
