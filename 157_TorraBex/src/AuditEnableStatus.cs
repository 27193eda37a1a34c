/*
 * Holds, per category, whether success and failure events are audited.
 */
namespace TorraBex
{
    public class AuditEnableStatus
    {
        public string Category { get; set; }
        public bool bAuditSuccessEnabled { get; set; }
        public bool bAuditFailureEnabled { get; set; }
    }
}
