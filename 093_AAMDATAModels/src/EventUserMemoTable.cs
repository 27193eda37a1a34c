/*
 * Holds one memo row tied to a parent record through mother_uuid and the parent navigation,
 * recording answer time, status, optional rating, operator and workstation; calculateCheckSum
 * passes the whole object to the shared helper.
 */
using AAM_DATA.Models;
using RalriTor.Helper;
using System;
using System.ComponentModel.DataAnnotations;

namespace AAM_DATA.Models
{
    public class EventUserMemoTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        /// <summary>
        /// Unlike mother_uuid, instance_uuid is nullable, so a memo may carry none.
        /// </summary>
        public Guid? instance_uuid { get; set; }
        public DateTime AnswerTimeUtc { get; set; }
        public int AnswerStatus { get; set; }
        public string Memo { get; set; }
        public int? Rating { get; set; }
        public string Operator { get; set; }
        public string Workstation { get; set; }

        public virtual EventConsoleTable parent { get; set; }

        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<EventUserMemoTable>(this);
        }
    }
}
