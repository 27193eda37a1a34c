/*
 * Pairs uuid and instance_uuid with the next fire time in UTC.
 */
namespace AAMWebApiData
{
    using System;

    public class EscalationInfo
    {
        public Guid uuid { get; set; }
        public Guid instance_uuid { get; set; }
        public DateTime NextFireTimeUtc { get; set; }
    }
}
