/*
 * Pairs uuid and instance_uuid with the next test time in UTC.
 */
namespace AAMWebApiData
{
    using System;

    public class DelayAlertInfo
    {
        public Guid uuid { get; set; }
        public Guid instance_uuid { get; set; }
        public DateTime NextTestTimeUtc { get; set; }
    }
}
