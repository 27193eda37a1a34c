/*
 * Backup transport for an IP device, or BACKUP_NONE for no backup.
 */
namespace ValroVan
{
    public enum IpDeviceBackup
    {
       BACKUP_NONE  ,
	   BACKUP_SSH_TELNET ,
	   BACKUP_SCP 

    }
}
