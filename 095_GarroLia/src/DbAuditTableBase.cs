using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;

using Newtonsoft.Json;

namespace GarroLia
{
    public class DbAuditTableBase
    {
        public Guid uuid { get; set; }      // Primary key.

        public string name { get; set; }          // Name of the Entity (generally corresponding to the table name).
        public string objectname { get; set; }    // Name of the the object represented by the record that was changed.
        public Guid batch_uuid { get; set; }      // A uuid that is common to all records that were "saved" at the same time - makes it easy to get "sets".
        public string user { get; set; }          // User name.
        public string workstation { get; set; }   // Work station name.
        public DateTime event_time_utc { get; set; } // Timestamp of the event being logged.
        public string operation { get; set; }     // "Insert", "Delete" or "Update".
        public Guid primary_key { get; set; }     // The uuid used as the primary key on the main table.

        public string values { get; set; }        // JSON representation of the changes (as a DbAuditLog object).
    }
}
