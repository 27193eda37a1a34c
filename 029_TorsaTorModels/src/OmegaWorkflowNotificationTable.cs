/*
 * One notification entry of an OmegaWorkflowTable, with the same columns as the alert row; the
 * workflow adds its checksum after the escalation rows.
 */
using System;
using System.ComponentModel.DataAnnotations;
using TorsaTor;

using RalriTor.Helper;


namespace TorsaTor.Models
{
    public class OmegaWorkflowNotificationTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string alert { get; set; }
        public int rank { get; set; }
        public string param_1 { get; set; }
        public string param_2 { get; set; }
        public virtual OmegaWorkflowTable parent { get; set; }

        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaWorkflowNotificationTable>(this); // 子check sum。
        }
    }
}
