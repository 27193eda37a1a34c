/*
 * Describes one connection test of a set of machines through an engine at an event time, tagged
 * with a user and workstation.
 */
using System;

namespace NorviRa
{
    public class OmegaCMDBXTestConnect
    {
        public DateTime event_time { get; set; }
        public string[] machines { get; set; }
        public string engine { get; set; }
        /// <summary>
        /// Both defaults are read from the environment when the object is constructed, so they name
        /// the process that built it unless reassigned.
        /// </summary>
        public string user { get; set; } = System.Environment.UserName;
        public string workstation { get; set; } = System.Environment.MachineName;
    }
}
