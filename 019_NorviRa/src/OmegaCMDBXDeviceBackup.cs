/*
 * Holds one device's backup entry: identity, last and next backup times in UTC, and three numbered
 * slots that each pair a backup command with its config size. The times and sizes are nullable, so
 * an unset value stays null instead of reading as a default date or as zero.
 */
using System;

namespace NorviRa
{
    public class OmegaCMDBXDeviceBackup
    {
        public Guid uuid { get; set; }
        public string machine { get; set; }
        public string alias { get; set; }
        public string relator { get; set; }

        public DateTime? lastBackupUtc { get; set; }
        public DateTime? nextBackupUtc { get; set; }

        public string backup_command_1 { get; set; }
        public Int32? config_size_1 { get; set; }

        public string backup_command_2 { get; set; }
        public Int32? config_size_2 { get; set; }

        public string backup_command_3 { get; set; }
        public Int32? config_size_3 { get; set; }
    }
}
