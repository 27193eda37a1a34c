/*
 * Records one backup run: when it ran, who ran it and whether it succeeded. For each of three
 * numbered command slots it holds the command and whether its output changed, with null meaning
 * the change is not known.
 */
using System;

namespace NorviRa
{
    public class OmegaCMDBXDeviceBackupInstance
    {
        public Guid uuid { get; set; }
        public DateTime executetime { get; set; }
        public string executor { get; set; }
        public bool status { get; set; }

        public string backup_command_1 { get; set; }
        public Boolean? changed_1 { get; set; }

        public string backup_command_2 { get; set; }
        public Boolean? changed_2 { get; set; }

        public string backup_command_3 { get; set; }
        public Boolean? changed_3 { get; set; }
    }
}
