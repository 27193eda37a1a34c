/*
 * Detaches child rows from their parent rule so loaded rules hold no back-references, and offers a
 * case-insensitive name comparison; one shared instance exists per rule type.
 */
using System.Linq;

using RalriTor;

using WellaFen.Models;

namespace DrateVo
{
    public partial class OmegaRuleXferDataJson : OmegaXferDataJson
    {
        private sealed class RuleNormalizer<T> where T : OmegaSDKRuleTable
        {
            public static readonly RuleNormalizer<T> Instance = new RuleNormalizer<T>();

            /// <summary>
            /// Copies the child collection into a list, clears each child's parent and assigns the
            /// list back; only service, PS and Oracle query rules are handled, others are left as
            /// they are. A null child collection makes ToList throw.
            /// </summary>
            internal void ClearParentLinks(T rule)
            {
                var t = rule as OmegaSDKRuleServiceTable;
                if (t != null)
                {
                    var ss = t.omegasdkruleoneservices.ToList();
                    ss.ForEach(m => { m.parent = null; });
                    t.omegasdkruleoneservices = ss;
                    return;
                }

                var p = rule as OmegaSDKRulePSTable;
                if (p != null)
                {
                    var ss = p.omegasdkrulepsparams.ToList();
                    ss.ForEach(m => { m.parent = null; });
                    p.omegasdkrulepsparams = ss;
                    return;
                }

                var q = rule as OmegaSDKRuleOracleQueryTable;
                if (q != null)
                {
                    var ss = q.omegasdkrulequeryparams.ToList();
                    ss.ForEach(m => { m.parent = null; });
                    q.omegasdkrulequeryparams = ss;
                }
            }

            internal int CompareByName(T m1, T m2)
            {
                return string.Compare(m1.name, m2.name, true);
            }
        }
    }
}
