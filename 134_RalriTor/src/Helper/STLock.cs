/*
 * Plain data holder for a lock on a record: its status, locked component, kind and identity of the
 * holder (user, domain, machine, module, process, thread) and the UTC time it was taken.
 */
using System;

using System.ComponentModel.DataAnnotations;
using System.Data.Entity.Infrastructure;

using DrareVel;
using System.Security.Principal;


namespace RalriTor.Helper
{
    public class STLock
    {
        public LockStatus? status { get; set; }

        public LockComponentType? component { get; set; }
        public LockUserType? user_type { get; set; }

        public string user { get; set; }
        public string domain { get; set; }
        public string machine { get; set; }
        public string module { get; set; }
        public int? process_id { get; set; }
        public int? thread_id { get; set; }

        public DateTime? lock_time_utc { get; set; }
    }
}
