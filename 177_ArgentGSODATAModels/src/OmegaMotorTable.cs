/*
 * Models an engine host. It holds name and state flags, network address and port, heartbeat and
 * stop time, time zone settings, versions, paths and shares, and hardware figures. For each of
 * three files, crt, key and pass, it stores a path, size, UTC time and checksum. It reports a
 * standard header but no record lock, and name is its unique key. Its checksum goes through an
 * overridable helper with an empty child list, the same shape the location model uses to pass
 * child checksums.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace ArgentGSO_DATA.Models
{
    public class OmegaMotorTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public string name { get; set; }
        public bool active { get; set; }
        public bool running { get; set; }

        public string description { get; set; }
        public string cluster { get; set; }
        public string location { get; set; }
        public string account { get; set; }
        public string ip_address { get; set; }
        public string fqdn { get; set; }
        /// <summary>
        /// heartbeat and stoptime are nullable, so either can be absent, while weight, port, status
        /// and tz_bias are plain ints that default to 0.
        /// </summary>
        public DateTime? heartbeat { get; set; }


        public DateTime? stoptime { get; set; }

        public int weight { get; set; }

        public int port { get; set; }

        public int status { get; set; }



        public string TZ { get; set; }

        public bool use_dst { get; set; }

        public bool dr_backup_engine { get; set; }

        public string display_version { get; set; }

        public string version { get; set; }
        public string NETBIOS { get; set; }
        public string home_path { get; set; }
        public string share { get; set; }
        public string aam_home_path { get; set; }
        public string aam_share { get; set; }
        public string aof_home_path { get; set; }
        public string aof_share { get; set; }


        public string os { get; set; }
        public string cpu { get; set; }

        /// <summary>
        /// core and memory are nullable, so a missing hardware figure is distinct from zero.
        /// </summary>
        public int? core { get; set; }

        public int? memory { get; set; }

        public int tz_bias { get; set; }

        public string crt_path { get; set; }
        public int? crt_size { get; set; }
        public DateTime? crt_utc { get; set; }
        public string crt_checksum { get; set; }


        public string key_path { get; set; }
        public int? key_size { get; set; }
        public DateTime? key_utc { get; set; }
        public string key_checksum { get; set; }

        public string pass_path { get; set; }
        public int? pass_size { get; set; }
        public DateTime? pass_utc { get; set; }
        public string pass_checksum { get; set; }

        /// <summary>
        /// ROWVERSION, RECORD_HEADER
        /// </summary>
        public Byte[] RowVersion { get; set; }
        public STHeader record_header { get; set; } = new STHeader();



        //------------------------------------------------------------------
        // CheckSum
        //------------------------------------------------------------------
        public String calculateCheckSum()
        {
            // This model has no child rows, so the list stays empty, and a subclass overriding
            // calculateCheckSumHelper receives this empty list.
            List<string> childCheckSums = new List<string>();
            
            return calculateCheckSumHelper(childCheckSums);
        }

        /// <summary>
        /// Protected virtual, so a subclass can replace how the checksum is formed from the engine
        /// and its child list.
        /// </summary>
        protected virtual String calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }

        //------------------------------------------------------------------
        // Copia methods
        //------------------------------------------------------------------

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
            return new List<string>() { "name" }.ToArray();
        }
    }
}
