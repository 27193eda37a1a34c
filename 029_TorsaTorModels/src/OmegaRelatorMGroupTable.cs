/*
 * Holds one monitoring group assignment of a relator: the group, its engine, backup engines held
 * in one string, a local-engine flag and excluded nodes. Its checksum is taken alone, with null
 * children. OmegaRelatorTable.calculateCheckSum gathers it right after the rule checksums.
 */
using System;
using RalriTor;

namespace TorsaTor.Models
{
    public class OmegaRelatorMGroupTable
    {
        //	id	
        public Guid uuid { get; set; }
        //	mom_id
        public Guid mother_uuid { get; set; }
        //	mgroup
        public String mgroup { get; set; }
        //	engine
        public String engine { get; set; }
        //  backup_engines
        public String backup_engines { get; set; }
        //	use_local_engine
        public Boolean use_local_engine { get; set; }
        //	exclude_nodes
        public String exclude_nodes { get; set; }
        //parent 
        public virtual OmegaRelatorTable parent { get; set; }

        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, null);
        }
    }
}
