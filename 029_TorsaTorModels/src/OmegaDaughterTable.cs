/*
 * Describes one daughter record. It holds host facts such as os, cpu, core count, memory, time
 * zone and addresses, plus the name of its mother, a status, a weight and a heartbeat time. The
 * methods report a standard header, no lock and no big integer id, with name as the unique key.
 * The checksum is computed without child checksums. mother is a plain string, not a navigation
 * property, so nothing at the model level ties it to another row.
 */
using System;
using System.Collections.Generic;
using RalriTor;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor.Helper;

namespace TorsaTor.Models
{
    /// <summary>
    /// Shares most of its columns with OmegaAgentTable but adds mother, cluster, status,
    /// dr_backup_engine and weight and lacks scheduler. The two types are separate, and nothing
    /// here converts between them.
    /// </summary>
    public class OmegaDaughterTable : COPIA_Object
    {
        //	id	
        public Guid uuid { get; set; }
        //	name
        public String name { get; set; }
        //	mother
        public String mother { get; set; }
        //	remote
        public Boolean remote { get; set; }
        //	protocol
        public String protocol { get; set; }
        //	cluster
        public String cluster { get; set; }
        //	account
        public String account { get; set; }
        //	location
        public String location { get; set; }
        //	description
        public String description { get; set; }
        //	display_version
        public String display_version { get; set; }
        //	version
        public String version { get; set; }
        //	NETBIOS
        public String NETBIOS { get; set; }
        //	home_path
        public String home_path { get; set; }
        //	share
        public String share { get; set; }
        //	os
        public String os { get; set; }
        //	cpu
        public String cpu { get; set; }
        //	core
        public Int32? core { get; set; }
        //	memory
        public Int32? memory { get; set; }
        //	TZ
        public String TZ { get; set; }
        //	use_dst
        public Boolean use_dst { get; set; }
        //	tz_bias
        public Int32 tz_bias { get; set; }
        //	ip_address
        public String ip_address { get; set; }
        //	fqdn
        public String fqdn { get; set; }
        //	pool_size
        public Int32 pool_size { get; set; }
        //	status
        public Int32 status { get; set; }
        //	dr_backup_engine
        public Boolean dr_backup_engine { get; set; }
        //	weight
        public Int32 weight { get; set; }
        //	heartbeat
        public DateTime? heartbeat { get; set; }
        //	checksum
        public String checksum { get; set; }
        //	RowVersion
        public Byte[] RowVersion { get; set; }
        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, null);
        }
        public bool UseBigIntId()
        {
            return false;
        }
        public bool StandardHeaderSupported()
        {
            return true;
        }
        public bool LockSupported()
        {
            return false;
        }
        public String[] GetUniqueKeys()
        {
            List<String> keys = new List<string>();
            keys.Add("name");
            return keys.ToArray();
        }

        /// <summary>
        /// Created inline so the header object exists from construction.
        /// </summary>
        public STHeader record_header { get; set; } = new STHeader();
    }
}
