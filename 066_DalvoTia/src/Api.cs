/*
 * Turns a baseline rule object into a short uppercase type label by testing its runtime class
 * against a fixed list of rule table types. Unix rules get a finer label taken from their category
 * value. Any other class raises a user exception that names the class.
 */
using DrareVel;
using TorsaTor.Models;
using TellaVo;
using System.Data;
using System.Data.Entity;
namespace DalvoTia
{
    public partial class Api
    {

        private string GetRuleTypeString(OmegaBaselineRuleTable rule)
        {
            // The checks run in order and the first match wins. Because "is" also matches derived
            // classes, a subclass of a type listed earlier gets that earlier label. A null rule
            // matches nothing and reaches the final else, where rule.GetType() throws a
            // NullReferenceException rather than the user exception.
            if (rule is OmegaRuleSLATable)
                return "SLA";
            else if (rule is OmegaRulePrinterTable)
                return "PRINTER";
            else if (rule is OmegaRuleAS400StatusTable)
                return "AS400_STATUS";
            else if (rule is OmegaRuleAS400PerfTable)
                return "AS400_PERF";
            else if (rule is OmegaRuleAS400TextTable)
                return "AS400_TEXT";
            else if (rule is OmegaRuleAS400MsgQTable)
                return "AS400_MSGQ";
            else if (rule is OmegaRuleWUSTable)
                return "WUS";
            else if (rule is OmegaRuleRegTable)
                return "REGISTRY";
            else if (rule is OmegaRuleConnectTable)
                return "CONNECT";
            else if (rule is OmegaRuleFileTable)
                return "FILE";
            else if (rule is OmegaRuleCommandTable)
                return "COMMAND";
            else if (rule is OmegaRuleSSLCertTable)
                return "SSLCERT";
            else if (rule is OmegaRuleDownTable)
                return "DOWN";
            else if (rule is OmegaRuleServiceTable)
                return "SERVICE";
            else if (rule is OmegaRuleProcTable)
                return "PROC";
            else if (rule is OmegaRulePerfTable)
                return "PERFORMANCE";
            else if (rule is OmegaRulePSTable)
                return "PS";
            else if (rule is OmegaRuleWMITable)
                return "WMI";
            else if (rule is OmegaRuleUnixTable)
            {
                // The category passes through Int2Enum with RuleUnixType.LINUX as its second
                // argument.
                switch ((rule as OmegaRuleUnixTable).category.Int2Enum(RuleUnixType.LINUX))
                {
                    case RuleUnixType.AIX:
                        return "AIX";
                    case RuleUnixType.HPUX:
                        return "HPUX";
                    case RuleUnixType.SCO:
                        return "SCO";
                    case RuleUnixType.SUNOS:
                        return "SUNOS";
                    // The default case shares this label, so any enum value not listed above, such
                    // as one added later, comes out as "LINUX".
                    case RuleUnixType.LINUX:
                    default:
                        return "LINUX";
                }
            }
            else
                throw new MyUserException("Unknown Rule type: " + rule.GetType().ToString());
        }

    }

}
