/*
 * Groups a baseline rule transfer into one list per kind of rule table, from SLA and service
 * checks to AS400 message queues, and ties the set to a fixed SQL table name and category. The
 * class is partial and derives from CoreXferDataJson; its two overrides answer with constant
 * strings.
 */
using RalriTor;
using TorsaTor.Models;
using System.Collections.Generic;

namespace AlbeRia
{
    public partial class OmegaBaselineRuleXferDataJson: CoreXferDataJson
    {
        /// <summary>
        /// One list per rule table kind, and none has an initializer, so each is null until a
        /// caller or deserializer assigns it.
        /// </summary>
        public List<OmegaRuleSLATable> sla { get; set; }
        public List<OmegaRuleWUSTable> wus { get; set; }
        public List<OmegaRulePrinterTable> printer { get; set; }
        public List<OmegaRuleRegTable> reg { get; set; }
        public List<OmegaRuleConnectTable> connect { get; set; }
        public List<OmegaRuleFileTable> file { get; set; }
        public List<OmegaRuleCommandTable> command { get; set; }
        public List<OmegaRuleSSLCertTable> sslcert { get; set; }
        public List<OmegaRulePSTable> ps { get; set; }
        public List<OmegaRuleWMITable> wmi { get; set; }
        public List<OmegaRuleUnixTable> unix { get; set; }
        public List<OmegaRuleDownTable> down { get; set; }
        public List<OmegaRuleServiceTable> service { get; set; }
        public List<OmegaRuleProcTable> proc { get; set; }
        public List<OmegaRulePerfTable> perf { get; set; }
        public List<OmegaRuleAS400StatusTable> as400status { get; set; }
        public List<OmegaRuleAS400PerfTable> as400perf { get; set; }
        public List<OmegaRuleAS400TextTable> as400text { get; set; }
        public List<OmegaRuleAS400MsgQTable> as400msgq { get; set; }

        /// <summary>
        /// Returns the same uppercase table name on every call.
        /// </summary>
        public override string GetSqlTableName()
        {
            return "VALNEVO_OMEGA_BASELINE_RULE";
        }

        /// <summary>
        /// The category text is returned exactly as written, so any code matching on it must use
        /// this same string.
        /// </summary>
        public override string GetCategory()
        {
            return "Argent Omega Basline Rule";
        }
    }


}
