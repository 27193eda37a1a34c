/*
 * One schedule exclusion entry of an OmegaWorkflowTable; the workflow adds its checksum last,
 * after the schedule rows.
 */
using System;
using System.ComponentModel.DataAnnotations;
using TorsaTor;

using RalriTor.Helper;


namespace TorsaTor.Models
{
    public class OmegaWorkflowScheduleExcludeTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string calendar { get; set; }
        public int rank { get; set; }
        public string start_time { get; set; }
        public string end_time { get; set; }
        public virtual OmegaWorkflowTable parent { get; set; }

        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaWorkflowScheduleExcludeTable>(this); // 子check sum。
        }
    }
}
